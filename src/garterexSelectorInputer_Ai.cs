/*
 * Plays one selector as an AI by sending fake inputs through p2pInputEventSender, the same path
 * the hand inputer uses. SetOwnerSelector starts a coroutine that waits 0.5 s and asks the prefab
 * manager for two target indexes. It then walks the cursor to each target and confirms it, pausing
 * 0.25 s between the two. Each key press is a short pulse: one send with the key set, a fixed
 * step, a release send, then another fixed step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class garterexSelectorInputer_Ai : MonoBehaviour
{
	/// <summary>
	/// Refilled on each PickTwoPawns run with every index whose state is YiNeiBao.
	/// </summary>
	private List<int> unLockedPawnIds = new List<int>();
	private garterexSelector m_selector;

	public static garterexSelectorInputer_Ai Create()
	{
		GameObject g = new GameObject("SelectorInputer Ai");

		return g.AddComponent<garterexSelectorInputer_Ai>();
	}

	public void Destroy()
	{
		Destroy(gameObject);
	}

	public void SetOwnerSelector(garterexSelector s)
	{
		m_selector = s;

		StartCoroutine(PickTwoPawns());
	}

	private IEnumerator PickTwoPawns()
	{
		yield return TimeScaleTree.WaitFor(0.5f, TimeScaleTree.ScaleType.General);

		// 收录解锁部队表
		unLockedPawnIds.Clear();

		garterexPrefabManager.PawnPack[] arr = garterexPrefabManager.Instance.PlayerPawnPackArr;

		for (int i = 0; i < arr.Length; i++)
		{
			garterexPrefabManager.PawnPackState state = garterexMultiPlatformManager.GetPawnStateByIndex(i);

			if (state == garterexPrefabManager.PawnPackState.YiNeiBao)
			{
				unLockedPawnIds.Add(i);
			}
		}

		garterexPrefabManager.Instance.GetTwoIndexFromFreePack(out int firstTarget, out int secondTarget);

		yield return StartCoroutine(PickPawn(firstTarget));

		yield return TimeScaleTree.WaitFor(0.25f, TimeScaleTree.ScaleType.General);

		yield return StartCoroutine(PickPawn(secondTarget));
	}

	private IEnumerator PickPawn(int target)
	{
		// The grid rows hold six buttons each, so target 14 lies in row 2. Every 0.1 s the loop
		// re-reads the cursor, moves Down until the rows match, then Left until the index matches,
		// and finally confirms.
		int targetRow = target / 6;

		while (true)
		{
			yield return TimeScaleTree.WaitFor(0.1f, TimeScaleTree.ScaleType.General);

			int currentRow = m_selector.CurrentButton.Index / 6;

			// 如果不在目标行
			if (currentRow != targetRow)
			{
				// 向下移动
				yield return LoopMoveDown();
			}
			else
			{
				// 到达某点
				if (m_selector.CurrentButton.Index == target)
				{
					// 点击选择按键
					yield return LoopPressConfirmButton();
					// One confirm per target; the loop ends after it.
					break;
				}
				else
				{
					// 向左移动
					yield return LoopMoveLeft();
				}
			}
		}
	}

	private IEnumerator LoopMoveLeft()
	{
		garterexMultiPlatformManager.GetPawnStateByIndex(m_selector.CurrentButton.Index);

		p2pInputEventSender.SendSelectorInput(
			m_selector,
			false,
			false,
			true,
			false,
			false,
			false,
			garterexMultiPlatformManager.IsSpecialKeyOnPressed(1),
			garterexMultiPlatformManager.IsSpecialKeyOnPressed(2),
			garterexMultiPlatformManager.IsSpecialKeyOnPressed(3));

		// The key stays set for one fixed step, then ReleaseKeys clears it, giving a single
		// discrete press.
		yield return new WaitForFixedUpdate();

		ReleaseKeys();

		yield return new WaitForFixedUpdate();
	}

	private IEnumerator LoopMoveDown()
	{
		garterexMultiPlatformManager.GetPawnStateByIndex(m_selector.CurrentButton.Index);

		p2pInputEventSender.SendSelectorInput(
			m_selector,
			false,
			true,
			false,
			false,
			false,
			false,
			garterexMultiPlatformManager.IsSpecialKeyOnPressed(1),
			garterexMultiPlatformManager.IsSpecialKeyOnPressed(2),
			garterexMultiPlatformManager.IsSpecialKeyOnPressed(3));

		yield return new WaitForFixedUpdate();

		ReleaseKeys();

		yield return new WaitForFixedUpdate();
	}

	private IEnumerator LoopPressConfirmButton()
	{
		garterexMultiPlatformManager.GetPawnStateByIndex(m_selector.CurrentButton.Index);

		p2pInputEventSender.SendSelectorInput(
			m_selector,
			false,
			false,
			false,
			false,
			true,
			false,
			garterexMultiPlatformManager.IsSpecialKeyOnPressed(1),
			garterexMultiPlatformManager.IsSpecialKeyOnPressed(2),
			garterexMultiPlatformManager.IsSpecialKeyOnPressed(3));

		yield return new WaitForFixedUpdate();

		ReleaseKeys();

		yield return new WaitForFixedUpdate();
	}

	private void ReleaseKeys()
	{
		garterexMultiPlatformManager.GetPawnStateByIndex(m_selector.CurrentButton.Index);

		// Direction, confirm and cancel are cleared, but the special keys still follow the live
		// manager state, so confirm on indexes 6–23 depends on them.
		p2pInputEventSender.SendSelectorInput(
			m_selector,
			false,
			false,
			false,
			false,
			false,
			false,
			garterexMultiPlatformManager.IsSpecialKeyOnPressed(1),
			garterexMultiPlatformManager.IsSpecialKeyOnPressed(2),
			garterexMultiPlatformManager.IsSpecialKeyOnPressed(3));
	}
}
