/*
 * Runs a timed battle event and the framing box around two fighters. BattleWorldBounds turns their
 * x positions and speeds into a target box and eases the current box toward it each fixed step,
 * and garterexWanGod sits above that box and pins both upper HUD groups near its edges. Each Setup
 * call steps a state machine through Day, FadeInNight, PubgDown and FadeInDay back to Day, where a
 * sinking circle hurts a fighter outside it, while FixedUpdate feeds the state's progress into
 * battle field valves.
 */
using System;
using EvroVel.Tool;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Framing box in world units: the width is clamped between MinSizeX less a closeness allowance and
/// MaxSizeX, the center is kept within LeftBoundary..RightBoundary, and the height always follows
/// the width at 9:16.
/// </summary>
[Serializable]
public class BattleWorldBounds
{
	public float MaxSizeX = 28f;
	public float MinSizeX = 25;
	public float MinSizeXModify = 5;

	private float LeftBoundary  = -13f;
	private float RightBoundary = 13f;
	
	public float HorizontalExtra = 5;
	public float HorizontalSpeedModify = 2.5f;
	
	public float DefaultY;
	public float VerticalModify = 0.5f;
	
	public Vector2 CurrentSize
	{
		get { return _currentSize; }
		set { _currentSize = value; }
	}

	public Vector2 CurrentCenter
	{
		get { return _currentCenter; }
		set { _currentCenter = value; }
	}

	public Vector2 TargetSize
	{
		get { return _targetSize; }
		set { _targetSize = value; }
	}

	public Vector2 TargetCenter
	{
		get { return _targetCenter; }
		set { _targetCenter = value; }
	}

	private Vector2 _currentSize;
	private Vector2 _currentCenter;

	private Vector2 _targetSize;
	private Vector2 _targetCenter;
	
	
	/// <summary>
	/// Puts the left edge at the fighter with the smaller x and the right edge at the larger one,
	/// each padded outward by HorizontalExtra and pushed along that fighter's speed by its
	/// magnitude mapped from 0..5 onto 0..HorizontalSpeedModify.
	/// </summary>
	private void UpdateTarget(Vector2 posL, Vector2 posR, float moveL, float moveR)
	{
		float pos, slow;
		// On equal x, posL feeds the left edge here and posR the right edge below.
		if ( posL.x > posR.x )
		{
			pos  = posR.x;
			slow = moveR;
		}
		else
		{
			pos  = posL.x;
			slow = moveL;
		}
		
		
		float slowAbs  =  Mathf.Abs(slow);
		float slowSign = Mathf.Sign(slow);


		float leftBound = pos - HorizontalExtra;
		Debug.DrawLine(new Vector3(leftBound, 5), new Vector3(leftBound, -5),Color.blue);
		leftBound += slowSign * slowAbs.GetMapped(0, 5, 0, HorizontalSpeedModify);
		Debug.DrawLine(new Vector3(leftBound, 5), new Vector3(leftBound, -5),Color.cyan);
		// An edge past the world limit is pulled back, so -15 becomes -13 with the defaults.
		if ( leftBound < LeftBoundary )
		{
			leftBound = LeftBoundary;
		}
		
		
		
		if ( posL.x > posR.x )
		{
			pos  = posL.x;
			slow = moveL;
		}
		else
		{
			pos  = posR.x;
			slow = moveR;
		}
		
		
		slowAbs  =  Mathf.Abs(slow);
		slowSign =  Mathf.Sign(slow);


		float rightBound = pos + HorizontalExtra;
		Debug.DrawLine(new Vector3(rightBound, 5), new Vector3(rightBound, -5),Color.blue);
		rightBound += slowSign * slowAbs.GetMapped(0, 5, 0, HorizontalSpeedModify);
		Debug.DrawLine(new Vector3(rightBound, 5), new Vector3(rightBound, -5),Color.cyan);
		if ( rightBound > RightBoundary )
		{
			rightBound = RightBoundary;
		}
		
		// Close fighters lower the minimum width: a gap of 0 maps to MinSizeXModify and a gap of
		// 25 to 0, so with the defaults the minimum runs from 20 up to 25.
		float sizeExtra = Mathf.Abs(posL.x - posR.x).GetMapped(0, 25, MinSizeXModify, 0);

		float size = Mathf.Abs(rightBound - leftBound);
		_targetSize.x = Mathf.Clamp(size, MinSizeX - sizeExtra, MaxSizeX);

		float halfX = _targetSize.x / 2f;
		_targetCenter.x = Mathf.Lerp(leftBound, rightBound, 0.5f);
		// Once the width passes 26, both tests hold and the second wins: width 28 gives halfX 14,
		// and the center ends at -1.
		if ( _targetCenter.x < ( LeftBoundary + halfX ) )
		{
			_targetCenter.x = ( LeftBoundary + halfX );
		}
		if ( _targetCenter.x > ( RightBoundary - halfX ) )
		{
			_targetCenter.x = ( RightBoundary - halfX );
		}

		_targetSize.y = _targetSize.x * 9f / 16f;
		
		// The center y runs from DefaultY minus VerticalModify at MinSizeX to DefaultY at
		// MaxSizeX.
		_targetCenter.y = _targetSize.x.GetMapped(MinSizeX, MaxSizeX, DefaultY-VerticalModify, DefaultY);
		
	}

	/// <summary>
	/// Copies the target straight into the current box, so the first frame starts framed instead of
	/// easing in from zero.
	/// </summary>
	public void Setup(Vector2 p1, Vector2 p2)
	{
		UpdateTarget(p1,p2,0,0);
		
		_currentSize   = _targetSize;
		_currentCenter = _targetCenter;
	}

	/// <summary>
	/// Each call closes a fraction of the remaining gap equal to 2 × the general fixed delta, so a
	/// delta of 0.02 closes 4% per call.
	/// </summary>
	public void Update(Vector2 p1, Vector2 p2, float velPerFixDelta1, float velPerFixDelta2)
	{
		UpdateTarget(p1, p2, velPerFixDelta1, velPerFixDelta2);
		
		float lerpSpeed = 2f;
		_currentSize = Vector2.Lerp(_currentSize, _targetSize, lerpSpeed * TimeScaleTree.GeneralFixedDeltaTime);
		float lerpSpeed2 = 2f;
		_currentCenter = Vector2.Lerp(_currentCenter, _targetCenter, lerpSpeed2 * TimeScaleTree.GeneralFixedDeltaTime);
	}
}
public class garterexWanGod : MonoBehaviour
{
	public BattleWorldBounds Bounds;

	public float WanGodUpOffsetRatio = 0.4f;
	public float HudHorizontalOffsetRatio = 0.15f;

	public float PubgStartHeight = 15f;

	public float PubgDownSpeed = 1f;

	public float PubgRadius = 20;
	
	
	public enum State
	{
		Disable = 0,
		Day,
		FadeInNight,
		PubgDown,
		FadeInDay,
		_End,
	}

	public State CurrentState
	{
		get { return _currentState; }
	}

	public int FrameTimer;

	public garterexPawn          P1Pawn;
	public garterexPawn          P2Pawn;
	public garterexSpriteBar Clock;
	public Transform          Attack;
	public ParticleSystem     TimeUpEffect;
	public ParticleSystem     Charging;
	public ParticleSystem     ChargeOver;
	
	public HealChain HealChain;

	public garterexWanGodPubg Pubg;

	public garterexWanGodPubg _pubg;
	
	private State _currentState;
	private const float MinDamagePercent  = 0.15f;
	private const float MaxDamagePercent  = 0.13f;
	[NonSerialized]
	private const int   DayToNightFrame   = 120 * 15;
	[NonSerialized]
	private const int   NightToPubgFrame  = 120;

	private void Update()
	{
		UpdateClock();
	}
	
	/// <summary>
	/// Restores only the counter and state; position, clock and valves follow from them on the next
	/// updates.
	/// </summary>
	public void ApplySnapshot(WanGodSnapshot snapshot)
	{
		FrameTimer   = snapshot.CurrentFrameTimerCounter;
		_currentState = snapshot.CurrentState;
	}

	/// <summary>
	/// The only entry into UpdateState, so the state machine advances one count per call and not at
	/// all while the component is disabled.
	/// </summary>
	public void Setup()
	{
		if ( enabled )
		{
			UpdateState();
		}
	}

	/// <summary>
	/// Bounds must update first, because UpdateTransform and UpdateHudPosition read this step's
	/// eased box, and the HUD uses the height just set.
	/// </summary>
	private void FixedUpdate()
	{
		UpdateBounds();
		UpdateTransform();
		UpdateHudPosition();
		
		
		
		
		
		
		garterexBattleField battleField = garterexBattleFieldManager.Instance.GetCurrent();

		switch ( _currentState )
		{
			case State.Day:
			{
				int soundDelay = 25 * 60;
				if ( FrameTimer == soundDelay )
				{
					garterexAudio.Play("Play_Sound_Mist_Front", gameObject);
				}
				
				// The afternoon valve stays 0 for the first third of Day and reaches 1 at its end,
				// because the count ratio from 0.333..1 is mapped onto 0..1.
				float         m01            = ( 1f * FrameTimer / DayToNightFrame ).GetMappedClamped(0.333333f, 1f, 0f, 1f);
				battleField.Valve_MorningAndAfternoon = m01;
				break;
			}
			case State.FadeInNight:
			{
				// Rises from 0 toward 1 across the fade; count 60 of 120 gives 0.5.
				float a = 1f * FrameTimer / NightToPubgFrame;
				battleField.Valve_DayAndNight = a;
				break;
			}
			case State.FadeInDay:
			{
				float a = 1f - 1f * FrameTimer / NightToPubgFrame;
				battleField.Valve_DayAndNight         = a;
				
				battleField.Valve_MorningAndAfternoon = +0;
				
				break;
			}
			case State.Disable:
			{
				// With the event off, both valves ease back to 0, the day/night one at half the
				// speed of the other.
				battleField.Valve_DayAndNight = Mathf.MoveTowards(battleField.Valve_DayAndNight, 0, TimeScaleTree.GeneralFixedDeltaTime * 0.5f);
				battleField.Valve_MorningAndAfternoon = Mathf.MoveTowards(battleField.Valve_MorningAndAfternoon, 0, TimeScaleTree.GeneralFixedDeltaTime * 1f);
				
			
				break;
			}
			default:
				break;
		}
	}

	private void UpdateBounds()
	{
		garterexPawn a, b;
		p2pNetEntityManager.GetBattlingPawn(out a, out b);
		var packLeft  = garterexGame.Instance.BattleView.GetPackByIsP1(true);
		var packRight = garterexGame.Instance.BattleView.GetPackByIsP1(false);
		// Live positions and x velocities are used only when both pawns exist and neither wants a
		// fixed camera position; otherwise the spawn sockets are used with zero speed.
		if ( a && b && a.UseFixPosForCamera == false && b.UseFixPosForCamera == false )
		{
			Vector2 p1Pos = ( Vector2 )a.transform.position;
			Vector2 p2Pos = ( Vector2 )b.transform.position;
			Bounds.Update(p1Pos, p2Pos, a.LastVelocity.x, b.LastVelocity.x);
		}
		else
		{
			Vector2 p1Pos = packLeft.SpawnSocket.position;
			Vector2 p2Pos = packRight.SpawnSocket.position;
			Bounds.Update(p1Pos, p2Pos, 0, 0);
		}
	}
	private void UpdateState()
	{
		bool p1Dead = garterexGame.PlayerLeft.GetIsAllDead();
		bool p2Dead  = garterexGame.PlayerRight.GetIsAllDead();
		// If either side is all dead, the state drops to Disable once and sends its FadeInDay
		// event; nothing in this switch leaves Disable, only Begin or ApplySnapshot do.
		if ( ( p1Dead || p2Dead ) && _currentState != State.Disable)
		{
			FrameTimer   = 0;
			garterexEventManager.SendWanGodEvent(WanGodEventType.FadeInDay, 0);
			_currentState = State.Disable;
		}
		
		switch ( _currentState )
		{
			case State.Disable:
			{
				
				FrameTimer = 0;
				break;
			}
			case State.Day:
			{
				
				FrameTimer++;
				if ( FrameTimer == DayToNightFrame )
				{
					FrameTimer = 0;
					garterexEventManager.SendWanGodEvent(WanGodEventType.FadeInNight, 0);
					_currentState = State.FadeInNight;
				}
				
				break;
			}
			case State.FadeInNight:
			{
				FrameTimer++;
				if ( FrameTimer == NightToPubgFrame )
				{
					FrameTimer = 0;
					garterexEventManager.SendWanGodEvent(WanGodEventType.PubgDown, 0);
					_currentState = State.PubgDown;
				}
				
				break;
			}
			case State.PubgDown:
			{
				FrameTimer++;
				
				
				// The circle's top starts at PubgStartHeight and sinks PubgDownSpeed per 60
				// counts, with its center one radius lower: at count 600 with the defaults, the
				// top is at 5 and the center is at (0, -15).
				Vector3 center = new Vector3(0, PubgStartHeight - PubgDownSpeed * FrameTimer / 60f, 0) - Vector3.up * PubgRadius;
				garterexPawn pawn = null;

				Vector2 pubgCenter      = ( Vector2 )center;
				Vector2 p1Pos = ( Vector2 )P1Pawn.transform.position;
				Vector2 p2Pos  = ( Vector2 )P2Pawn.transform.position;
				
				
				Vector2 p1Offset         = p1Pos - pubgCenter;
				Vector2 p2Offset        = p2Pos - pubgCenter;

				float p1Distance   = p1Offset.magnitude;
				float p2Distance = p2Offset.magnitude;
				
				// P2 is tested first, so when both fighters are outside, P2 takes the hit.
				if ( p2Distance > PubgRadius )
				{
					pawn = P2Pawn;
				}
				else if ( p1Distance > PubgRadius )
				{
					pawn = P1Pawn;
				}
				if ( pawn )
				{
					FrameTimer = 0;
					garterexEventManager.SendWanGodEvent(WanGodEventType.Attack, pawn.InstanceId);
					garterexEventManager.SendWanGodEvent(WanGodEventType.FadeInDay, 0);
					// MaxHp 10000 gives 15% (1500 damage) and MaxHp 15000 gives 13% (1950); the
					// state then moves straight to FadeInDay.
					float percentToHurt = ( pawn.NumericalComp.MaxHp * 1f ).GetMapped(10000f, 15000f, MinDamagePercent, MaxDamagePercent);
					
					pawn.GetChange(ChangeType.GeneralBigHurt, ( int )( pawn.NumericalComp.MaxHp * percentToHurt ), (Vector2)pawn.Presentation.BodyRenderer.transform.position, Vector2.up);

					
					
					_currentState = State.FadeInDay;
				}
				
				
				
				break;
			}
			case State.FadeInDay:
			{
				FrameTimer++;
				if ( FrameTimer == NightToPubgFrame )
				{
					FrameTimer = 0;
					garterexEventManager.SendWanGodEvent(WanGodEventType.ToDay, 0);
					_currentState = State.Day;
				}
				
				break;
			}
			default:
				throw new ArgumentOutOfRangeException();
		}
	}
	/// <summary>
	/// Runs every frame; during PubgDown it also moves _pubg to the circle's top point, a radius
	/// above the center tested in UpdateState.
	/// </summary>
	private void UpdateClock()
	{
		switch ( _currentState )
		{
			case State.Disable:
			{
				Clock.Value01 = 0;
				break;
			}
			case State.Day:
			{
				Clock.Value01 = ( 1f * FrameTimer / DayToNightFrame );
				break;
			}
			case State.FadeInNight:
			{
				Clock.Value01 = 1f;
				break;
			}
			case State.PubgDown:
			{
				
				
				Vector3 center = new Vector3(0, PubgStartHeight - PubgDownSpeed * FrameTimer / 60f , 0);
				_pubg.transform.position = center;
				
				
				
				Clock.Value01 = 1;
				break;
			}
			case State.FadeInDay:
			{
				Clock.Value01 = 0;
				break;
			}
			default:
				throw new ArgumentOutOfRangeException();
		}
	}
	/// <summary>
	/// Hides the object until Begin and spawns the Pubg copy as a separate object, which OnDestroy
	/// removes.
	/// </summary>
	private void Awake()
	{
		gameObject.SetActive(false);
		_pubg = Instantiate(Pubg);
		_pubg.transform.position = new Vector3(0, 20f, 0);

	}
	/// <summary>
	/// Snaps the box to the spawn sockets and places the object and HUD before the first
	/// FixedUpdate, then starts Day at count 0 with the attack effects off.
	/// </summary>
	public void Begin()
	{
		gameObject.SetActive(true);
		
		var packLeft  = garterexGame.Instance.BattleView.GetPackByIsP1(true);
		var packRight = garterexGame.Instance.BattleView.GetPackByIsP1(false);
		Bounds.Setup(packLeft.SpawnSocket.position, packRight.SpawnSocket.position);
		
		UpdateTransform();
		UpdateHudPosition();
		
		FrameTimer = 0;
		Clock.Value01 = 0;
		_currentState = State.Day;
		
		Attack.gameObject.SetActive(false);
		Charging.Stop(true);
	}
	
	private void UpdateTransform()
	{
		Vector2 centerV = Bounds.CurrentCenter;
		Vector2 sizeV   = Bounds.CurrentSize;
		Vector2 upOffset = centerV + ( sizeV.y * WanGodUpOffsetRatio ) * Vector2.up;
		transform.position = upOffset;
	}
	
	private void UpdateHudPosition()
	{
		var packLeft  = garterexGame.Instance.BattleView.GetPackByIsP1(true);
		var packRight = garterexGame.Instance.BattleView.GetPackByIsP1(false);
		Transform pack1Up = packLeft.UpperHudGroup;
		Transform pack2Up = packRight.UpperHudGroup;
		
		float   leftX             = Bounds.CurrentCenter.x - Bounds.CurrentSize.x / 2;
		float   rightX            = Bounds.CurrentCenter.x + Bounds.CurrentSize.x / 2;

		float height = transform.position.y;

		// With width 25 and the 0.15 default, each group sits 3.75 inside its edge, at the
		// object's height.
		pack1Up.position = (Vector2)new Vector2(leftX, height) + HudHorizontalOffsetRatio * Bounds.CurrentSize.x * Vector2.right;
		pack2Up.position = (Vector2)new Vector2(rightX, height) - HudHorizontalOffsetRatio * Bounds.CurrentSize.x * Vector2.right;
	}

	public void DayToNight()
	{
		Attack.gameObject.SetActive(true);
		TimeUpEffect.Play(true);
		garterexAudio.Play("Play_Sound_Mist_Finish", gameObject);
		garterexAudio.Play("Play_UI_Switch_Map", gameObject);
	}
	
	public void PubgDown()
	{
		_pubg.Begin();
		Charging.Play(true);
		garterexAudio.Play("Play_Sound_Mist_Drop", gameObject);
		
	}
	
	public void AttackLight(garterexPawn pawn)
	{
		ChargeOver.Play(true);
		Charging.Stop(true);
		
		
		HealChain.Follow1  = pawn.Presentation.BodyRenderer.transform;
		HealChain.SetSress(1f);
		
		garterexAudio.Play("Play_Sound_Thunderbolt", gameObject);
		garterexAudio.Stop("Play_Sound_Mist_Drop", gameObject,false);
	}

	public void NightHideEffect()
	{
		Attack.gameObject.SetActive(false);
		Charging.Stop(true);
	}

	public void DayStopEffect()
	{
		Attack.gameObject.SetActive(false);
		Charging.Stop(true);
		_pubg.End();
		
		garterexAudio.Stop("Play_Sound_Mist_Drop", gameObject,false);
		garterexAudio.Stop("Play_Sound_Mist_Finish", gameObject,false);
		garterexAudio.Stop("Play_UI_Switch_Map", gameObject,false);
		garterexAudio.Stop("Play_Sound_Mist_Front", gameObject,false);
	}
	/// <summary>
	/// The new instance hides itself in Awake, so it stays hidden until Begin is called.
	/// </summary>
	public static garterexWanGod Create()
	{
		return UnityEngine.Object.Instantiate(garterexPrefabManager.Instance.WanGodPrefab).GetComponent<garterexWanGod>();
	}
	
	private void OnDrawGizmos()
	{
		if ( _pubg && _currentState == State.PubgDown )
		{
			Gizmos.DrawWireSphere(new Vector3(0, PubgStartHeight - PubgDownSpeed * FrameTimer / 60f , 0) - Vector3.up * PubgRadius, PubgRadius);
		}
		Gizmos.color = Color.yellow;
		Gizmos.DrawWireCube(Bounds.TargetCenter, Bounds.TargetSize);
		Gizmos.color = Color.white;
		Gizmos.DrawWireCube(Bounds.CurrentCenter, Bounds.CurrentSize);
	}
	void OnDestroy()
	{
		if ( _pubg )
		{
			GameObject.Destroy(_pubg.gameObject);
		}
	}
}

/// <summary>
/// Begin and End differ only in the value passed to TweenIntenstiy, 1 or 0, and in whether the
/// particle systems play or stop.
/// </summary>
public class garterexWanGodPubg : MonoBehaviour
{
	public ParticleSystem[] AllParticle;
	public a3InkSpriterMkIIIRenderer[] AllRenderer;

	public void Begin()
	{
		foreach ( var e in AllRenderer )
		{
			e.TweenIntenstiy(TimeScaleTree.ScaleType.General, 1f, 0.4f, 0);
		}
		foreach ( var e in AllParticle )
		{
			e.Play(true);
		}
	}

	public void End()
	{
		foreach ( var e in AllRenderer )
		{
			e.TweenIntenstiy(TimeScaleTree.ScaleType.General, 0f, 0.4f, 0);
		}
		foreach ( var e in AllParticle )
		{
			e.Stop(true);
		}
	}
}
