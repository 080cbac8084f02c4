/*
 * Each frame moves alpha toward the target at 4 per second of general time and writes it into
 * every listed ink's multiplier alpha.
 */
using UnityEngine;

public class garterexNanShou : MonoBehaviour
{
	public a3InkSpriterMkIIIRenderer[] All;

	private float alphaTarget;
	private float alpha;
	
	public void UpdateAlphaAll(float a)
	{
		foreach (var ink in All)
		{
			ink.SetMultiplierAlpha(a);
		}
	}

	public void SetAlphaTarget(float a)
	{
		alphaTarget = a;
	}
	
	void Update()
	{
		alpha = Mathf.MoveTowards(alpha, alphaTarget, TimeScaleTree.GeneralDeltaTime * 4);

		UpdateAlphaAll(alpha);
	}
}
