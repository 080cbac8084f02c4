/*
 * Runs cinematic camera moments (ultimate, down, big hurt and death) through a Panda behaviour
 * tree that only advances when it is ticked by hand. A Play* call raises one moment flag and
 * stores the pawn to frame, plus an optional callback. ForwardOnce then ticks the tree once per
 * call, and the [Panda.Task] members read the flags and run the camera, HUD, audio and effect
 * steps. Each timed task saves TimeScaleTree.MomentTimeSinceLoad in task.item on its first tick
 * and succeeds once enough Moment time has passed. BtMomentComplete ends a moment by clearing the
 * flags, running the callback and then resetting effects, target and death text.
 */
using UnityEngine;
using DG.Tweening;

[OPS.Obfuscator.Attribute.DoNotObfuscateClassAttribute]
public class garterexMomentDirector : MonoBehaviour
{
	/// <summary>
	/// Set in Awake, so the most recently woken director is the one every caller reaches.
	/// </summary>
	static garterexMomentDirector _instance;
	public static garterexMomentDirector Instance { get { return _instance; } }
	public garterexPawn CurrentTarget;

	/// <summary>
	/// Run once by MomentComplete and then dropped by Clear. PlayBigHurt sets it to null, which
	/// discards any callback from an earlier moment.
	/// </summary>
	System.Action _onMomentOver;

	/// <summary>
	/// Value from 0 to 1 that PlayBigHurt stores; BtBigHurtCameraEnter uses it to lerp its timings
	/// and strengths.
	/// </summary>
	public float BigHurtLevel01;

	Panda.PandaBehaviour _pandaBt;
	/// <summary>
	/// Play* methods set one flag without clearing the others, so several flags can be true at once
	/// until ResetMomentState runs.
	/// </summary>
	bool _inUltMoment;
	bool InUltMoment { get { return _inUltMoment; } }
	bool _inDownMoment;
	bool InDownMoment { get { return _inDownMoment; } }
	bool _inBigHurtMoment;
	bool InBigHurtMoment { get { return _inBigHurtMoment; } }
	bool _inDieMoment;
	public bool InDieMoment { get { return _inDieMoment; } }
	/// <summary>
	/// Turns false on the first tick of BtMomentComplete, one tick before the callback runs.
	/// </summary>
	public bool InMoment { get { return InUltMoment || InDownMoment || InBigHurtMoment || InDieMoment; } }



	public garterexMomentDieText DieText;

	public ParticleSystem ChargingEffect;
	public ParticleSystem ExplosionEffect;
	public garterexMomentUltText UltNameText;

	void Awake()
	{
		_instance = this;

		_pandaBt = GetComponent<Panda.PandaBehaviour>();
		// With manual ordering, the tree moves only when ForwardOnce calls Tick.
		_pandaBt.tickOn = Panda.BehaviourTree.UpdateOrder.Manual;
		_pandaBt.autoReset = true;



		UltNameText.Hide();


		ChargingEffect.Stop( true );
		ExplosionEffect.Stop( true );
	}



	public void ResetMomentState()
	{
		_inUltMoment = false;
		_inDieMoment = false;
		_inDownMoment = false;
		_inBigHurtMoment = false;
	}

	void Clear()
	{
		// Steps run in this order: flags reset, both particle systems stopped and cleared, target
		// and callback dropped, death caption hidden.
		ResetMomentState();

		ChargingEffect.Stop( true );
		ChargingEffect.Clear( true );

		ExplosionEffect.Stop( true );
		ExplosionEffect.Clear( true );
		CurrentTarget = null;
		_onMomentOver = null;

		DieText.Clear();
	}

	public void MomentComplete()
	{
		// The callback runs before Clear, so it can still read CurrentTarget. Anything the
		// callback starts through a Play* method is then wiped by Clear.
		_onMomentOver?.Invoke();
		Clear();
	}

	public void OnGameRestart()
	{
		UltNameText.Hide();
		Clear();

		// Restarts the tree, dropping whatever task was mid-run when the game restarted.
		_pandaBt.Reset();
	}

	/// 大招
	public void PlayUlt( garterexPawn attacker, System.Action ultOverCallback )
	{
		_inUltMoment = true;
		// For an ultimate the camera frames the attacker.
		CurrentTarget = attacker;
		_onMomentOver = ultOverCallback;
	}
	/// 倒地
	public void PlayDown( garterexPawn target, System.Action downOverCallback = null )
	{
		_inDownMoment = true;
		// For a down moment the camera frames the target that fell.
		CurrentTarget = target;
		_onMomentOver = downOverCallback;
	}
	/// 受击
	public void PlayBigHurt( garterexPawn attacker, float hurtLevel01 )
	{
		_inBigHurtMoment = true;
		CurrentTarget = attacker;
		// Big hurt takes no callback, so MomentComplete has nothing to invoke for it.
		_onMomentOver = null;

		BigHurtLevel01 = hurtLevel01;
	}

	/// 阵亡
	public void PlayDie( garterexPawn attacker, System.Action dieOverCallback = null )
	{
		_inDieMoment = true;
		CurrentTarget = attacker;
		_onMomentOver = dieOverCallback;
	}


	public void Rewind()
	{
	}

	public void ForwardOnce()
	{
		// Unity's bool test skips the tick if the behaviour component is missing or destroyed.
		if( _pandaBt )
			_pandaBt.Tick();
	}


	/// <summary>
	/// task.item holds a single object, so this struct packs the start time together with the stay
	/// duration derived from BigHurtLevel01.
	/// </summary>
	struct BtBigHurtCameraEnterInfo
	{
		public float StartTime;
		public float StayDuration;
	}
	[Panda.Task]
	void BtCameraEnter( float enterTimeMax, float targetFlashFilterPhase01, float targetCameraSize01, float enterStayDuration, DG.Tweening.Ease easeType )
	{
		Panda.Task task = Panda.Task.current;
		if( task.isStarting )
		{
			var pawn = CurrentTarget;
			// Aims at the midpoint of the body and head bounds centres; a body at (0,1,0) and a
			// head at (0,2,0) give (0,1.5,0).
			Vector3 headFacePosition = (pawn.Presentation.BodyRenderer.bounds.center + pawn.Presentation.HeadRenderer.bounds.center) * 0.5f;
			// The zoom centre takes this viewport point, while the focus mask takes the world
			// point.
			Vector3 cameraPositionOffset = garterexBattleCamera.Instance.WorldToViewportPoint( headFacePosition );

			// The pawn's animator stays on the alternative time mode until BtDieCameraEnter,
			// BtShowDie or BtCameraExit sets this flag back to true.
			pawn.Presentation.TimeScaleAnimator.RealOrMoment = false;
			garterexBattleCamera.Instance.SetZoomInCenter( cameraPositionOffset );
			garterexBattleCamera.Instance.TweenZoomIn( TimeScaleTree.ScaleType.Moment, targetCameraSize01, enterTimeMax ).SetEase( easeType );
			garterexBattleCamera.Instance.SetFocusMaskScale( Vector2.one * 6 );
			garterexBattleCamera.Instance.SetFocusMaskCenter( headFacePosition );
			garterexBattleCamera.Instance.TweenFocusMask( TimeScaleTree.ScaleType.Moment, targetFlashFilterPhase01, enterTimeMax );

			garterexGame.Instance.BattleView.ShowWorldHud( false );
			garterexHUDManager.Instance.SetCursorsVisible( false );
			garterexAudio.ApplyScaling( false );

			// Stored as a boxed float and read back on every tick, including this first one.
			task.item = TimeScaleTree.MomentTimeSinceLoad;
		}

		var startTime = (float)task.item;
		// Succeeds only after the zoom time plus the hold time, e.g. 0.3 + 0.5 = 0.8s of Moment
		// time.
		if( TimeScaleTree.MomentTimeSinceLoad - startTime >= enterTimeMax + enterStayDuration )
		{
			task.Succeed();
		}
	}

	[Panda.Task]
	void BtBigHurtCameraEnter( float enterTimeMax, float targetFlashFilterPhase01 )
	{
		const float BIG_HURT_EXTRA_DURATION_IN = 0.02f;

		const float CameraSizeRange0 = 0.98f;
		const float CameraSizeRange1 = 0.95f;

		const float BgFilterMaxRadiusXRange0 = 0.06f;
		const float BgFilterMaxRadiusXRange1 = 0.12f;

		const float ShakeRange0 = 0.4f;
		const float ShakeRange1 = 0.8f;

		Panda.Task task = Panda.Task.current;
		if( task.isStarting )
		{
			var pawn = CurrentTarget;

			// Mathf.Lerp clamps its t to the range 0 to 1. At a level of 0.5 this gives a stay of
			// 0.085s, a camera size of 0.965, a shake of 0.6 and a blur radius of 0.09.
			float bgFilterArriveDuration = Mathf.Lerp( BIG_HURT_EXTRA_DURATION_IN, 0.15f, BigHurtLevel01 );

			float targetCameraSize = Mathf.Lerp( CameraSizeRange0, CameraSizeRange1, BigHurtLevel01 );
			float shakeStrength = Mathf.Lerp( ShakeRange0, ShakeRange1, BigHurtLevel01 );
			float targetBgFilterMaxRadiusX = Mathf.Lerp( BgFilterMaxRadiusXRange0, BgFilterMaxRadiusXRange1, BigHurtLevel01 );



			Vector3 cameraFacePosition = (pawn.Presentation.BodyRenderer.bounds.center + pawn.Presentation.HeadRenderer.bounds.center) * 0.5f;
			Vector3 cameraPositionOffset = garterexBattleCamera.Instance.WorldToViewportPoint( cameraFacePosition );

			pawn.Presentation.TimeScaleAnimator.RealOrMoment = false;

			garterexBattleCamera.Instance.SetFocusMaskScale( Vector2.one * 7 );
			garterexBattleCamera.Instance.SetFocusMaskCenter( cameraFacePosition );
			garterexBattleCamera.Instance.TweenFocusMask( TimeScaleTree.ScaleType.Moment, targetFlashFilterPhase01, enterTimeMax );

			garterexBattleCamera.Instance.SetZoomInCenter( cameraPositionOffset );
			garterexBattleCamera.Instance.TweenZoomIn( TimeScaleTree.ScaleType.Moment, targetCameraSize, enterTimeMax );
			garterexBattleCamera.Instance.SetShakeBlend( shakeStrength );
			// The shake and blur run for 2*enterTimeMax + stay, longer than this task's own wait
			// of enterTimeMax + stay. With enterTimeMax = 0.1 and a level of 0.5, the task ends at
			// 0.185s and these tweens end at 0.285s.
			garterexBattleCamera.Instance.TweenShake( TimeScaleTree.ScaleType.Moment, 0, enterTimeMax + bgFilterArriveDuration + enterTimeMax );

			garterexBattleCamera.Instance.SetRadialBlurCenter( cameraPositionOffset );
			garterexBattleCamera.Instance.SetRadialBlurExpandFactor( targetBgFilterMaxRadiusX );
			garterexBattleCamera.Instance.SetRadialBlurBlend( 0f );
			garterexBattleCamera.Instance.TweenRadialBlur( TimeScaleTree.ScaleType.Moment, 1f, enterTimeMax + bgFilterArriveDuration + enterTimeMax );

			// Unlike the other enter tasks, this one leaves the world HUD and cursors visible.
			garterexAudio.ApplyScaling( false );

			task.item = new BtBigHurtCameraEnterInfo {
				StartTime = TimeScaleTree.MomentTimeSinceLoad,
				StayDuration = bgFilterArriveDuration,
			};
		}

		var info = (BtBigHurtCameraEnterInfo)task.item;
		if( TimeScaleTree.MomentTimeSinceLoad - info.StartTime >= enterTimeMax + info.StayDuration )
		{
			task.Succeed();
		}
	}

	[Panda.Task]
	void BtDieCameraEnter( float enterTimeMax, float targetFlashFilterPhase01 )
	{
		Panda.Task task = Panda.Task.current;
		if( task.isStarting )
		{
			var pawn = Instance.CurrentTarget;
			Vector3 headFacePosition = (pawn.Presentation.BodyRenderer.bounds.center + pawn.Presentation.HeadRenderer.bounds.center) * 0.5f;
			Vector3 cameraPositionOffset = garterexBattleCamera.Instance.WorldToViewportPoint( headFacePosition );

			// Death uses fixed values: a small focus mask, a zoom to 0.6 and a shake of 0.8. Audio
			// scaling is applied with true here, while the other enter tasks pass false.
			garterexBattleCamera.Instance.SetFocusMaskScale( Vector2.one * 2 );
			garterexBattleCamera.Instance.SetFocusMaskCenter( headFacePosition );
			garterexBattleCamera.Instance.TweenFocusMask( TimeScaleTree.ScaleType.Moment, targetFlashFilterPhase01, enterTimeMax );

			garterexBattleCamera.Instance.SetZoomInCenter( cameraPositionOffset );
			garterexBattleCamera.Instance.TweenZoomIn( TimeScaleTree.ScaleType.Moment, 0.6f, enterTimeMax );
			garterexBattleCamera.Instance.SetShakeBlend( 0.8f );
			garterexBattleCamera.Instance.TweenShake( TimeScaleTree.ScaleType.Moment, 0, enterTimeMax + 0.36f );

			garterexBattleCamera.Instance.SetRadialBlurCenter( cameraPositionOffset );
			garterexBattleCamera.Instance.SetRadialBlurExpandFactor( 0.3333f );
			garterexBattleCamera.Instance.SetRadialBlurBlend( 0f );
			// The blur lasts enterTimeMax + 0.5 and the shake lasts enterTimeMax + 0.36, so both
			// outlive this task, which ends after enterTimeMax.
			garterexBattleCamera.Instance.TweenRadialBlur( TimeScaleTree.ScaleType.Moment, 1, enterTimeMax + 0.5f ).SetEase( Ease.Linear );

			garterexGame.Instance.BattleView.ShowWorldHud( false );
			garterexHUDManager.Instance.SetCursorsVisible( false );
			garterexAudio.ApplyScaling( true );

			task.item = TimeScaleTree.MomentTimeSinceLoad;
		}

		var startTime = (float)task.item;
		if( TimeScaleTree.MomentTimeSinceLoad - startTime >= enterTimeMax )
		{
			// Returns the target's animator to its normal time mode as soon as the zoom-in ends.
			CurrentTarget.Presentation.TimeScaleAnimator.RealOrMoment = true;
			task.Succeed();
		}
	}

	[Panda.Task]
	void BtCameraExit( float leaveTimeMax )
	{
		Panda.Task task = Panda.Task.current;
		if( task.isStarting )
		{
			// Zooms back to factor 1 and clears the focus mask, undoing what the enter tasks set.
			garterexBattleCamera.Instance.TweenZoomIn( TimeScaleTree.ScaleType.Moment, 1, leaveTimeMax ).SetEase( Ease.OutCubic );
			garterexBattleCamera.Instance.TweenFocusMask( TimeScaleTree.ScaleType.Moment, 0, leaveTimeMax );

			garterexGame.Instance.BattleView.ShowWorldHud( true );
			garterexHUDManager.Instance.SetCursorsVisible( true );
			// Reverses the HUD, cursor and audio changes made by the enter tasks.
			garterexAudio.ClearScaling();

			task.item = TimeScaleTree.MomentTimeSinceLoad;
		}

		var startTime = (float)task.item;
		if( TimeScaleTree.MomentTimeSinceLoad - startTime >= leaveTimeMax )
		{
			// Restores the animator setting that BtCameraEnter and BtBigHurtCameraEnter switched
			// off.
			CurrentTarget.Presentation.TimeScaleAnimator.RealOrMoment = true;
			task.Succeed();
		}
	}

	[Panda.Task]
	void BtMomentComplete()
	{
		Panda.Task task = Panda.Task.current;
		// Takes two ticks: the first clears the flags, and the second runs the callback and Clear
		// and then succeeds.
		if( task.isStarting )
		{
			ResetMomentState();
		}
		else
		{
			MomentComplete();
			task.Succeed();
		}
	}

	[Panda.Task]
	void BtShowDie( float duration )
	{
		Panda.Task task = Panda.Task.current;
		if( task.isStarting )
		{
			var target = CurrentTarget;
			// The caption sprite is looked up by the target's Id.
			var dieTextSpr = garterexPrefabManager.Instance.GetTypeSelectorName( target.Id );
			DieText.PlayDie( dieTextSpr );

			Vector3 headFacePosition = ( target.Presentation.BodyRenderer.bounds.center + target.Presentation.HeadRenderer.bounds.center ) * 0.5f;
			// Places the caption at the face point, moved up to 1.66 units toward the camera. Both
			// points pass through Vector2, so the z value becomes 0.
			DieText.transform.position = Vector2.MoveTowards( headFacePosition, garterexBattleCamera.Instance.transform.position, 1.66f );
			
			task.item = TimeScaleTree.MomentTimeSinceLoad;
		}

		var startTime = (float)task.item;
		// The task's wait is separate from the caption's own 2.0s sequence, which keeps running
		// after this task succeeds.
		if( TimeScaleTree.MomentTimeSinceLoad - startTime >= duration )
		{
			CurrentTarget.Presentation.TimeScaleAnimator.RealOrMoment = true;
			task.Succeed();
		}
	}

	[Panda.Task]
	void BtShowUlt( float duration )
	{
		Panda.Task task = Panda.Task.current;
		// There is no isStarting check; the whole setup runs on the one tick in which the task
		// succeeds.
		var pawn = CurrentTarget;

		Vector2 point = (pawn.Presentation.BodyRenderer.bounds.center + pawn.Presentation.HeadRenderer.bounds.center) * 0.5f;


		pawn.Presentation.Animator.SetBool( "Ult", true );
		pawn.Presentation.FacePresentation.SetFaceLayer1( a3FacePresentation.PawnFaceTypeLayer1.None, -1f );
		pawn.Presentation.FacePresentation.SetFaceLayer0( a3FacePresentation.PawnFaceTypeLayer0.Angry, -1f );

		ChargingEffect.transform.position = point;
		ExplosionEffect.transform.position = point;
		ChargingEffect.Play( true );
		// Leaves a light shake running while charging; BtCameraUltBounce later sets the blend to
		// 0.
		garterexBattleCamera.Instance.SetShakeBlend( 0.14f );

		garterexAudio.PlayOnCamera( "Play_Sound_Skill2_before" );

		task.Succeed();
	}

	[Panda.Task]
	void BtCameraUltBounce( float bounceDurationMax, float pauseNormalizedTime )
	{
		Panda.Task task = Panda.Task.current;
		if( task.isStarting )
		{
			var pawn = CurrentTarget;
			ChargingEffect.Stop( true );
			ExplosionEffect.Play( true );

			garterexBattleCamera.Instance.TweenFocusMask( TimeScaleTree.ScaleType.Moment, 0.5f, bounceDurationMax );

			float crrCamScale = garterexBattleCamera.Instance.GetZoomInFactor();
			// Snaps the zoom down and then tweens it past its start: a factor of 0.6 jumps to 0.45
			// and eases out to 0.9.
			float bouncedCamScale = crrCamScale - 0.15f;
			float bouncedCamScale2 = crrCamScale + 0.3f;

			garterexBattleCamera.Instance.SetZoomInFactor( bouncedCamScale );
			garterexBattleCamera.Instance.TweenZoomIn( TimeScaleTree.ScaleType.Moment, bouncedCamScale2, bounceDurationMax ).SetEase( Ease.OutCubic );
			garterexBattleCamera.Instance.SetShakeBlend( 0 );

			{
				garterexAudio.StopOnCamera( "Play_Sound_Skill2_before" );
			}
			{
				garterexAudio.StopOnCamera( "Play_Sound_Skill2_squat" );
			}
			{
				garterexAudio.PlayOnCamera( "Play_Sound_Skill2" );
			}
			{
				pawn.Presentation.Animator.SetBool( "Ult", false );
			}
			{
				// The caption's move lasts as long as this task waits, and its fade of 2s follows
				// after. It is shown only when the localization centre's ShowSkill is set.
				var showNameDuration = bounceDurationMax + pauseNormalizedTime;
				if( garterexLocalizationCenter.Instance.ShowSkill )
					UltNameText.Show( pawn.Id, pawn.GetCenter(), showNameDuration, 2 );
			}

			task.item = TimeScaleTree.MomentTimeSinceLoad;
		}

		var startTime = (float)task.item;
		if( TimeScaleTree.MomentTimeSinceLoad - startTime >= bounceDurationMax + pauseNormalizedTime )
		{
			task.Succeed();
		}
	}

	/// <summary>
	/// These expose the moment flags to the tree script as condition tasks.
	/// </summary>
	[Panda.Task]
	bool BtInUltMoment { get { return _inUltMoment; } }
	[Panda.Task]
	bool BtInDownMoment { get { return _inDownMoment; } }
	[Panda.Task]
	bool BtInBigHurtMoment { get { return _inBigHurtMoment; } }
	[Panda.Task]
	public bool BtInDieMoment { get { return _inDieMoment; } }
}
