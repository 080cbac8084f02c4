/*
 * Applies the current language to whichever display components share its GameObject, looking
 * entries up by "LT_" plus Key. OnEnable refreshes from the static center, and
 * garterexLocalizationCenter.RefreshAll calls Refresh again after a language change.
 */
using UnityEngine;
using UnityEngine.UI;

public class garterexLocalizationRenderer : MonoBehaviour
{
	private void OnEnable()
	{
		this.Refresh(garterexLocalizationCenter.Instance);
	}

	public void Refresh(garterexLocalizationCenter localizationCenter)
	{
		// Components are fetched again on every refresh, so any mix of sprite renderer, image, UI
		// text and text mesh on the object is updated.
		this.spriteRenderer = base.GetComponent<SpriteRenderer>();
		this.image = base.GetComponent<Image>();
		this.text = base.GetComponent<Text>();
		this.textMesh = base.GetComponent<TextMesh>();
		if (this.spriteRenderer)
		{
			this.spriteRenderer.sprite = localizationCenter.GetSprite("LT_" + this.Key);
		}
		if (this.image)
		{
			this.image.sprite = localizationCenter.GetSprite("LT_" + this.Key);
			this.image.SetNativeSize();
		}
		if (this.text)
		{
			this.text.text = localizationCenter.GetText("LT_" + this.Key);
			if (!this.KeepFont)
			{
				this.text.font = localizationCenter.GetFont();
			}
			if (this.KeepFontSize)
			{
				this.text.fontSize = this.OriginFontSizeInText;
			}
			else
			{
				// The scaled size is truncated, so 25 at a scale of 0.8 gives 20.
				this.text.fontSize = (int)(this.OriginFontSizeInText * localizationCenter.GetFontSizeScale());
			}
			LetterSpacing letterSpacing = base.GetComponent<LetterSpacing>();
			if (!letterSpacing)
			{
				// LetterSpacing is added on first use so the per-language metrics always have a
				// target.
				letterSpacing = base.gameObject.AddComponent<LetterSpacing>();
			}
			if (!this.KeepLetterSpacing)
			{
				letterSpacing.spacing = localizationCenter.GetLetterSpacing();
			}
			// KeepLetterSpacing guards only spacing; these two values are always overwritten.
			letterSpacing.spaceWidthModify = localizationCenter.GetSpaceWidthModify();
			letterSpacing.startSpaceModify = localizationCenter.GetStartSpaceModify();
		}
		if (this.textMesh)
		{
			this.textMesh.text = localizationCenter.GetText("LT_" + this.Key);
			// The mesh font follows the language whatever KeepFont says.
			this.textMesh.font = localizationCenter.GetFont();
		}
	}

	public string Key = "";

	public int OriginFontSizeInText;

	private SpriteRenderer spriteRenderer;

	private Image image;

	private Text text;

	private TextMesh textMesh;

	public bool KeepFont;

	public bool KeepFontSize;

	public bool KeepLetterSpacing;
}
