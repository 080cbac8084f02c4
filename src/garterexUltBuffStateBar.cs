/*
 * Shows a tier label and a fill amount, and resets its world rotation every frame so it stays
 * upright under a rotating parent.
 */
using UnityEngine;
using UnityEngine.UI;

public class garterexUltBuffStateBar : MonoBehaviour
{
	public Text Tier;
	public Image Margin01;
	private int   _tier;
	private float _m01;

	private void Update()
	{
		transform.rotation = Quaternion.identity; //it not follow parent rotate!?!?!??!?!!!?!??!!?!?
	}

	
	
	public void Setup(int tier)
	{
		_tier    = tier;
		Tier.text = TierToString(_tier);
	}
	public void SetM01(float m01)
	{
		_m01 = m01;
		Margin01.fillAmount = _m01;
	}

	private static string TierToString(int tier)
	{
		// Cns localization formats the tier through the tool library's Cns converter; any other
		// uses plain digits.
		if ( garterexLocalizationCenter.Instance.CurrentType == garterexLocalizationCenter.Type.Cns )
		{
			return EvroVel.Tool.Utility.IntToStringCns(tier);
		}
		return tier.ToString();
	}

}
