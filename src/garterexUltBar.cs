/*
 * Updates a vertical gauge every frame, edit mode included: Value01 sets the Progress sprite
 * height and the blink mask's y scale, Threshold01 places the mark between ThresholdMinMax, and
 * reaching the threshold switches the bar to the blink color, starts the particle effect and shows
 * the mask.
 */
using UnityEngine;

[ExecuteInEditMode]
public class garterexUltBar : MonoBehaviour
{
	[Range(0f, 1f)] public float Value01 = 0.5f;
	[Range(0f, 1f)] public float Threshold01 = 1;
	public float ProgressMaxHeight = 2;
	public Vector2 ThresholdMinMax = new Vector2(5.7f, 7.3f);

	public Color32 ThresholdNormalColor = new Color32(0, 0, 0, 128);
	public Color32 ThresholdBlinkColor = new Color32(193, 188, 0, 128);

	public Vector2 ProgressBlinkEffectMaskMinMax = new Vector2(0, 175);

	public SpriteRenderer    Progress;
	public SpriteRenderer    ThresholdMark;
	public ParticleSystem    ThresholdBlinkEffect;
	public SpriteMask        ProgressBlinkEffectMask;
	void Start()
	{
		
		
	}

	// Update is called once per frame
	void Update () {
		Vector3 oldPos = ThresholdMark.transform.localPosition;
		// Threshold01 0.5 puts the mark at y 6.5 with the default 5.7..7.3 range.
		ThresholdMark.transform.localPosition = new Vector3(oldPos.x, Mathf.Lerp(ThresholdMinMax.x, ThresholdMinMax.y, Threshold01), oldPos.z);
		
		Vector3 oldScale = ProgressBlinkEffectMask.transform.localScale;
		ProgressBlinkEffectMask.transform.localScale = new Vector3(oldScale.x, Mathf.Lerp(ProgressBlinkEffectMaskMinMax.x, ProgressBlinkEffectMaskMinMax.y, Value01), oldScale.z);
		
		Progress.size = new Vector2(Progress.size.x, ProgressMaxHeight * Value01);
		if ( Value01 >= Threshold01 )
		{
			Progress.color = ThresholdBlinkColor;
			// Play only while stopped, so the effect is not restarted each frame; the Stop below
			// mirrors this.
			if ( ThresholdBlinkEffect.isStopped )
			{
				ThresholdBlinkEffect.Play(true);
			}
			ProgressBlinkEffectMask.gameObject.SetActive(true);
		}
		else
		{
			Progress.color = ThresholdNormalColor;
			if ( ThresholdBlinkEffect.isPlaying )
			{
				ThresholdBlinkEffect.Stop(true);
			}
			ProgressBlinkEffectMask.gameObject.SetActive(false);	
		}
	}
}
