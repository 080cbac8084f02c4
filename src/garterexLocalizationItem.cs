/*
 * Asset holding one localized entry as four texts and four sprites, one per language, created from
 * the Unity asset menu. Through the Odin Inspector attributes, the Type toggle only decides which
 * group can be edited; both groups are still serialized. garterexLocalizationCenter looks entries
 * up by the asset's name and reads the field for its current language.
 */
using System;
using Sirenix.OdinInspector;
using UnityEngine;

[CreateAssetMenu(fileName = "New Localization Item", menuName = "Localization Item")]
public class garterexLocalizationItem : ScriptableObject
{
	/// <summary>
	/// Editor-side switch only: GetText and GetSprite read their fields whatever its value.
	/// </summary>
	[EnumToggleButtons]
	public garterexLocalizationItem.ItemType Type;

	[Title("Description", null, TitleAlignments.Left, true, true)]
	[TextArea]
	public string Description;

	[Title("Text", null, TitleAlignments.Left, true, true)]
	[LabelWidth(80f)]
	[EnableIf("Type", garterexLocalizationItem.ItemType.Text)]
	public string CnsText;

	[LabelWidth(80f)]
	[EnableIf("Type", garterexLocalizationItem.ItemType.Text)]
	public string CntText;

	[LabelWidth(80f)]
	[EnableIf("Type", garterexLocalizationItem.ItemType.Text)]
	public string EngText;

	[LabelWidth(80f)]
	[EnableIf("Type", garterexLocalizationItem.ItemType.Text)]
	public string JpnText;

	[Title("Sprite", null, TitleAlignments.Left, true, true)]
	[LabelWidth(80f)]
	[EnableIf("Type", garterexLocalizationItem.ItemType.Sprite)]
	public Sprite CnsSprite;

	[LabelWidth(80f)]
	[EnableIf("Type", garterexLocalizationItem.ItemType.Sprite)]
	public Sprite CntSprite;

	[LabelWidth(80f)]
	[EnableIf("Type", garterexLocalizationItem.ItemType.Sprite)]
	public Sprite EngSprite;

	[LabelWidth(80f)]
	[EnableIf("Type", garterexLocalizationItem.ItemType.Sprite)]
	public Sprite JpnSprite;

	public enum ItemType
	{
		Text,
		Sprite
	}
}
