using UnityEngine;
using UnityEngine.Rendering;

public class a3PawnSortingGroup : MonoBehaviour
{
	private SortingGroup sG;

	private void Awake()
	{
		sG = GetComponent<SortingGroup>();
		sG.sortingLayerID = (int) SRSortingLayers.Pawn; 
		sG.sortingOrder = 0;
	}
	
	void Update()
	{
		
	}
}
