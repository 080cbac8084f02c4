/*
 * On Awake, puts this object's SortingGroup on the Pawn sorting layer at order zero.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class a3PawnSortingGroup : MonoBehaviour
{
	private SortingGroup sortingGroup;

	private void Awake()
	{
		sortingGroup = GetComponent<SortingGroup>();
		sortingGroup.sortingLayerID = SRSortingLayers.Pawn;
		sortingGroup.sortingOrder = 0;
	}
	
	void Update()
	{
		
	}
}
