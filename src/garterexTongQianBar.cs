/*
 * Keeps as many clones of Template as SetQian asks for, laid out in a grid next to Template:
 * RowCount per row, each column Interval.x further left and each row Interval.y lower, with the
 * newest clone scaling in from double size when the count grows.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class garterexTongQianBar : MonoBehaviour
{
	[NonSerialized]
	public Vector2 Interval = new Vector2(0.325f, 0.325f);
	[NonSerialized]
	public int     RowCount = 12;
	
	public GameObject Template;
	public void      SetQian(int Qian)
	{
		Template.SetActive(false);
		if ( Qian == QianList.Count )
		{
			return;
		}
		bool isAdding = false;
		if ( Qian > QianList.Count ) //add
		{
			int count = Qian - QianList.Count;
			for ( int i = 0; i < count; i++ )
			{
				GameObject go = GameObject.Instantiate(Template);
				QianList.Add(go);
			}
			isAdding = true;
		}
		else if ( Qian < QianList.Count ) //less
		{
			// Removes the first Count minus Qian clones: with 10 held and Qian 4, indices 5 down
			// to 0 go, keeping the last four.
			for ( int i = QianList.Count - Qian - 1; i >= 0; i-- )
			{
				if ( QianList[i] )
				{
					GameObject.Destroy(QianList[i]);
				}
				QianList.RemoveAt(i);
			}
		}
		
		for ( int i = 0; i < QianList.Count; i++ )
		{
			// With RowCount 12, i 13 lands in row 1, column 1.
			int        row = i / RowCount;
			GameObject go  = QianList[i];
			go.transform.parent        =  Template.transform.parent;
			go.transform.localPosition =  Template.transform.localPosition - Vector3.right * ( i - row * RowCount ) * Interval.x;
			go.transform.position      -= Vector3.up * row * Interval.y;
			go.SetActive(true);
			if ( isAdding && i == Qian - 1 )
			{
				TimeScaleDOTween.DOScale(TimeScaleTree.ScaleType.General, go.transform, go.transform.localScale * 2, 0.5f).From();
			}
		}

		
	}
	[ContextMenu("Test")]
	public void Test()
	{
		SetQian(30);
	}
	private List<GameObject> QianList = new List<GameObject>();
}
