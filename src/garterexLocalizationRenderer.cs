using UnityEngine;
using UnityEngine.UI;

public class garterexLocalizationRenderer : MonoBehaviour
{
	private void OnEnable()
	{
		this.Refresh(garterexLocalizationCenter.Instance);
	}

	public void Refresh(garterexLocalizationCenter cen)
	{
		this.spriteRenderer = base.GetComponent<SpriteRenderer>();
		this.image = base.GetComponent<Image>();
		this.text = base.GetComponent<Text>();
		this.textMesh = base.GetComponent<TextMesh>();
		if (this.spriteRenderer)
		{
			this.spriteRenderer.sprite = cen.GetSprite("LT_" + this.Key);
		}
		if (this.image)
		{
			this.image.sprite = cen.GetSprite("LT_" + this.Key);
			this.image.SetNativeSize();
		}
		if (this.text)
		{
			this.text.text = cen.GetText("LT_" + this.Key);
			if (!this.KeepFont)
			{
				this.text.font = cen.GetFont();
			}
			if (this.KeepFontSize)
			{
				this.text.fontSize = this.OriginFontSizeInText;
			}
			else
			{
				this.text.fontSize = (int)((float)this.OriginFontSizeInText * cen.GetFontSizeScale());
			}
			LetterSpacing letterSpacing = base.GetComponent<LetterSpacing>();
			if (!letterSpacing)
			{
				letterSpacing = base.gameObject.AddComponent<LetterSpacing>();
			}
			if (!this.KeepLetterSpacing)
			{
				letterSpacing.spacing = cen.GetLetterSpacing();
			}
			letterSpacing.spaceWidthModify = cen.GetSpaceWidthModify();
			letterSpacing.startSpaceModify = cen.GetStartSpaceModify();
		}
		if (this.textMesh)
		{
			this.textMesh.text = cen.GetText("LT_" + this.Key);
			this.textMesh.font = cen.GetFont();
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
