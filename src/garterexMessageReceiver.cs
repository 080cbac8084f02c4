/*
 * A single persistent receiver that deserializes incoming byte messages and passes each one to the
 * subsystem that handles its type. Create builds the object, stores it as Instance and keeps it
 * across scene loads; Shutdown destroys it. In normal mode FixedUpdate pulls pending packets from
 * garterexMultiPlatformManager. In simple mode nothing is polled, and messages arrive only through
 * Receive, which garterexMessageSender calls to loop its own output back locally.
 */
using System;
using P2p;
using UnityEngine;

public class garterexMessageReceiver : MonoBehaviour
{
	public static garterexMessageReceiver Instance
	{
		get
		{
			return garterexMessageReceiver.instance;
		}
	}

	public static void Create(bool simpleMode)
	{
		GameObject gameObject = new GameObject("SteamReceiver");
		garterexMessageReceiver receiver = gameObject.AddComponent<garterexMessageReceiver>();
		receiver.simpleMode = simpleMode;
		// Instance is assigned here rather than in Awake, so a receiver added in any other way is
		// not reachable through Instance.
		garterexMessageReceiver.instance = receiver;
		UnityEngine.Object.DontDestroyOnLoad(gameObject);
	}

	public static void Shutdown()
	{
		// Does nothing when no receiver exists.
		if (garterexMessageReceiver.instance)
		{
			UnityEngine.Object.Destroy(garterexMessageReceiver.instance.gameObject);
			garterexMessageReceiver.instance = null;
		}
	}

	public void Receive(byte[] data, ulong source)
	{
		this.HandleMessage(data, source);
	}

	private void FixedUpdate()
	{
		if (!this.simpleMode)
		{
			// Runs on the fixed timestep and hands each pending packet and its sender id to
			// HandleMessage.
			garterexMultiPlatformManager.ReceiveData(this.HandleMessage);
		}
	}

	private void HandleMessage(byte[] rawData, ulong source)
	{
		Type objectType;
		// source identifies the sending peer; simple-mode loopback passes 0.
		Message message = Utility.FromBytes(rawData, source, out objectType);
		HelloMessage helloMessage;
		if ((helloMessage = (message as HelloMessage)) != null)
		{
			// Handshake messages go straight to the platform manager without an instance check.
			garterexMultiPlatformManager.ReceiveHello(helloMessage);
			return;
		}
		HelloBackMessage helloBackMessage;
		if ((helloBackMessage = (message as HelloBackMessage)) != null)
		{
			garterexMultiPlatformManager.ReceiveHelloBack(helloBackMessage);
			return;
		}
		SelectSetupMessage selectSetupMessage;
		if ((selectSetupMessage = (message as SelectSetupMessage)) != null)
		{
			// Every other handler's owner is looked up for each message; if that subsystem does
			// not exist yet, the message is dropped rather than queued.
			if (p2pNetEntityManager.Instance)
			{
				p2pNetEntityManager.Instance.Receive(selectSetupMessage);
			}
			return;
		}
		SelectSetupMessageAck selectSetupMessageAck;
		if ((selectSetupMessageAck = (message as SelectSetupMessageAck)) != null)
		{
			if (p2pNetEntityManager.Instance)
			{
				p2pNetEntityManager.Instance.Receive(selectSetupMessageAck);
			}
			return;
		}
		SelectorInputMessage selectorInputMessage;
		if ((selectorInputMessage = (message as SelectorInputMessage)) != null)
		{
			// Selector and pawn input go to the server-side hub, battle world and event state go
			// to the client-side hub, and setup and state-change messages with their acks go to
			// the net entity manager.
			if (p2pWorldServerEventHub.Instance)
			{
				p2pWorldServerEventHub.Instance.UpdateSelectorInput(selectorInputMessage);
			}
			return;
		}
		PawnInputMessage pawnInputMessage;
		if ((pawnInputMessage = (message as PawnInputMessage)) != null)
		{
			if (p2pWorldServerEventHub.Instance)
			{
				p2pWorldServerEventHub.Instance.UpdatePawnInput(pawnInputMessage);
			}
			return;
		}
		BattleWorldMessage battleWorldMessage;
		if ((battleWorldMessage = (message as BattleWorldMessage)) != null)
		{
			if (p2pWorldClientEventHub.Instance)
			{
				p2pWorldClientEventHub.Instance.ReceiveBattleWorld(battleWorldMessage);
			}
			return;
		}
		EventManagerMessage eventManagerMessage;
		if ((eventManagerMessage = (message as EventManagerMessage)) != null)
		{
			if (p2pWorldClientEventHub.Instance)
			{
				p2pWorldClientEventHub.Instance.ReceiveEventManager(eventManagerMessage);
			}
			return;
		}
		BattleSetupMessage battleSetupMessage;
		if ((battleSetupMessage = (message as BattleSetupMessage)) != null)
		{
			if (p2pNetEntityManager.Instance)
			{
				p2pNetEntityManager.Instance.Receive(battleSetupMessage);
			}
			return;
		}
		BattleSetupMessageAck battleSetupMessageAck;
		if ((battleSetupMessageAck = (message as BattleSetupMessageAck)) != null)
		{
			if (p2pNetEntityManager.Instance)
			{
				p2pNetEntityManager.Instance.Receive(battleSetupMessageAck);
			}
			return;
		}
		PlayerStateChangeMessage playerStateChangeMessage;
		if ((playerStateChangeMessage = (message as PlayerStateChangeMessage)) != null)
		{
			if (p2pNetEntityManager.Instance)
			{
				p2pNetEntityManager.Instance.Receive(playerStateChangeMessage);
			}
			return;
		}
		PlayerStateChangeMessageAck playerStateChangeMessageAck;
		// Unrecognized types and a null result fail every test and are ignored.
		if ((playerStateChangeMessageAck = (message as PlayerStateChangeMessageAck)) != null && p2pNetEntityManager.Instance)
		{
			p2pNetEntityManager.Instance.Receive(playerStateChangeMessageAck);
		}
	}

	private static garterexMessageReceiver instance;

	private bool simpleMode;
}
