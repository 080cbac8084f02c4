/*
 * Animates an ink look on one SpriteRenderer and tints it. InkInit, run from Awake or by callers,
 * captures the renderer and its current color as the base, and every setter and the alpha tween
 * multiply that base by two multipliers into the renderer color. Each Update picks a setting by
 * SpriteType, advances a timer, swings a 0 to 1 blend back and forth and rerolls random UV offsets
 * at each end of the swing. On every second frame it writes these values into the renderer's
 * material property block.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Audio;
using Random = UnityEngine.Random;
using Sirenix.OdinInspector;

[RequireComponent(typeof(SpriteRenderer))]
public class a3InkSpriterMkIIIRenderer : MonoBehaviour
{
	public enum InkSpriteType
	{
		Head,
		Body,
		Hat,
		Weapon,
		Shadow,
		Select,
		StartWord,
		Custom,
		BodyShiver,
		HeadShiver,
		BodyWorked,
		HeadWorked
	}

	public a3GlobalSetting.InkSpriteSetting CustomInkSpriteSetting;

	public InkSpriteType SpriteType;

	public bool InkShake = true;
	[Range(0, 1)]
	private float BlendValue = 0.5f;
	private const float RandomUvOffsetRange = 10f;
	private float Timer;
	private bool IsStateBlendPositive;
	private Color OriginalColor;
	private Vector4 NewUvOffset;
	private SpriteRenderer _renderer;
	private MaterialPropertyBlock MpbCache;
	private Tweener tween;
	public SpriteRenderer Renderer => _renderer;

	/// <summary>
	/// Multiplier and ExtraMjultiplier are multiplied componentwise over the base color; for
	/// example, base (1, 0.5, 0.5, 1) with a Multiplier alpha of 0.4 gives a renderer alpha of 0.4.
	/// </summary>
	public Color Multiplier = Color.white;
	public Vector4 ExtraMjultiplier = Vector4.one;

	public void SetMultiplier(Color color)
	{
		Multiplier = color;
		ReMultiple();
	}
	public void SetExtraMultiplier(Vector4 multiplier)
	{
		ExtraMjultiplier = multiplier;
		ReMultiple();
	}

	/// <summary>
	/// Only the alpha changes, and going through SetMultiplier recolors the renderer at once, which
	/// is what lets the tween below drive it step by step.
	/// </summary>
	public void SetMultiplierAlpha(float a)
	{
		Multiplier.a = a;
		SetMultiplier(Multiplier);
	}

	public void TweenIntenstiy(TimeScaleTree.ScaleType Type, float multi, float duration, float delay = 0f, Action EndAction = null)
	{
		// An active tween is killed without completing, so its EndAction does not run and two
		// tweens never fight over Multiplier.a.
		if (tween != null && tween.IsActive())
		{
			tween.Kill();
			tween = null;
		}
		tween = TimeScaleDOTween.To(Type, () => Multiplier.a, SetMultiplierAlpha, multi, duration).SetDelay(delay).OnComplete( 
			delegate()
			{
				if (EndAction != null)
					EndAction();
			});
	}

	void ReMultiple()
	{
		// Before InkInit has run there is no renderer, so the multiplier is only stored and is
		// applied at the next setter call.
		if(_renderer)
			_renderer.color = OriginalColor * Multiplier * ExtraMjultiplier;
	}

	private void Awake()
	{
		InkInit();
	}

	/// <summary>
	/// Callers that change the sprite color must call this afterwards, because OriginalColor is the
	/// base every multiply starts from; otherwise the next recolor brings back the old color.
	/// </summary>
	public void InkInit()
	{
		_renderer = GetComponent<SpriteRenderer>();
		OriginalColor = _renderer.color;
	}

	private void OnEnable()
	{
		// A new block is made on each enable; Update reads the renderer's block into it before
		// writing, so values set on the renderer elsewhere are kept.
		MpbCache = new MaterialPropertyBlock();
	}

    private void Update()
	{
		// With no renderer or with shaking off, the timer stops and the last written block stays
		// on the renderer.
		if (!_renderer)
		{
			return;
		}

		if (!InkShake)
		{
			return;
		}

		a3GlobalSetting.InkSpriteSetting Setting;
		
		switch (SpriteType)
		{
			case InkSpriteType.Head:
				Setting = a3GlobalSetting.Instance.Head;
				break;
			case InkSpriteType.Body:
				Setting = a3GlobalSetting.Instance.Body;
				break;
			case InkSpriteType.Hat:
				Setting = a3GlobalSetting.Instance.Hat;
				break;
			case InkSpriteType.Weapon:
				Setting = a3GlobalSetting.Instance.Weapon;
				break;
			case InkSpriteType.Shadow:
				Setting = a3GlobalSetting.Instance.Shadow;
				break;
			case InkSpriteType.Select:
				Setting = a3GlobalSetting.Instance.Select;
				break;
			case InkSpriteType.StartWord:
				Setting = a3GlobalSetting.Instance.StartWord;
				break;
			case InkSpriteType.Custom:
				Setting = CustomInkSpriteSetting;
				break;
			case InkSpriteType.HeadShiver:
				Setting = a3GlobalSetting.Instance.HeadShiver;
				break;
			case InkSpriteType.BodyShiver:
				Setting = a3GlobalSetting.Instance.BodyShiver;
				break;
			case InkSpriteType.HeadWorked:
				Setting = a3GlobalSetting.Instance.HeadWorked;
				break;
			case InkSpriteType.BodyWorked:
				Setting = a3GlobalSetting.Instance.BodyWorked;
				break;
			default:
				throw new ArgumentOutOfRangeException();
		}

		// Each full cycle flips the phase. The blend falls from 1 to 0 in the positive phase and
		// rises from 0 to 1 in the other, so it never jumps. The xy pair is rerolled when the
		// blend sits at 1 and the zw pair when it sits at 0, each within plus or minus 10.
		Timer += TimeScaleTree.MomentDeltaTime;
		if (Timer > Setting.InkFadeCycle)
		{
			Timer = 0;
			IsStateBlendPositive = !IsStateBlendPositive;
			if (IsStateBlendPositive)
			{
				NewUvOffset.x = Random.Range(-RandomUvOffsetRange, RandomUvOffsetRange);
				NewUvOffset.y = Random.Range(-RandomUvOffsetRange, RandomUvOffsetRange);
			}
			else
			{
				NewUvOffset.z = Random.Range(-RandomUvOffsetRange, RandomUvOffsetRange);
				NewUvOffset.w = Random.Range(-RandomUvOffsetRange, RandomUvOffsetRange);
			}
		}
		else
		{
			// Example: with a 2 s cycle and Timer at 0.5, stateBlend is 0.25, so the blend is 0.75
			// in the positive phase and 0.25 otherwise; on the frame that flips, the blend keeps
			// its last value.
			float stateBlend = Mathf.Clamp01(Timer / Setting.InkFadeCycle);
			if (IsStateBlendPositive)
			{
				BlendValue = 1 - stateBlend;
			}
			else
			{
				BlendValue = stateBlend;
			}
		}
		
		// The block is written only on even frames, which halves the writes; odd frames just
		// advance the timer and blend.
		if (Time.frameCount % 2 == 0)
		{
			Renderer.GetPropertyBlock(MpbCache);
			MpbCache.SetVector("_RandomUvOffset", NewUvOffset);
			MpbCache.SetFloat("_Lerp01To23", BlendValue);
			MpbCache.SetFloat("_DistortionStrength", Setting.DistortionStrength);
			MpbCache.SetFloat("_Tilling", Setting.Tilling);
			Renderer.SetPropertyBlock(MpbCache);
		}
	}
}
