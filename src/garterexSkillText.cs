/*
 * Shows a skill's two icons in a horizontal and a vertical layout. StartSkillStudy fills all four
 * renderers with the two sprites the prefab manager returns for a skill index, StopSkillStudy
 * clears them, and ResetSkillPerform leaves only one layout's pair active. Flip mirrors the object
 * for facing.
 */
using UnityEngine;

public class garterexSkillText : MonoBehaviour
{
	public SpriteRenderer HorizontalSkill0;
	public SpriteRenderer HorizontalSkill1;
	public SpriteRenderer VerticalSkill0;
	public SpriteRenderer VerticalSkill1;
	private SpriteRenderer[] _renderersArr;

	private void Awake()
	{
		// Without includeInactive, renderers inactive at Awake are not collected and Flip never
		// touches them.
		this._renderersArr = base.GetComponentsInChildren<SpriteRenderer>();
	}

	public void Flip(bool isFaceRight)
	{
		base.transform.localScale = new Vector3((float)(isFaceRight ? 1 : -1), 1f, 1f);
		foreach (SpriteRenderer spriteRenderer in this._renderersArr)
		{
			Vector3 localScale = spriteRenderer.transform.localScale;
			// The child sign matches the parent's, so when facing left the world x scale is
			// (-1)·(-1) = +1. Icon positions mirror while the sprite images themselves stay
			// unmirrored.
			localScale.x = Mathf.Abs(localScale.x) * (float)(isFaceRight ? 1 : -1);
			spriteRenderer.transform.localScale = localScale;
		}
	}

	public void StartSkillStudy(int skillindex)
	{
		Sprite sprite0;
		Sprite sprite1;
		garterexPrefabManager.Instance.GetTypeSelectorSkillInfos(skillindex, out sprite0, out sprite1);
		this.HorizontalSkill0.sprite = sprite0;
		this.HorizontalSkill1.sprite = sprite1;
		this.VerticalSkill0.sprite = sprite0;
		this.VerticalSkill1.sprite = sprite1;
	}

	public void StopSkillStudy()
	{
		this.HorizontalSkill0.sprite = null;
		this.HorizontalSkill1.sprite = null;
		this.VerticalSkill0.sprite = null;
		this.VerticalSkill1.sprite = null;
	}

	public void ResetSkillPerform(bool isHoriz)
	{
		this.HorizontalSkill0.gameObject.SetActive(false);
		this.HorizontalSkill1.gameObject.SetActive(false);
		this.VerticalSkill0.gameObject.SetActive(false);
		this.VerticalSkill1.gameObject.SetActive(false);
		// Leaves exactly one pair active: the horizontal pair when isHoriz is true, otherwise the
		// vertical pair.
		this.HorizontalSkill0.gameObject.SetActive(isHoriz);
		this.HorizontalSkill1.gameObject.SetActive(isHoriz);
		this.VerticalSkill0.gameObject.SetActive(!isHoriz);
		this.VerticalSkill1.gameObject.SetActive(!isHoriz);
	}
}
