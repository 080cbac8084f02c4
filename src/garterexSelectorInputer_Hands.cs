/*
 * Each FixedUpdate forwards one input device's direction, confirm and cancel states, plus the
 * global special keys, to its selector through p2pInputEventSender. Nothing is sent until
 * SetOwnerSelector assigns a selector.
 */
using UnityEngine;

// 结构，角色选择的拥有者ui，输入器，都不是协程，没有计时器的存在
public class garterexSelectorInputer_Hands : MonoBehaviour
{
	private garterexInputDevice m_SelectorInputDevice;
	private garterexSelector m_selector;

	public static garterexSelectorInputer_Hands Create(garterexInputDevice d)
	{
		// The object is named after the device Id, so each device gets its own inputer.
		GameObject g = new GameObject("SelectorInputer " + d.Id);
		garterexSelectorInputer_Hands rt = g.AddComponent<garterexSelectorInputer_Hands>();
		rt.m_SelectorInputDevice = d;

		return rt;
	}

	public void Destroy()
	{
		Destroy(gameObject);
	}

	private void FixedUpdate()
	{
		if (!m_selector)
			return;

		// 同步输入设备的情报
		p2pInputEventSender.SendSelectorInput(
			m_selector,
			m_SelectorInputDevice.OnUp,
			m_SelectorInputDevice.OnDown,
			m_SelectorInputDevice.OnLeft,
			m_SelectorInputDevice.OnRight,
			m_SelectorInputDevice.OnConfirm,
			m_SelectorInputDevice.OnCancel,
			garterexMultiPlatformManager.IsSpecialKeyOnPressed(1),

			garterexMultiPlatformManager.IsSpecialKeyOnPressed(2),

			garterexMultiPlatformManager.IsSpecialKeyOnPressed(3));
	}

	public void SetOwnerSelector(garterexSelector a)
	{
		m_selector = a;
	}
}
