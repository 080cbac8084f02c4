/*
 * Plays a two-step death caption on two sprite renderers, then hides them. Awake hides both
 * renderers and records their starting alpha and scale. Each PlayDie run restores those values
 * before its DOTween From() tweens, so every pop-in starts at 1.4x size and zero alpha and settles
 * on the recorded values. All timing runs in one sequence on the Moment time scale, with sound and
 * camera shakes between the two pop-ins.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class garterexMomentDieText : MonoBehaviour
{
	public SpriteRenderer Name;
	public SpriteRenderer Zu;
	/// <summary>
	/// Captured once in Awake, before any tween touches the renderers, so a run that was cut off
	/// mid-fade cannot become the next run's target alpha.
	/// </summary>
	float NameOriginAlpha;
	float ZuOriginAlpha;

	Vector3 NameOriginScale;
	Vector3 ZuOriginScale;


	void Awake()
	{
		Name.gameObject.SetActive(false);
		Zu.gameObject.SetActive(false);

		NameOriginAlpha = Name.color.a;
		ZuOriginAlpha = Zu.color.a;

		NameOriginScale = Name.transform.localScale;
		ZuOriginScale = Zu.transform.localScale;
	}

	public void PlayDie( Sprite s )
	{
		Sequence seq = TimeScaleDOTween.CreateSequence( TimeScaleTree.ScaleType.Moment );

		// Times add up along the sequence: Name appears at 0.2s, the sound and first shake fire at
		// 0.4s, Zu appears at 0.8s, the second shake fires at 1.0s, and both are hidden at 2.0s.
		seq.AppendInterval( 0.2f );
		seq.AppendCallback( delegate ()
		{
			Name.sprite = s;

			Name.gameObject.SetActive( true );
			Name.transform.localScale = NameOriginScale;
			// From() swaps start and end, so the sprite shrinks from 1.4x to its recorded scale
			// over 0.2s; a recorded scale of 1 starts the tween at 1.4.
			TimeScaleDOTween.DOScale( TimeScaleTree.ScaleType.Moment, Name.transform, Name.transform.localScale * 1.4f, 0.2f ).From().SetEase( Ease.InQuad );

			Color c = Name.color;
			c.a = NameOriginAlpha;
			Name.color = c;
			// Alpha was just restored, so this fades in from 0 to NameOriginAlpha.
			TimeScaleDOTween.DOFade( TimeScaleTree.ScaleType.Moment, Name, 0, 0.2f ).From();
		} );
		seq.AppendInterval( 0.2f );
		seq.AppendCallback( delegate ()
		{
			garterexAudio.PlayOnCamera( "Play_Sound_Death" );
		} );
		seq.AppendCallback( delegate ()
		{
			// A short kick: the shake blend jumps to 0.2, then a 0.1s tween runs with 0 as its
			// target.
			garterexBattleCamera.Instance.SetShakeBlend( 0.2f );
			garterexBattleCamera.Instance.TweenShake( TimeScaleTree.ScaleType.Moment, 0, 0.1f );
		} );
		seq.AppendInterval( 0.4f );
		seq.AppendCallback( delegate ()
		{
			Zu.gameObject.SetActive( true );
			Zu.transform.localScale = ZuOriginScale;
			TimeScaleDOTween.DOScale( TimeScaleTree.ScaleType.Moment, Zu.transform, Zu.transform.localScale * 1.4f, 0.2f ).From().SetEase( Ease.InQuad );

			Color c = Zu.color;
			c.a = ZuOriginAlpha;
			Zu.color = c;
			TimeScaleDOTween.DOFade( TimeScaleTree.ScaleType.Moment, Zu, 0, 0.2f ).From();
		} );
		seq.AppendInterval( 0.2f );
		seq.AppendCallback( delegate ()
		{
			garterexBattleCamera.Instance.SetShakeBlend( 0.2f );
			garterexBattleCamera.Instance.TweenShake( TimeScaleTree.ScaleType.Moment, 0, 0.1f );
		} );
		seq.AppendInterval( 1.0f );
		seq.AppendCallback( delegate ()
		{
			Name.gameObject.SetActive( false );
			Zu.gameObject.SetActive( false );
		} );
	}
	public void Clear()
	{
		Name.gameObject.SetActive( false );
		Zu.gameObject.SetActive( false );
	}
}
