/*
 * Runs one player's cursor on the shared character-select grid: a ban phase, a pick phase for up
 * to two characters, then waiting and ready. ProcessInputAllKeys1 only stores the input flags.
 * ProcessInput reads them and does not change any result itself. Instead it sends Move, Pick, Ban,
 * SilentMove and Cancel events through garterexEventManager. MoveCurrentTo, ProcessBan,
 * ProcessSwitchMain, ProcessSwitchBack and SetResult then apply those outcomes by placing marks,
 * spawning pawns and playing sounds. The first SetCurrentState call creates the pending view and
 * fetches the button grid and sockets, so it must come before any other use, and Rival must be
 * assigned before the cursor moves.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class garterexSelector : MonoBehaviour
{
	#region Enum

	/// <summary>
	/// NotInit holds only until the first SetCurrentState call; setting it again later just logs an
	/// error.
	/// </summary>
	public enum State
	{
		NotInit,
		BanSelect,
		PickSelect,
		Waiting,
		Ready
	}

	/// <summary>
	/// Selects which neighbour link of a select button trueButton follows.
	/// </summary>
	private enum Direction
	{
		Up,
		Down,
		Left,
		Right
	}

	#endregion


	#region Struct

	/// <summary>
	/// One pick passed on by GetResult; PawnTypeId is the picked button's Index.
	/// </summary>
	public struct SelectResult
	{
		public int PawnTypeId;
		public int Skin;
		public int Level;
	}

	#endregion


	#region Private Fields

	/// <summary>
	/// Starting at NotInit is what makes the first SetCurrentState call create the pending view.
	/// </summary>
	private State _currentState = State.NotInit;

	/// <summary>
	/// Each ProcessInputAllKeys1 call overwrites these flags and ProcessInput reads them; nothing
	/// here clears them, so a value stays until the next store.
	/// </summary>
	private bool m_bInputUp;
	private bool m_bInputDown;
	private bool m_bInputLeft;
	private bool m_bInputRight;
	private bool m_bInputConfirm;
	private bool m_bInputCancel;

	/// <summary>
	/// Confirm on button indexes 6–23 needs one of these keys held, one key per block of six
	/// buttons.
	/// </summary>
	private bool m_bInputSpecialKey1;
	private bool m_bInputSpecialKey2;
	private bool m_bInputSpecialKey3;

	#endregion


	#region Serialize Prefabs

	public GameObject PickSelectMarkPrefab;
	public GameObject BanSelectMarkPrefab;
	public GameObject PickMarkPrefab;
	public GameObject ExclusivePickMarkPrefab;
	public GameObject BanMarkPrefab;
	public GameObject PendingPrefab;

	#endregion


	#region Serialize Component

	/// <summary>
	/// Stays null until CreatePending runs on the first state change.
	/// </summary>
	private garterexSelectorPending m_pendingView;

	#endregion


	#region Public Fields

	public State CurrentState => _currentState;

	/// <summary>
	/// trueButton and IsPickedByRivalInDefaultSkin read the rival's result packs directly through
	/// this reference.
	/// </summary>
	[NonSerialized]
	public garterexSelector Rival;

	#endregion


	#region Private Properies

	/// <summary>
	/// 当前推移光标
	/// </summary>
	public garterexSelectButton CurrentButton => m_currentButton;

	#endregion


	#region Private Methods

	private garterexSelectButton[] m_allButtonsOfSelectUi;
	private garterexSelectButton m_currentButton;

	private Transform m_selectMark;

	private garterexSelectSockets m_selectPosSocket;

	public bool LeftOrRight => m_bLeft;

	/// <summary>
	/// While this returns true, ProcessInput ignores both direction and confirm input.
	/// </summary>
	public bool HasPickedBoth()
	{
		return m_pickResultPack1 != null && m_pickResultPack0 != null;
	}

	/// <summary>
	/// True only between the first and the second pick; it is the one case in which ProcessInput
	/// accepts cancel.
	/// </summary>
	public bool HasPickedFirstOnly()
	{
		return m_pickResultPack1 == null && m_pickResultPack0 != null;
	}

	public bool HasBanned()
	{
		return m_banResultPack0 != null;
	}

	/// <summary>
	/// 推移状态
	/// </summary>
	/// <param name="s"></param>
	public void SetCurrentState(State s)
	{
		// @ROBUST 第一次转移时
		if (_currentState == State.NotInit)
		{
			// 产生loading界面
			CreatePending();
		}

		// The state is assigned after the NotInit check, so CreatePending runs only on the very
		// first transition.
		_currentState = s;

		switch (_currentState)
		{
			case State.NotInit:

				Debug.LogError("impossible");

				break;

			// ban阶段
			case State.BanSelect:

				// 自动推移到ban图标
				m_currentButton = m_allButtonsOfSelectUi[LeftOrRight ? 5 : 4];

				// 找到真正的指向按钮
				m_currentButton = trueButton(m_currentButton, Direction.Right);

				// The cursor was first set to button 5 (left side) or 4 (right side) and then
				// stepped Right through trueButton. It therefore lands on the first free button to
				// the right, or stays on 5 or 4 when none exists. Any old mark is destroyed so
				// that only one cursor mark exists.
				if (m_selectMark)
					Destroy(m_selectMark.gameObject);

				// In NoInfoMode no cursor mark is created and the pending view is not updated.
				if (!NoInfoMode)
				{
					m_selectMark = Instantiate(BanSelectMarkPrefab).transform;
					m_selectMark.parent = transform;
					m_selectMark.transform.position = m_currentButton.transform.position;

					ownSelectButtonChanged();
				}

				break;

			// pick阶段
			case State.PickSelect:

				// 自动推移到pick初始（画像）
				m_currentButton = m_allButtonsOfSelectUi[LeftOrRight ? 5 : 4];

				// 找到真正的指向按钮
				m_currentButton = trueButton(m_currentButton, Direction.Right);


				if (m_selectMark)
					Destroy(m_selectMark.gameObject);

				if (!NoInfoMode)
				{
					m_selectMark = Instantiate(PickSelectMarkPrefab).transform;
					m_selectMark.parent = transform;
					m_selectMark.transform.position = m_currentButton.transform.position;

					ownSelectButtonChanged();
				}

				break;

			// pick和ban结束时
			case State.Waiting:

				m_currentButton = null;

				if (m_selectMark)
					Destroy(m_selectMark.gameObject);

				// ShowWait runs even in NoInfoMode, whereas ShowReady below is skipped in that
				// mode.
				m_pendingView.ShowWait();

				break;

			// 加载贴图结束后
			case State.Ready:

				m_currentButton = null;

				if (m_selectMark)
					Destroy(m_selectMark.gameObject);

				if (!NoInfoMode)
				{
					m_pendingView.ShowReady();
				}

				break;

			default:

				throw new ArgumentOutOfRangeException(nameof(_currentState), _currentState, null);
		}
	}

	/// <summary>
	/// 指向拥有者光标格变更时（需要播放语音的情况）
	/// </summary>
	private void ownSelectButtonChanged()
	{
		// This method needs m_selectMark to exist, which is why every caller skips it in
		// NoInfoMode, where no mark is made.
		m_selectMark.transform.position = m_currentButton.transform.position;

		garterexPrefabManager.PawnPackState state = garterexMultiPlatformManager.GetPawnStateByIndex(m_currentButton.Index);

		switch (state)
		{
			case garterexPrefabManager.PawnPackState.YiNeiBao:

				// s becomes 1 when the rival already holds this character in skin 0. For example,
				// if the rival picked index 3 with skin 0, hovering index 3 previews skin 1, which
				// matches the skin ProcessSwitchMain would then assign.
				int s = IsPickedByRivalInDefaultSkin(m_currentButton.Index) ? 1 : 0;

				m_pendingView.ShowPending(m_currentButton.Index, s);

				break;

			case garterexPrefabManager.PawnPackState.KaMingSu:

				m_pendingView.ShowComingSoon();

				break;

			case garterexPrefabManager.PawnPackState.YinDiAiLouXi:

				m_pendingView.ShowInDlc();

				break;

			case garterexPrefabManager.PawnPackState.LaoKe:

				m_pendingView.ShowLock();

				break;

			default:
				throw new ArgumentOutOfRangeException();
		}
	}

	/// <summary>
	/// 找到正确的按钮（光标切换不允许向ai对手选途中的按钮）
	/// </summary>
	/// <param name="start"></param>
	/// <param name="direction"></param>
	/// <param name="from">推移开始的按钮（跳过被阻挡的按钮时）</param>
	/// <returns></returns>
	private garterexSelectButton trueButton(garterexSelectButton start, Direction direction, garterexSelectButton from = null)
	{
		// This takes one step in the given direction. When the step lands on a blocked button, the
		// method recurses from that button in the same direction and carries the first start along
		// as from. Blocked buttons are this selector's first pick and its ban, the rival's ban,
		// and, unless CanGetOtherRival holds, both rival picks. For example, moving Right from A
		// where B is banned: rt=B, then the call recurses to C. If B has no Right neighbour, the
		// inner call returns from=A instead.
		garterexSelectButton rt;

		switch (direction)
		{
			case Direction.Up:

				rt = start.Up;

				break;

			case Direction.Down:

				rt = start.Down;

				break;

			case Direction.Left:

				rt = start.Left;

				break;

			case Direction.Right:

				rt = start.Right;

				break;

			default:

				throw new ArgumentOutOfRangeException("direction", direction, null);
		}

		// 可以多次推移

		// 阻挡自己的pick成果
		if (rt && m_pickResultPack0 != null && rt == m_pickResultPack0.SelectButton)
			rt = trueButton(rt, direction, from ?? start);

		// 阻挡自己的ban成果
		if (rt && m_banResultPack0 != null && rt == m_banResultPack0.SelectButton)
			rt = trueButton(rt, direction, from ?? start);

		// 阻挡rival的ban成果
		if (rt && Rival.m_banResultPack0 != null && rt == Rival.m_banResultPack0.SelectButton)
			rt = trueButton(rt, direction, from ?? start);

		// 不是crossover模式下
		if (!garterexGame.CanGetOtherRival())
		{
			// 阻挡rival的pick成果
			if (rt && Rival.m_pickResultPack0 != null && rt == Rival.m_pickResultPack0.SelectButton)
				rt = trueButton(rt, direction, from ?? start);

			// 阻挡rival的pick成果
			if (rt && Rival.m_pickResultPack1 != null && rt == Rival.m_pickResultPack1.SelectButton)
				rt = trueButton(rt, direction, from ?? start);
		}

		// 没有选择的对象（撞墙）
		if (!rt)
		{
			// Because from keeps the first start, a wall after any chain of skips leaves the
			// cursor where it was, and ProcessInput then sends no Move.
			rt = from ?? start; // 选择自己
		}

		return rt;
	}

	#endregion


	#region Public Methods

	/// <summary>
	/// 销毁本体
	/// </summary>
	public void Destroy()
	{
		// The pending view and the pawns are not children of this object, so they are destroyed
		// explicitly. Marks parented to this transform go away with the gameObject.
		if (m_pendingView)
			m_pendingView.Destroy();
		if (m_pickResultPack0 != null)
			m_pickResultPack0.Destroy();
		if (m_pickResultPack1 != null)
			m_pickResultPack1.Destroy();
		m_pickResultPack0 = null;
		m_pickResultPack1 = null;
		m_banResultPack0 = null;

		// Unity's overloaded bool check skips Destroy when the object is already gone.
		if (this)
			Destroy(gameObject);
	}

	#endregion

	public void GetResult(out List<SelectResult> result)
	{
		// Each call returns a new list holding pick 0 and then pick 1. It is empty when nothing
		// has been picked.
		result = new List<SelectResult>();

		// 返回数据至battle_init
		if (m_pickResultPack0 != null)
		{
			SelectResult r0;
			r0.PawnTypeId = m_pickResultPack0.SelectButton.Index;
			r0.Skin = m_pickResultPack0.Skin;
			r0.Level = m_pickResultPack0.Level;
			result.Add(r0);
		}

		// 加入第二个角色
		if (m_pickResultPack1 != null)
		{
			SelectResult r1;
			r1.PawnTypeId = m_pickResultPack1.SelectButton.Index;
			r1.Skin = m_pickResultPack1.Skin;
			r1.Level = m_pickResultPack1.Level;
			result.Add(r1);
		}
	}

	public void GoDownPanel()
	{
		// 产生排名表面板
		m_pendingView.ShowAccetpt();

		// 移动所有div到视线外
		SpriteRenderer[] srs = GetComponentsInChildren<SpriteRenderer>();

		foreach (SpriteRenderer sr in srs)
		{
			// Every sprite under this selector fades to 0 and rises by 0.66 units over 0.4 s on
			// the General time scale.
			TimeScaleDOTween.DOFade(TimeScaleTree.ScaleType.General, sr, 0f, 0.4f);

			TimeScaleDOTween.DOMoveY(TimeScaleTree.ScaleType.General, sr.transform, sr.transform.position.y + 0.66f, 0.4f, false);
		}
	}

	public void HideWeaponAndPawn()
	{
		// Both pick slots must be filled, because neither is null-checked here.
		m_pickResultPack0.Pawn.gameObject.SetActive(false);
		m_pickResultPack0.Pawn.Weapon.gameObject.SetActive(false);
		m_pickResultPack1.Pawn.gameObject.SetActive(false);
		m_pickResultPack1.Pawn.Weapon.gameObject.SetActive(false);
	}

	// 对手是否以默认皮肤选取了该角色
	private bool IsPickedByRivalInDefaultSkin(int index)
	{
		// This checks the rival's current picks, up to two, for the same index in skin 0.
		Rival.GetResult(out List<SelectResult> list);

		foreach (SelectResult sr in list)
		{
			if (sr.PawnTypeId == index && sr.Skin == 0)
				return true;
		}

		return false;
	}

	public void ProcessInputAllKeys1(
		bool inputUp,
		bool inputDown,
		bool inputLeft,
		bool inputRight,
		bool inputConfirm,
		bool inputCancel,
		bool specialKey1,
		bool specialKey2,
		bool specialKey3)
	{
		// Only stores the flags; nothing reacts until ProcessInput runs.
		m_bInputUp = inputUp;
		m_bInputDown = inputDown;
		m_bInputLeft = inputLeft;
		m_bInputRight = inputRight;
		m_bInputConfirm = inputConfirm;
		m_bInputCancel = inputCancel;

		m_bInputSpecialKey1 = specialKey1;
		m_bInputSpecialKey2 = specialKey2;
		m_bInputSpecialKey3 = specialKey3;
	}

	public void MoveCurrentTo(int buttonIndex, bool isPlaySound)
	{
		// The index is used as given, with no trueButton blocking check.
		m_currentButton = m_allButtonsOfSelectUi[buttonIndex];

		if (!NoInfoMode)
			ownSelectButtonChanged();

		if (isPlaySound)
			garterexAudio.PlayOnCamera("Play_UI_Switch_Characters");
	}

	public void ProcessBan(int buttonIndex)
	{
		// Only one ban slot exists. The mark is parented to this selector, so Destroy removes it
		// along with the object.
		m_currentButton = m_allButtonsOfSelectUi[buttonIndex];

		GameObject banMark = Instantiate(BanMarkPrefab);
		banMark.transform.position = m_currentButton.transform.position;
		banMark.transform.parent = transform;

		// 本地增添ban结果的显示
		m_banResultPack0 = new BanResultPack();
		m_banResultPack0.PawnTypeId = buttonIndex;
		m_banResultPack0.SelectButton = m_currentButton;
		m_banResultPack0.BanMark = banMark;

		garterexAudio.PlayOnCamera("Play_UI_Ban");
	}

	public void ProcessSwitchMain(int buttonIndex, int readyIndex)
	{
		// The skin is decided before this pick is stored. A character the rival already holds in
		// skin 0 therefore gets skin 1.
		int s = IsPickedByRivalInDefaultSkin(buttonIndex) ? 1 : 0;

		m_currentButton = m_allButtonsOfSelectUi[buttonIndex];

		PickResultPack p = new PickResultPack();

		p.SelectButton = m_currentButton;
		
		p.Skin = s;

		// The same CanGetOtherRival test that decides in trueButton whether rival picks block also
		// chooses between the shared and the exclusive mark.
		GameObject pm = Instantiate(garterexGame.CanGetOtherRival() ? PickMarkPrefab : ExclusivePickMarkPrefab);
		pm.transform.position = m_currentButton.transform.position;
		pm.transform.parent = transform;
		p.PickMark = pm;

		garterexPawn pa = garterexPawn.CreateByTypeId(buttonIndex);

		pa.InitOffline(
			m_bLeft,
			m_selectPosSocket.PawnPosSocketArr[readyIndex].position,
			s == 0,
			true,
			true);

		// The weapon faces away from the selector's own side; for the left selector, SetFace gets
		// false.
		pa.Weapon.SetFace(!m_bLeft);
		pa.Weapon.SetSkin(m_bLeft);

		pa.PlayBornAnimation();

		p.Pawn = pa;

		// A readyIndex other than 0 or 1 only logs an error, and the pawn and mark are not stored
		// in any slot.
		if (readyIndex == 0)
			m_pickResultPack0 = p;
		else if (readyIndex == 1)
			m_pickResultPack1 = p;
		else
			Debug.LogError("error readyIndex: " + readyIndex);

		garterexAudio.PlayOnCamera("Play_UI_Select_Characters");
	}

	public void ProcessSwitchBack(int buttonIndex, int readyIndex)
	{
		// Clearing a slot destroys its pawn and mark and sets it to null, which changes what
		// HasPickedFirstOnly and HasPickedBoth return.
		if (readyIndex == 0)
		{
			if (m_pickResultPack0 != null)
			{
				m_pickResultPack0.Destroy();
				m_pickResultPack0 = null;
			}
		}
		else if (readyIndex == 1)
		{
			if (m_pickResultPack1 != null)
			{
				m_pickResultPack1.Destroy();
				m_pickResultPack1 = null;
			}
		}
		else
		{
			Debug.LogError("error readyIndex: " + readyIndex);
		}

		m_currentButton = m_allButtonsOfSelectUi[buttonIndex];

		if (!NoInfoMode)
			ownSelectButtonChanged();

		garterexAudio.PlayOnCamera("Play_UI_Cancel2");
	}

	/// <summary>
	/// 处理推移的键值被按下的处理（某个玩家）
	/// </summary>
	public void ProcessInput()
	{
		// Input outside BanSelect and PickSelect is ignored.
		if (!(CurrentState == State.BanSelect || CurrentState == State.PickSelect))
			return;

		bool isUp = m_bInputUp;
		bool isDown = m_bInputDown;
		bool isLeft = m_bInputLeft;
		bool isRight = m_bInputRight;
		bool isConfirm = m_bInputConfirm;
		bool isCancel = m_bInputCancel;

		// When confirm and cancel are both pressed, cancel wins.
		if (isConfirm && isCancel)
			isConfirm = false;

		// 不挑选时，选择按键码
		if (!HasPickedBoth())
		{
			// 如果存在方向性输入
			if (isUp || isDown || isLeft || isRight)
			{
				// When several directions are held, only one is used, in the priority Up, Down,
				// Left, Right.
				Direction d = Direction.Right;

				if (isUp)
				{
					d = Direction.Up;
				}
				else if (isDown)
				{
					d = Direction.Down;
				}
				else if (isLeft)
				{
					d = Direction.Left;
				}
				else if (isRight)
				{
					d = Direction.Right;
				}

				// 获取有效的指向按钮
				garterexSelectButton rt = trueButton(m_currentButton, d);

				// No event is sent when trueButton returns the current button because of a wall or
				// blocked buttons. Move events carry -1 as the slot.
				if (rt != m_currentButton)
					garterexEventManager.SendSelectorEvent(
						this,
						SelectorEventType.Move,
						rt.Index,
						-1);
			}

			// 确认键
			if (isConfirm)
			{
				bool isAcitve = false;

				// Indexes 0–5 can always be confirmed; 6–11 need special key 1, 12–17 key 2 and
				// 18–23 key 3, and any other index can never be confirmed. For example, index 14
				// confirms only while special key 2 is held.
				if (m_currentButton.Index >= 0 && m_currentButton.Index <= 5)
				{
					isAcitve = true;
				}
				else if (m_currentButton.Index >= 6 && m_currentButton.Index <= 11)
				{
					isAcitve = m_bInputSpecialKey1;
				}
				else if (m_currentButton.Index >= 12 && m_currentButton.Index <= 17)
				{
					isAcitve = m_bInputSpecialKey2;
				}
				else if (m_currentButton.Index >= 18 && m_currentButton.Index <= 23)
				{
					isAcitve = m_bInputSpecialKey3;
				}

				if (isAcitve && _currentState == State.PickSelect)
				{
					// The first pick goes to slot 0 and is followed by a SilentMove to the next
					// free button on the right. The second pick goes to slot 1 and sends no move.
					if (m_pickResultPack0 == null)
					{
						// 选中角色(选座的角色)
						garterexEventManager.SendSelectorEvent(this, SelectorEventType.Pick, m_currentButton.Index, 0);

						// 自动移动到有效的指向按钮
						garterexSelectButton rt = trueButton(m_currentButton, Direction.Right);

						// 如果自身没有发生移动，那么仍然会移动到右边指向的实际按钮存在的位置
						garterexEventManager.SendSelectorEvent(this, SelectorEventType.SilentMove, rt.Index, -1);
					}
					else if (m_pickResultPack1 == null)
					{
						// 选中角色
						garterexEventManager.SendSelectorEvent(this, SelectorEventType.Pick, m_currentButton.Index, 1);
					}
					else
					{
						Debug.LogError("impossible");
					}
				}
				else if (isAcitve && _currentState == State.BanSelect)
				{
					// A ban is sent only when no ban exists yet, so each selector bans at most
					// once.
					if (m_banResultPack0 == null)
					{
						// 禁用角色
						garterexEventManager.SendSelectorEvent(this, SelectorEventType.Ban, m_currentButton.Index, -1);

						// 自动移动到有效的指向按钮
						garterexSelectButton rt = trueButton(m_currentButton, Direction.Right);

						// 如果自身没有发生移动，那么仍然会移动到右边指向的实际按钮存在的位置
						garterexEventManager.SendSelectorEvent(this, SelectorEventType.SilentMove, rt.Index, -1);
					}
					else
					{
						Debug.LogError("impossible");
					}
				}
			}
		}

		// 只选了一个角色时可以取消
		if (HasPickedFirstOnly() && garterexGame.HasChooseRival())
		{
			// 取消键
			if (isCancel)
			{
				// Cancel reverts slot 0 by sending the first pick's button index.
				garterexEventManager.SendSelectorEvent(
					this,
					SelectorEventType.Cancel,
					m_pickResultPack0.SelectButton.Index,
					0);
			}
		}
	}

	private void CreatePending()
	{
		// The pending view is instantiated without a parent, which is why Destroy removes it
		// separately.
		m_pendingView = Instantiate(PendingPrefab).GetComponent<garterexSelectorPending>();
		m_pendingView.Initialize(m_bLeft);
		// garterexGameState_Select.Instance must already exist when the first state change
		// happens.
		m_allButtonsOfSelectUi = garterexGameState_Select.Instance.AllButtons;
		m_selectPosSocket = garterexGameState_Select.Instance.View.GetSelectSockets(m_bLeft);

		// Only the left selector plays this sound, so it plays once per pair.
		if (m_bLeft)
			garterexAudio.PlayOnCamera("Play_UI_Play_Xian");
	}

	public void SetResult(int i, int readyIndex, int lv, Transform marktrans = null)
	{
		// Works like ProcessSwitchMain, but also records the level and creates a mark only when
		// marktrans is given, placing it at marktrans rather than at the button.
		int s = IsPickedByRivalInDefaultSkin(i) ? 1 : 0;

		m_currentButton = m_allButtonsOfSelectUi[i];

		PickResultPack p = new PickResultPack();

		p.SelectButton = m_currentButton;

		p.Skin = s;

		p.Level = lv;

		if (marktrans)
		{
			GameObject pm = Instantiate(garterexGame.CanGetOtherRival() ? PickMarkPrefab : ExclusivePickMarkPrefab);
			pm.transform.position = marktrans.position;
			pm.transform.parent = transform;
			p.PickMark = pm;
		}

		garterexPawn pa = garterexPawn.CreateByTypeId(i);

		pa.InitOffline(
			m_bLeft,
			m_selectPosSocket.PawnPosSocketArr[readyIndex].position,
			s == 0,
			true,
			true);

		pa.Weapon.SetFace(!m_bLeft);
		pa.Weapon.SetSkin(m_bLeft);

		pa.PlayBornAnimation();

		p.Pawn = pa;

		if (readyIndex == 0)
			m_pickResultPack0 = p;
		else if (readyIndex == 1)
			m_pickResultPack1 = p;
		else
			Debug.LogError("error readyIndex: " + readyIndex);

		garterexAudio.PlayOnCamera("Play_UI_Select_Characters");
	}

	#region Public Static Method

	public static garterexSelector Create(bool l)
	{
		// Selectors must be created through this method so that m_bLeft is set. m_bLeft decides
		// the start button, the sockets and the weapon facing.
		garterexSelector rt = Instantiate(l
				? garterexPrefabManager.Instance.LeftSelectorPrefab
				: garterexPrefabManager.Instance.RightSelectorPrefab)
			.GetComponent<garterexSelector>();

		rt.m_bLeft = l;

		return rt;
	}

	#endregion

	[Serializable]
	private class PickResultPack
	{
		/// <summary>
		/// Pawn is always destroyed, while PickMark may be absent because SetResult can skip it.
		/// </summary>
		public garterexPawn Pawn;
		public garterexSelectButton SelectButton;
		public int Skin;
		public GameObject PickMark;
		public int Level;

		public void Destroy()
		{
			Pawn.Destroy();
			if (PickMark)
				UnityEngine.Object.Destroy(PickMark);
		}
	}

	[Serializable]
	private class BanResultPack
	{
		/// <summary>
		/// trueButton reads SelectButton to keep the cursor off the banned button.
		/// </summary>
		public int PawnTypeId;
		public garterexSelectButton SelectButton;
		public GameObject BanMark;
	}

	/// <summary>
	/// When true, no cursor mark is made, hover information is not shown and ShowReady is skipped.
	/// </summary>
	public bool NoInfoMode;

	/// <summary>
	/// Slot 0 holds the first pick and slot 1 the second; null means the slot is empty, and these
	/// nulls drive the HasPicked checks.
	/// </summary>
	private PickResultPack m_pickResultPack0;
	private PickResultPack m_pickResultPack1;

	private BanResultPack m_banResultPack0;

	private bool m_bLeft;
}
