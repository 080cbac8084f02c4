/*
 * Tints an icon, its border and an optional mask by state, and adds tweened fade, pop and lift
 * animations. Each ColorPack eases its Current color toward the color for the state. ApplyColors
 * then multiplies each alpha by a shared fade alpha. That alpha starts at 0, so the icon stays
 * invisible until FadeIn raises it.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class garterexPawnIcon : MonoBehaviour
{
	public enum State
	{
		On,
		Off,
		Disable
	}

	[Serializable]
	public class ColorPack
	{
		public Color Enable;

		public Color Disable;

		public Color Hide;

		public Color Current;

		public void Update(State state, float deltaTime, bool immediate)
		{
			Color color;
			// Off maps to the Disable color, On maps to Enable, and the Disable state maps to
			// Hide.
			if (state == State.Off)
			{
				color = this.Disable;
			}
			else if (state == State.On)
			{
				color = this.Enable;
			}
			else
			{
				color = this.Hide;
			}
			if (immediate)
			{
				this.Current = color;
				return;
			}
			// Current moves as one RGBA vector at 3 units per second, so a change spanning a
			// distance of 1 takes about 0.33 s.
			this.Current = Vector4.MoveTowards(this.Current, color, deltaTime * 3f);
		}
	}

	public garterexPawnIcon.ColorPack IconColor;

	public garterexPawnIcon.ColorPack BorderColor;

	public garterexPawnIcon.ColorPack MaskColor;

	public MeshRenderer IconRenderer;

	public a3InkSpriterMkIIIRenderer BorderRenderer;

	public SpriteRenderer MaskRenderer;

	public garterexPawnIcon.State CurrentState = garterexPawnIcon.State.Off;

	private float alpha;

	private void Update()
	{
		this.IconColor.Update(this.CurrentState, TimeScaleTree.GeneralDeltaTime, false);
		this.BorderColor.Update(this.CurrentState, TimeScaleTree.GeneralDeltaTime, false);
		this.MaskColor.Update(this.CurrentState, TimeScaleTree.GeneralDeltaTime, false);
		this.ApplyColors();
	}

	private void ApplyColors()
	{
		Color iconTint = this.IconColor.Current;
		iconTint.a *= this.alpha;
		this.IconRenderer.material.SetColor("_TintColor", iconTint);
		Color borderTint = this.BorderColor.Current;
		borderTint.a *= this.alpha;
		this.BorderRenderer.SetMultiplier(borderTint);
		if (this.MaskRenderer)
		{
			Color maskTint = this.MaskColor.Current;
			maskTint.a *= this.alpha;
			this.MaskRenderer.color = maskTint;
		}
	}

	public void SetIcon(Texture texture)
	{
		this.IconRenderer.material.mainTexture = texture;
	}

	public void HideImmediately()
	{
		this.alpha = 0f;
		this.ApplyColors();
	}

	public void FadeIn(float delay, float duration)
	{
		// The colors snap to the current state before the alpha rises from 0 to 1, so the fade
		// does not also show a color transition.
		this.alpha = 0f;
		this.IconColor.Update(this.CurrentState, TimeScaleTree.GeneralDeltaTime, true);
		this.BorderColor.Update(this.CurrentState, TimeScaleTree.GeneralDeltaTime, true);
		this.MaskColor.Update(this.CurrentState, TimeScaleTree.GeneralDeltaTime, true);
		this.ApplyColors();
		TimeScaleDOTween.VirtualFloat(TimeScaleTree.ScaleType.General, 0f, 1f, duration, new TweenCallback<float>(this.OnFadeInUpdate)).SetDelay(delay);
	}

	private void OnFadeInUpdate(float value)
	{
		this.alpha = value;
	}

	public void FadeOut(float delay, float duration)
	{
		// The fade-out always starts from alpha 1, whatever the alpha is at the moment of the
		// call.
		TimeScaleDOTween.VirtualFloat(TimeScaleTree.ScaleType.General, 1f, 0f, duration, new TweenCallback<float>(this.OnFadeOutUpdate)).SetDelay(delay);
	}

	private void OnFadeOutUpdate(float value)
	{
		this.alpha = value;
	}

	public void PopScale(float delay)
	{
		Transform transform = base.transform;
		Vector3 localScale = transform.localScale;
		// The jump to 1.25 times the scale happens at once, before the delay. The icon then eases
		// down to 0.85 times over 0.5 s and returns to its original scale over 0.3 s.
		transform.localScale = localScale * 1.25f;
		Sequence sequence = TimeScaleDOTween.CreateSequence(TimeScaleTree.ScaleType.General);
		sequence.SetDelay(delay);
		sequence.Append(TimeScaleDOTween.DOScale(TimeScaleTree.ScaleType.General, base.transform, localScale * 0.85f, 0.5f).SetEase(Ease.InOutQuad));
		sequence.Append(TimeScaleDOTween.DOScale(TimeScaleTree.ScaleType.General, base.transform, localScale, 0.3f).SetEase(Ease.Linear));
	}

	public void MoveUp(float delay)
	{
		float y = base.transform.position.y;
		// The target is 1.2 units above the y position read when the call is made, reached over
		// 0.4 s.
		TimeScaleDOTween.DOMoveY(TimeScaleTree.ScaleType.General, base.transform, y + 1.2f, 0.4f, false).SetDelay(delay);
	}
}
