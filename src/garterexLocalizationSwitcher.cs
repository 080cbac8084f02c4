/*
 * Shows at most one of up to four per-language GameObjects and refreshes on OnEnable and whenever
 * garterexLocalizationCenter.RefreshAll runs. Refresh first hides every assigned object, then
 * activates the one for the current language. An unassigned slot for that language leaves nothing
 * visible.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

public class garterexLocalizationSwitcher : MonoBehaviour
{
	private void OnEnable()
	{
		this.Refresh(garterexLocalizationCenter.Instance);
	}

	public void Refresh(garterexLocalizationCenter localizationCenter)
	{
		if (this.CnsStuff != null)
		{
			this.CnsStuff.SetActive(false);
		}
		if (this.CntStuff != null)
		{
			this.CntStuff.SetActive(false);
		}
		if (this.EngStuff != null)
		{
			this.EngStuff.SetActive(false);
		}
		if (this.JpnStuff != null)
		{
			this.JpnStuff.SetActive(false);
		}
		switch (localizationCenter.CurrentType)
		{
		case garterexLocalizationCenter.Type.Cns:
			if (this.CnsStuff != null)
			{
				this.CnsStuff.SetActive(true);
			}
			break;
		case garterexLocalizationCenter.Type.Cnt:
			if (this.CntStuff)
			{
				this.CntStuff.SetActive(true);
			}
			break;
		case garterexLocalizationCenter.Type.Eng:
			if (this.EngStuff)
			{
				this.EngStuff.SetActive(true);
			}
			break;
		case garterexLocalizationCenter.Type.Jpn:
			if (this.JpnStuff)
			{
				this.JpnStuff.SetActive(true);
			}
			break;
		default:
			// Every object is already hidden by the time an unknown type throws.
			throw new ArgumentOutOfRangeException();
		}
	}

	/// <summary>
	/// Keeps values that were serialized under the field's earlier name.
	/// </summary>
	[FormerlySerializedAs("CnStuff")]
	public GameObject CnsStuff;

	public GameObject CntStuff;

	public GameObject EngStuff;

	public GameObject JpnStuff;
}
