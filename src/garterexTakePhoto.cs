/*
 * Called from the editor context menu, it walks AllModel, leaves one object active at a time at a
 * fixed local pose, and calls Ph.SetCameraOrthographic with a PNG name made from that object's
 * name.
 */
using EvroVel.Tool;
using UnityEngine;

public class garterexTakePhoto : MonoBehaviour
{
	public PrintscreenHelper   Ph;
	public GameObject[]        AllModel;


	[ContextMenu("Do")]
	void TakePhotos()
	{
		for ( int i = 0; i < AllModel.Length; i++ )
		{
			ShowOnly(i);
			AllModel[i].transform.localPosition = new Vector3(-1,0,5);
			AllModel[i].transform.localRotation = Quaternion.identity;
			a3PawnPresentation pre = AllModel[i].GetComponentInChildren<a3PawnPresentation>();
			if ( pre )
			{
				// Objects holding a pawn presentation get skin 0 applied first and an _0 suffix on
				// the file name.
				pre.ApplySkin( 0 );
				Ph.SetCameraOrthographic(AllModel[i].name + "_0.png",Ph.Width,Ph.Height);
			}
			else
			{
				Ph.SetCameraOrthographic(AllModel[i].name + ".png",Ph.Width,Ph.Height);	
			}
			
		}
		
		
	}


	void ShowOnly(int index)
	{
		for ( int i = 0; i < AllModel.Length; i++ )
		{
			if ( i == index )
			{
				AllModel[i].SetActive(true);	
			}
			else
			{
				AllModel[i].SetActive(false);
			}
		}
	}
}
