/*
 * Empty component whose RequireComponent attribute ties it to a Collider2D.
 */
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
public class a3Collider : MonoBehaviour
{
}
