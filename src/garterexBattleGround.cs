/*
 * Empty component whose Start and Update do nothing.
 */
using UnityEngine;

public class garterexBattleGround : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {

    }
}
