/*
 * Central store for localized texts, sprites, fonts and text metrics; entries are keyed by asset
 * name and resolved for the language held in currentType. Awake publishes the static Instance and
 * indexes AllItems by name, so lookups work only after it has run. SetType changes the language
 * but refreshes nothing. Callers then run RefreshAll, which pushes the language into every active
 * garterexLocalizationRenderer and garterexLocalizationSwitcher. Each per-language getter throws
 * for a Type value outside the four enum members.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class garterexLocalizationCenter : MonoBehaviour
{
	public static garterexLocalizationCenter Instance
	{
		get
		{
			return garterexLocalizationCenter.instance;
		}
	}

	public garterexLocalizationCenter.Type CurrentType
	{
		get
		{
			return this.currentType;
		}
	}

	/// <summary>
	/// Only stores the value, so shown text stays as it was until RefreshAll or an OnEnable
	/// refresh.
	/// </summary>
	public void SetType(garterexLocalizationCenter.Type type)
	{
		this.currentType = type;
	}

	public bool UseHorizontalNameBoard
	{
		get
		{
			// True only for Eng.
			return this.currentType == garterexLocalizationCenter.Type.Eng;
		}
	}

	public bool ShowSkill
	{
		get
		{
			// True for every language as written.
			return true;
		}
	}

	private void Awake()
	{
		garterexLocalizationCenter.instance = this;
		foreach (garterexLocalizationItem localizationItem in this.AllItems)
		{
			// Entries are keyed by the asset's name, so two items with the same name make
			// Dictionary.Add throw and stop the indexing.
			this.itemsByName.Add(localizationItem.name, localizationItem);
		}
	}

	public Sprite GetSprite(string key)
	{
		garterexLocalizationItem localizationItem;
		if (this.itemsByName.TryGetValue(key, out localizationItem))
		{
			switch (this.currentType)
			{
			case garterexLocalizationCenter.Type.Cns:
				return localizationItem.CnsSprite;
			case garterexLocalizationCenter.Type.Cnt:
				return localizationItem.CntSprite;
			case garterexLocalizationCenter.Type.Eng:
				return localizationItem.EngSprite;
			case garterexLocalizationCenter.Type.Jpn:
				return localizationItem.JpnSprite;
			default:
				throw new ArgumentOutOfRangeException();
			}
		}
		else
		{
			// A missing key is logged and yields null instead of throwing, so the caller gets no
			// sprite.
			Debug.LogError("error key : " + key);
			return null;
		}
	}

	public float GetLetterSpacing()
	{
		// garterexLocalizationRenderer copies this value into LetterSpacing.spacing unless it is
		// set to keep its own spacing.
		switch (this.currentType)
		{
		case garterexLocalizationCenter.Type.Cns:
			return -4f;
		case garterexLocalizationCenter.Type.Cnt:
			return -4f;
		case garterexLocalizationCenter.Type.Eng:
			return -8f;
		case garterexLocalizationCenter.Type.Jpn:
			return -15f;
		default:
			throw new ArgumentOutOfRangeException();
		}
	}

	public float GetSpaceWidthModify()
	{
		// Only Eng gets nonzero space-width and start-space adjustments (-30 and 20), and the
		// renderer applies both even when it keeps its own spacing.
		switch (this.currentType)
		{
		case garterexLocalizationCenter.Type.Cns:
			return 0f;
		case garterexLocalizationCenter.Type.Cnt:
			return 0f;
		case garterexLocalizationCenter.Type.Eng:
			return -30f;
		case garterexLocalizationCenter.Type.Jpn:
			return 0f;
		default:
			throw new ArgumentOutOfRangeException();
		}
	}

	public float GetStartSpaceModify()
	{
		switch (this.currentType)
		{
		case garterexLocalizationCenter.Type.Cns:
			return 0f;
		case garterexLocalizationCenter.Type.Cnt:
			return 0f;
		case garterexLocalizationCenter.Type.Eng:
			return 20f;
		case garterexLocalizationCenter.Type.Jpn:
			return 0f;
		default:
			throw new ArgumentOutOfRangeException();
		}
	}

	public string GetText(string key)
	{
		garterexLocalizationItem localizationItem;
		if (this.itemsByName.TryGetValue(key, out localizationItem))
		{
			switch (this.currentType)
			{
			case garterexLocalizationCenter.Type.Cns:
				return localizationItem.CnsText;
			case garterexLocalizationCenter.Type.Cnt:
				return localizationItem.CntText;
			case garterexLocalizationCenter.Type.Eng:
				return localizationItem.EngText;
			case garterexLocalizationCenter.Type.Jpn:
				return localizationItem.JpnText;
			default:
				throw new ArgumentOutOfRangeException();
			}
		}
		else
		{
			Debug.LogError("error key : " + key);
			return null;
		}
	}

	public Font GetFont()
	{
		switch (this.currentType)
		{
		case garterexLocalizationCenter.Type.Cns:
			return this.CnsFont;
		case garterexLocalizationCenter.Type.Cnt:
			return this.CntFont;
		case garterexLocalizationCenter.Type.Eng:
			return this.EngFont;
		case garterexLocalizationCenter.Type.Jpn:
			return this.JpnFont;
		default:
			throw new ArgumentOutOfRangeException();
		}
	}

	public float GetFontSizeScale()
	{
		// Multiplies a renderer's OriginFontSizeInText; with Jpn, a size of 30 becomes 24.
		switch (this.currentType)
		{
		case garterexLocalizationCenter.Type.Cns:
			return 1f;
		case garterexLocalizationCenter.Type.Cnt:
			return 1f;
		case garterexLocalizationCenter.Type.Eng:
			return 1f;
		case garterexLocalizationCenter.Type.Jpn:
			return 0.8f;
		default:
			throw new ArgumentOutOfRangeException();
		}
	}

	public void RefreshAll()
	{
		// FindObjectsOfType returns only active objects, so disabled renderers and switchers catch
		// up in their own OnEnable.
		foreach (garterexLocalizationRenderer localizationRenderer in UnityEngine.Object.FindObjectsOfType<garterexLocalizationRenderer>())
		{
			localizationRenderer.Refresh(this);
		}
		foreach (garterexLocalizationSwitcher localizationSwitcher in UnityEngine.Object.FindObjectsOfType<garterexLocalizationSwitcher>())
		{
			localizationSwitcher.Refresh(this);
		}
	}

	private static garterexLocalizationCenter instance;

	[Space(15f)]
	public List<garterexLocalizationItem> AllItems;

	private garterexLocalizationCenter.Type currentType;

	/// <summary>
	/// Filled in Awake from AllItems and kept for the component's whole lifetime.
	/// </summary>
	private readonly Dictionary<string, garterexLocalizationItem> itemsByName = new Dictionary<string, garterexLocalizationItem>();

	public Font CnsFont;

	public Font CntFont;

	public Font EngFont;

	public Font JpnFont;

	public enum Type
	{
		Cns,
		Cnt,
		Eng,
		Jpn
	}
}
