/*
 * Shows a skill-name sprite that drifts away from a point and then fades out, hiding itself when
 * the sequence completes. Awake caches the renderer and its starting colour. Show kills any
 * sequence still running, so repeated calls restart cleanly. It then restores the colour and
 * appends a move over showTime followed by a fade over showDuration.
 */
using UnityEngine;
using DG.Tweening;

public class garterexMomentUltText : MonoBehaviour
{
	private SpriteRenderer _nameRender;
	private Sequence _showSequence;

	void Awake()
	{
		_nameRender = GetComponent<SpriteRenderer>();
		_originSprColor = _nameRender.color;
	}

	/// <summary>
	/// Restored at every Show, because the fade leaves alpha at 0.
	/// </summary>
	private Color _originSprColor;
	public void Show( int ultPawnId, Vector2 pos, float showTime, float showDuration )
	{
		if( _showSequence != null && _showSequence.IsActive() )
		{
			// A killed DOTween sequence does not fire OnComplete by default, so Hide is skipped
			// for the replaced run.
			_showSequence.Kill();
			_showSequence = null;
		}

		gameObject.SetActive( true );

		// 设置图片
		Sprite sprName, sprZu;
		garterexPrefabManager.Instance.GetTypeSelectorSkillInfos( ultPawnId, out sprName, out sprZu );
		// Only the second output of the lookup is displayed.
		_nameRender.sprite = sprZu;

		// 重置颜色 (之前的动画可能吧颜色改了)
		_nameRender.color = _originSprColor;

		// 添加动画
		float xOffset = pos.x < 0 ? 1 : -1;
		// The drift goes toward the centre and away from the top: pos (-1, 4) gets x +2 and y
		// -0.6, ending at (1, 3.4).
		xOffset *= 2;
		float yOffset = pos.y > 3 ? -1 : 1;
		yOffset *= 0.6f;
		var trans = transform;
		trans.position = pos;
		_showSequence = TimeScaleDOTween.CreateSequence( TimeScaleTree.ScaleType.Moment );

		var tween_Position = TimeScaleDOTween.DOMove( TimeScaleTree.ScaleType.Moment, trans, pos + Vector2.right * xOffset + Vector2.up * yOffset, showTime ).SetEase( Ease.OutQuart );
		_showSequence.Append( tween_Position );

		var tween_Fade = TimeScaleDOTween.DOFade( TimeScaleTree.ScaleType.Moment, _nameRender, 0, showDuration ).SetEase( Ease.Linear );
		_showSequence.Append( tween_Fade );

		_showSequence.OnComplete( Hide );
	}

	public void Hide()
	{
		gameObject.SetActive( false );
	}
}
