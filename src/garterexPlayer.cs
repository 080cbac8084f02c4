/*
 * A per-team player component that takes one side of a match through ban/pick selection and then a
 * battle between two pawns that fight one at a time. Each stage has a SendEvent_ method that
 * changes local state and a CorSendEvent_ coroutine that broadcasts the new State through
 * p2pNetEntityManager. Online, the coroutine also waits for the shared acknowledgement flag.
 * Selection goes through the Selector given to Init_SelectModel, so that method must run before
 * any other selector call. Battle starts with SendEvent_Battle and SendEvent_AllOnBench, and
 * SetBattleViewPackInfo then copies the current pawn's stats onto this team's HUD, using values
 * cached by SetLastFrameInfo to detect changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EvroVel.Tool;
using UnityEngine;

public class garterexPlayer : MonoBehaviour
{
	/// <summary>
	/// Both pawn packs receive Team == Left as their side flag, so the side is per player, not per
	/// pawn.
	/// </summary>
	public enum TeamType
	{
		Left,
		Right
	}

	/// <summary>
	/// These values are what the CorSendEvent_ coroutines send over the network as the player's
	/// state.
	/// </summary>
	public enum State
	{
		BeforeSelect,
		BanSelect,
		PickSelect,
		WaitingSelect,
		ReadySelect,
		Battle,
		AllOnBench,
		FirstPawnFight,
		SecondPawnComing,
		SecondPawnFight,
		_End
	}

	/// <summary>
	/// NotAssign is the value DestroyGameObjects restores; passing it to either Init_ inputer
	/// method falls into the default case and throws.
	/// </summary>
	public enum InputerType
	{
		NotAssign,
		Hands,
		Ai,
		NoInputer
	}

	public TeamType Team;

	public garterexPawn CurrentBattlePawn
	{
		get
		{
			return _currentBattlePawn;
		}
	}

	public State CurrentState
	{
		get
		{
			return _currentState;
		}
	}

	/// <summary>
	/// These are serialized for inspection, but the Init_ and SendEvent_ methods assign them at
	/// runtime.
	/// </summary>
	[Header("For debug")]
	[SerializeField]
	private garterexSelector Selector;

	[SerializeField]
	private garterexSelectorInputer_Hands SelectorInputerHands;

	[SerializeField]
	private garterexSelectorInputer_Ai SelectorInputerAi;

	[SerializeField]
	private garterexPawn BattlePawn0;

	[SerializeField]
	private garterexPawn BattlePawn1;

	[SerializeField]
	private garterexPawnInputer_Hands PawnInputerHands;

	[SerializeField]
	private garterexPawnInputer_BtAi PawnInputerAi;

	/// <summary>
	/// Null until SendEvent_AllOnBench creates them, which is why SetBattleViewPackInfo and
	/// DestroyGameObjects null-check them.
	/// </summary>
	private _PawnPack _battlePawnPack0;

	private _PawnPack _battlePawnPack1;

	private garterexPawn _currentBattlePawn;

	/// <summary>
	/// Snapshot of the current pawn's MP tier, coins and stamina state, taken by SetLastFrameInfo,
	/// so SetBattleViewPackInfo can react to changes between calls.
	/// </summary>
	private int _currentBattlePawnLastMpTier;

	private int _currentBattlePawnLastTongQian;

	private garterexPawn.StState _currentBattlePawnLastStState;

	public State _currentState;

	private InputerType _inputerType;

	/// <summary>
	/// Only the left selector is kept; the right one is attached as its Rival. The state goes back
	/// to BeforeSelect.
	/// </summary>
	public void Init_SelectModel(garterexSelector selectorL, garterexSelector selectorR)
	{
		_currentState = State.BeforeSelect;
		Selector = selectorL;
		Selector.Rival = selectorR;
	}

	public void Init_BenchPosIndex(int benchPosIndex, int setNumLength, int setNumCount, Transform followRoot = null)
	{
		Selector.SetResult(benchPosIndex, setNumLength, setNumCount, followRoot);
	}

	public void Init_NoInfoMode()
	{
		Selector.NoInfoMode = true;
	}

	/// <summary>
	/// Hands binds the given input device to a new selector inputer, Ai creates one without a
	/// device, and NoInputer creates nothing.
	/// </summary>
	public void Init_SelectInputer(InputerType inputerType, garterexInputDevice device)
	{
		Debug.Log("StartSelect  " + inputerType + " " + Selector);
		switch (inputerType)
		{
		case InputerType.Hands:
			SelectorInputerHands = garterexSelectorInputer_Hands.Create(device);
			SelectorInputerHands.SetOwnerSelector(Selector);
			break;
		case InputerType.Ai:
			SelectorInputerAi = garterexSelectorInputer_Ai.Create();
			SelectorInputerAi.SetOwnerSelector(Selector);
			break;
		default:
			// The case order does not matter in C#, so NoInputer below still matches and only
			// NotAssign reaches this throw.
			throw new ArgumentOutOfRangeException("inputerType", inputerType, null);
		case InputerType.NoInputer:
			break;
		}
	}

	public bool IsSelectDone()
	{
		return Selector.HasPickedBoth();
	}

	public bool IsOnlyFirstPickDone()
	{
		return Selector.HasPickedFirstOnly();
	}

	public bool IsBanDone()
	{
		return Selector.HasBanned();
	}

	public void Event_BanPhaseEnd()
	{
		Selector.HideWeaponAndPawn();
	}

	public void Event_PickPhaseEnd()
	{
		Selector.GoDownPanel();
	}

	public void GetSelectResults(out List<garterexSelector.SelectResult> selectResults)
	{
		Selector.GetResult(out selectResults);
	}

	/// <summary>
	/// Unity's bool conversion skips selector objects that were never created or are already
	/// destroyed.
	/// </summary>
	public void Event_Destroy()
	{
		if (Selector)
		{
			Selector.Destroy();
		}
		if (SelectorInputerHands)
		{
			SelectorInputerHands.Destroy();
		}
		if (SelectorInputerAi)
		{
			SelectorInputerAi.Destroy();
		}
	}

	public void SendEvent_BanSelect()
	{
		Selector.SetCurrentState(garterexSelector.State.BanSelect);
		_currentState = State.BanSelect;
	}

	/// <summary>
	/// The message is always sent, but the wait happens only online. Clearing the flag afterwards
	/// makes the next coroutine wait for its own acknowledgement instead of passing at once. The
	/// other CorSendEvent_ coroutines follow the same pattern.
	/// </summary>
	public IEnumerator CorSendEvent_BanSelect()
	{
		p2pNetEntityManager.SendPlayerStateChangeMessage(this, garterexPlayer.State.BanSelect);
		if (garterexGame.IsOnlineMode())
		{
			yield return new WaitUntil(() => p2pNetEntityManager.Instance.GotPlayerStateChangeMessageAck);
			p2pNetEntityManager.Instance.GotPlayerStateChangeMessageAck = false;
		}
		yield break;
	}

	public void SendEvent_PickSelect()
	{
		Selector.SetCurrentState(garterexSelector.State.PickSelect);
		_currentState = State.PickSelect;
	}

	public IEnumerator CorSendEvent_PickSelect()
	{
		p2pNetEntityManager.SendPlayerStateChangeMessage(this, garterexPlayer.State.PickSelect);
		if (garterexGame.IsOnlineMode())
		{
			yield return new WaitUntil(() => p2pNetEntityManager.Instance.GotPlayerStateChangeMessageAck);
			p2pNetEntityManager.Instance.GotPlayerStateChangeMessageAck = false;
		}
		yield break;
	}

	public void SendEvent_WaitingSelect()
	{
		Selector.SetCurrentState(garterexSelector.State.Waiting);
		_currentState = State.WaitingSelect;
	}

	public IEnumerator CorSendEvent_WaitingSelect()
	{
		p2pNetEntityManager.SendPlayerStateChangeMessage(this, garterexPlayer.State.WaitingSelect);
		if (garterexGame.IsOnlineMode())
		{
			yield return new WaitUntil(() => p2pNetEntityManager.Instance.GotPlayerStateChangeMessageAck);
			p2pNetEntityManager.Instance.GotPlayerStateChangeMessageAck = false;
		}
		yield break;
	}

	public void SendEvent_ReadySelect()
	{
		Selector.SetCurrentState(garterexSelector.State.Ready);
		_currentState = State.ReadySelect;
	}

	public IEnumerator CorSendEvent_ReadySelect()
	{
		Debug.Log("SendEvent_ReadySelect ");
		p2pNetEntityManager.SendPlayerStateChangeMessage(this, garterexPlayer.State.ReadySelect);
		if (garterexGame.IsOnlineMode())
		{
			yield return new WaitUntil(() => p2pNetEntityManager.Instance.GotPlayerStateChangeMessageAck);
			p2pNetEntityManager.Instance.GotPlayerStateChangeMessageAck = false;
		}
		yield break;
	}

	/// <summary>
	/// pawnL becomes BattlePawn0, the pawn that fights first. Must run before SendEvent_AllOnBench,
	/// which dereferences both pawns.
	/// </summary>
	public void SendEvent_Battle(garterexPawn pawnL, garterexPawn pawnR)
	{
		BattlePawn0 = pawnL;
		BattlePawn1 = pawnR;
		_currentState = State.Battle;
	}

	/// <summary>
	/// Fades in icons 0 and 1 over 0.3, wraps each pawn with its icon in a _PawnPack, initialises
	/// both pawns and benches them, with true for the first pawn and false for the second.
	/// </summary>
	public void SendEvent_AllOnBench()
	{
		var battleViewPack = garterexGame.Instance.BattleView.GetTeamPack(Team);
		var iconL = battleViewPack.Icon.GetIconByTeam(0);
		iconL.FadeIn(0f, 0.3f);
		_battlePawnPack0 = new _PawnPack(BattlePawn0, iconL, Team == TeamType.Left);
		var iconR = battleViewPack.Icon.GetIconByTeam(1);
		iconR.FadeIn(0f, 0.3f);
		_battlePawnPack1 = new _PawnPack(BattlePawn1, iconR, Team == TeamType.Left);
		BattlePawn0.Init();
		BattlePawn1.Init();
		BattlePawn0.PlaceOnBench(true);
		BattlePawn1.PlaceOnBench(false);
		_currentState = State.AllOnBench;
	}

	public IEnumerator CorSendEvent_AllOnBench()
	{
		p2pNetEntityManager.SendPlayerStateChangeMessage(this, garterexPlayer.State.AllOnBench);
		if (garterexGame.IsOnlineMode())
		{
			yield return new WaitUntil(() => p2pNetEntityManager.Instance.GotPlayerStateChangeMessageAck);
			p2pNetEntityManager.Instance.GotPlayerStateChangeMessageAck = false;
		}
		yield break;
	}

	/// <summary>
	/// Handles both pawns. With isFirstPawn false it picks BattlePawn1, sets SecondPawnFight and
	/// plays the entry sound.
	/// </summary>
	public void SendEvent_FirstPawnFight(bool isFirstPawn)
	{
		_currentBattlePawn = isFirstPawn ? BattlePawn0 : BattlePawn1;
		_currentBattlePawn.SpawnToBattle(isFirstPawn);
		// The snapshot is taken before any HUD update, so the first SetBattleViewPackInfo call
		// does not see MP-tier or coin changes relative to the previous pawn.
		SetLastFrameInfo();
		garterexGame.Instance.BattleView.GetTeamPack(this.Team).Icon.Swap(isFirstPawn ? 0 : 1);
		FocusOnBattlePawn();
		SetBattleViewPackInfo();
		// Binds the chosen pawn to the inputer; this needs Init_PawnInputer to have set a type
		// other than NotAssign.
		AssignInputerPawn(isFirstPawn);
		_currentState = (isFirstPawn ? State.FirstPawnFight : State.SecondPawnFight);
		if (!isFirstPawn)
		{
			garterexAudio.PlayOnCamera("Play_UI_Select_Characters");
		}
	}

	public IEnumerator CorSendEvent_FirstPawnFight(bool isFirstPawn)
	{
		p2pNetEntityManager.SendPlayerStateChangeMessage(this, isFirstPawn ? State.FirstPawnFight : State.SecondPawnFight);
		if (garterexGame.IsOnlineMode())
		{
			yield return new WaitUntil(() => p2pNetEntityManager.Instance.GotPlayerStateChangeMessageAck);
			p2pNetEntityManager.Instance.GotPlayerStateChangeMessageAck = false;
		}
		yield break;
	}

	public void SendEvent_SecondPawnComing()
	{
		garterexAudio.PlayOnCamera("Play_UI_Character_Entry");
		_currentState = State.SecondPawnComing;
	}

	public IEnumerator CorSendEvent_SecondPawnComing()
	{
		p2pNetEntityManager.SendPlayerStateChangeMessage(this, garterexPlayer.State.SecondPawnComing);
		if (garterexGame.IsOnlineMode())
		{
			yield return new WaitUntil(() => p2pNetEntityManager.Instance.GotPlayerStateChangeMessageAck);
			p2pNetEntityManager.Instance.GotPlayerStateChangeMessageAck = false;
		}
		yield break;
	}

	public void Restart()
	{
	}

	/// <summary>
	/// If the rival player exists but has no current pawn, RivalPawn is set to null.
	/// </summary>
	public void AssignRivalPawn(garterexPlayer rivalPlayer)
	{
		if (CurrentBattlePawn && rivalPlayer)
		{
			CurrentBattlePawn.RivalPawn = rivalPlayer.CurrentBattlePawn;
		}
	}

	/// <summary>
	/// Only creates the inputer and remembers the type; no pawn is bound until AssignInputerPawn.
	/// </summary>
	public void Init_PawnInputer(InputerType inputerType, garterexInputDevice device)
	{
		_inputerType = inputerType;
		switch (inputerType)
		{
		case InputerType.Hands:
			PawnInputerHands = garterexPawnInputer_Hands.Create(device);
			break;
		case InputerType.Ai:
			PawnInputerAi = garterexPawnInputer_BtAi.Create();
			break;
		default:
			throw new ArgumentOutOfRangeException("inputerType", inputerType, null);
		case InputerType.NoInputer:
			break;
		}
	}

	private void AssignInputerPawn(bool isFirstPawn)
	{
		var pawn = isFirstPawn ? BattlePawn0 : BattlePawn1;
		switch (_inputerType)
		{
		case InputerType.Hands:
			PawnInputerHands.SetPawn(pawn);
			break;
		case InputerType.Ai:
			// The AI is set up from the pawn's Id before the pawn itself is attached.
			PawnInputerAi.SetAI(pawn.Id);
			PawnInputerAi.SetPawn(pawn, true);
			break;
		default:
			throw new ArgumentOutOfRangeException("_inputerType", _inputerType, null);
		case InputerType.NoInputer:
			break;
		}
	}

	/// <summary>
	/// The HUD block runs only while the current pawn has a rival. The icon packs are refreshed
	/// either way.
	/// </summary>
	public void SetBattleViewPackInfo()
	{
		if (_currentBattlePawn && _currentBattlePawn.RivalPawn)
		{
			var battleViewPack = garterexGame.Instance.BattleView.GetTeamPack(Team);
			var hpBar = battleViewPack.HpBar;
			var shieldBar = battleViewPack.ShieldBar;
			var mpBar = battleViewPack.MpBarFollow;
			var ultBar = battleViewPack.UltBar;
			var stBar = battleViewPack.StBar;
			var tongQianBar = battleViewPack.TongQianBar;
			var follow = battleViewPack.Follow;
			var buffStateBar = battleViewPack.UltBuffStateBarFollow;
			hpBar.Value01 = _currentBattlePawn.CurrentHp01;
			shieldBar.Value01 = _currentBattlePawn.CurrentShield01;
			stBar.Value01 = _currentBattlePawn.CurrentSt01;
			ultBar.Value01 = _currentBattlePawn.CurrentUlt01;
			// The shield bar is moved to the HP bar's left wing only when it has a value.
			if (shieldBar.Value01 > 0f)
			{
				shieldBar.transform.position = hpBar.GetLeftWing();
			}
			if (_currentBattlePawn.NumericalComp.InfiniteSt)
			{
				stBar.gameObject.SetActive(false);
			}
			else
			{
				stBar.gameObject.SetActive(true);
				// The background shows an alert for Overworked or Down, but the foreground is
				// disabled only for Down.
				stBar.BackgroundAlert = (_currentBattlePawn.CurrentStState == garterexPawn.StState.Overworked || _currentBattlePawn.CurrentStState == garterexPawn.StState.Down);
				stBar.ForegroundDisable = (_currentBattlePawn.CurrentStState == garterexPawn.StState.Down);
			}
			if (_currentBattlePawn.NumericalComp.InfiniteMp)
			{
				mpBar.gameObject.SetActive(false);
			}
			else
			{
				mpBar.gameObject.SetActive(true);
				mpBar.FirstEnableTierIndex = _currentBattlePawn.CurrentMpTier;
				mpBar.FirstDisableTierValue01 = _currentBattlePawn.CurrentMpMargin01;
			}
			// SetActive is called only when the ult-effect flag differs from the bar's active
			// state.
			if (_currentBattlePawn.EnableUltEffect != buffStateBar.gameObject.activeSelf)
			{
				buffStateBar.gameObject.SetActive(_currentBattlePawn.EnableUltEffect);
			}
			if (_currentBattlePawn.EnableUltEffect)
			{
				buffStateBar.Setup(_currentBattlePawn.CurrentUltEffectTier);
				buffStateBar.SetM01(_currentBattlePawn.CurrentUltEffectMargin01);
			}
			// The direction is flattened to x only, so after Normalize it is (1,0,0) or (-1,0,0).
			// For example, a pawn at x=2 with its rival at x=5 gives (1,0,0). Equal x gives the
			// zero vector.
			var vector = _currentBattlePawn.RivalPawn.transform.position - _currentBattlePawn.transform.position;
			vector.y = 0f;
			vector.z = 0f;
			vector.Normalize();
			if (_currentBattlePawn.IsBattleAlive && _currentBattlePawn.Presentation.transform.localScale != Vector3.zero)
			{
				follow.gameObject.SetActive(true);
				var bounds = _currentBattlePawn.Presentation.BodyRenderer.bounds;
				// The follow anchor eases toward a point behind the body, offset away from the
				// rival by half the body width plus 0.2. With t = delta*25, a delta of 0.02 moves
				// it halfway per call. Vector2.Lerp clamps t at 1, and the result drops z to 0.
				follow.position = Vector2.Lerp(follow.position, bounds.center - vector * (bounds.extents.x + 0.2f), TimeScaleTree.GeneralDeltaTime * 25f);
				// A positive x faces the anchor at 0 degrees. A negative or zero direction turns
				// it 180 degrees.
				follow.rotation = Quaternion.Euler(0f, (vector.x > 0f) ? 0 : 180, 0f);
			}
			else
			{
				follow.gameObject.SetActive(false);
			}
			// Only for cost type 0, and only for a step of exactly one tier. For example, a last
			// tier of 2 and a current tier of 3 calls PlayEffect(3), while a drop from 3 to 2
			// calls EnableTo(3). Jumps of two or more trigger neither.
			if ((int)_currentBattlePawn.Skill0.CurrentCostType == 0)
			{
				if (_currentBattlePawn.CurrentMpTier - _currentBattlePawnLastMpTier == 1)
				{
					mpBar.PlayEffect(_currentBattlePawn.CurrentMpTier);
				}
				else if (_currentBattlePawn.CurrentMpTier - _currentBattlePawnLastMpTier == -1)
				{
					mpBar.EnableTo(_currentBattlePawnLastMpTier);
				}
			}
			if (_currentBattlePawn.CurrentTongQian != _currentBattlePawnLastTongQian)
			{
				tongQianBar.SetQian(_currentBattlePawn.CurrentTongQian);
			}
			// Refreshing the snapshot here means each call compares against the previous call, not
			// against the pawn's spawn values.
			SetLastFrameInfo();
		}
		// The live textures of the icons are re-rendered on one frame in three.
		if (Time.frameCount % 3 == 0)
		{
			if (_battlePawnPack0 != null)
			{
				_battlePawnPack0.Update();
			}
			if (_battlePawnPack1 != null)
			{
				_battlePawnPack1.Update();
			}
		}
	}

	/// <summary>
	/// Resets this team's HUD for the newly spawned pawn and sizes the bars from its numbers.
	/// </summary>
	private void FocusOnBattlePawn()
	{
		var battleViewPack = garterexGame.Instance.BattleView.GetTeamPack(Team);
		var mpBar = battleViewPack.MpBarFollow;
		var ultBar = battleViewPack.UltBar;
		var stBar = battleViewPack.StBar;
		var tongQianBar = battleViewPack.TongQianBar;
		var follow = battleViewPack.Follow;
		mpBar.CostType = _currentBattlePawn.Skill0.CurrentCostType;
		mpBar.WidthArr = new float[_currentBattlePawn.NumericalComp.MpTiers.Length];
		for (var j = 0; j < mpBar.WidthArr.Length; j++)
		{
			// Each MP tier's width scales with its value. For example, a tier of 5000 gives 0.5
			// for cost type 0 and 0.75 for any other cost type.
			mpBar.WidthArr[j] = ((mpBar.CostType != 0) ? (_currentBattlePawn.NumericalComp.MpTiers[j] * 0.00015f) : (_currentBattlePawn.NumericalComp.MpTiers[j] * 0.0001f));
		}
		mpBar.Refresh(true);
		var bounds = _currentBattlePawn.Presentation.BodyRenderer.bounds;
		follow.position = bounds.center;
		battleViewPack.UltBuffStateBarFollow.gameObject.SetActive(false);
		// The stamina bar is 3 units wide per 10000 MaxSt, so a MaxSt of 15000 gives 4.5.
		stBar.Size.x = 3f * (_currentBattlePawn.NumericalComp.MaxSt / 10000f);
		stBar.UpdateSize();
		var spikePack = garterexHudSpikeController.Instance.FindPack(stBar);
		garterexHudSpikeController.Instance.RefreshPack(spikePack);
		tongQianBar.SetQian(0);
		// The same overflow value, derived from MaxHp with the ranges 10000–15000 and 1–2, goes to
		// both the HP and shield bars so they keep matching heights.
		var verticalOverflow = Utility.MapFromLine(_currentBattlePawn.NumericalComp.MaxHp * 1f, 10000f, 15000f, 1f, 2f);
		var hpBar = battleViewPack.HpBar;
		hpBar.Value01 = 1f;
		hpBar.ForegroundVerticalOverflow = verticalOverflow;
		hpBar.UpdateSize();
		hpBar.Reset01();
		var shieldBar = battleViewPack.ShieldBar;
		shieldBar.Value01 = 0f;
		shieldBar.ForegroundVerticalOverflow = verticalOverflow;
		shieldBar.UpdateSize();
		shieldBar.Reset01();
	}

	private void SetLastFrameInfo()
	{
		_currentBattlePawnLastMpTier = _currentBattlePawn.CurrentMpTier;
		_currentBattlePawnLastTongQian = _currentBattlePawn.CurrentTongQian;
		_currentBattlePawnLastStState = _currentBattlePawn.CurrentStState;
	}

	/// <summary>
	/// These checks assume SendEvent_Battle has set both pawns; BattlePawn0 is always the first
	/// pawn.
	/// </summary>
	public bool GetIsFirstPawnBattleAlive()
	{
		return BattlePawn0.IsBattleAlive;
	}

	public bool GetIsFirstPawnBattleDead()
	{
		return BattlePawn0.IsBattleDead;
	}

	public bool GetIsSecondPawnOnBench()
	{
		return BattlePawn1.IsOnBench;
	}

	public bool GetIsAllDead()
	{
		return BattlePawn0.IsBattleDead && BattlePawn1.IsBattleDead;
	}

	public bool GetIsFirstPawnDead()
	{
		return BattlePawn0.IsBattleDead;
	}

	/// <summary>
	/// Tears down the packs' live textures, both inputers and both pawns, then resets the inputer
	/// type so AssignInputerPawn throws until Init_PawnInputer runs again.
	/// </summary>
	public void DestroyGameObjects()
	{
		if (_battlePawnPack0 != null)
		{
			_battlePawnPack0.Destroy();
		}
		if (_battlePawnPack1 != null)
		{
			_battlePawnPack1.Destroy();
		}
		if (PawnInputerHands)
		{
			PawnInputerHands.Destroy();
		}
		if (PawnInputerAi)
		{
			PawnInputerAi.Destroy();
		}
		if (BattlePawn0)
		{
			BattlePawn0.Destroy();
		}
		if (BattlePawn1)
		{
			BattlePawn1.Destroy();
		}
		_inputerType = InputerType.NotAssign;
	}

	/// <summary>
	/// True only when a selector exists and is not in PickSelect, both picks are not yet done, and
	/// the current button has the given index.
	/// </summary>
	public bool GetIsButtonInState_Wait(int index)
	{
		return Selector && Selector.CurrentState != garterexSelector.State.PickSelect && !Selector.HasPickedBoth() && Selector.CurrentButton && Selector.CurrentButton.Index == index;
	}

	/// <summary>
	/// Links a pawn to its HUD icon through a live-texture item that renders the pawn's head for
	/// that icon.
	/// </summary>
	private class _PawnPack
	{
		public garterexPawn Pawn;

		public garterexPawnIcon Icon;

		public garterexLiveTextureSystem.Item LiveTexture;

		public _PawnPack(garterexPawn pawn, garterexPawnIcon icon, bool isLeft)
		{
			Pawn = pawn;
			Icon = icon;
			// The cast to Vector2 drops the anchor's z, so the item follows the pawn only in x and
			// y.
			Func<Vector3> getPosition = () => (Vector2)pawn.GetUiAnchorPosition();
			Func<Vector3> getForward = () => pawn.Presentation.Head.forward;
			Func<Renderer[]> getRenderers = pawn.GetUiRenderers;
			LiveTexture = garterexLiveTextureSystem.Instance.CreateItem(pawn.Presentation.Head.name, getPosition, getForward, isLeft, getRenderers, 0.5f);
		}

		/// <summary>
		/// Renders the live texture and pushes the result into the icon; SetBattleViewPackInfo
		/// calls this on one frame in three.
		/// </summary>
		public void Update()
		{
			Icon.SetIcon(LiveTexture.Render());
		}

		public void Destroy()
		{
			LiveTexture.Destroy();
		}
	}
}
