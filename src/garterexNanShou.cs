using UnityEngine;

public class garterexNanShou : MonoBehaviour
{
	public a3InkSpriterMkIIIRenderer[] All;

	private float fakeAlphaTimer;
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
		fakeAlphaTimer = a;
	}
	
	void Update()
	{
		alpha = Mathf.MoveTowards(alpha, fakeAlphaTimer, TimeScaleTree.GeneralDeltaTime * 4);

		UpdateAlphaAll(alpha);
	}
}
