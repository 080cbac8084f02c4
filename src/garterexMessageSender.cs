/*
 * Queues outgoing messages and sends them in batches once per fixed step. Send serializes a
 * message at once with Utility.ToBytes for the given type and enqueues the bytes with their
 * target. FixedUpdate drains the whole queue in order. It either hands each message to
 * garterexMultiPlatformManager or, in simple mode, loops selected targets back into
 * garterexMessageReceiver.
 */
using System;
using System.Collections.Generic;
using P2p;
using UnityEngine;

public class garterexMessageSender : MonoBehaviour
{
	public static garterexMessageSender Instance
	{
		get
		{
			return garterexMessageSender.instance;
		}
	}

	public static void Create(bool simpleMode)
	{
		GameObject gameObject = new GameObject("SteamSender");
		garterexMessageSender sender = gameObject.AddComponent<garterexMessageSender>();
		sender.simpleMode = simpleMode;
		garterexMessageSender.instance = sender;
		UnityEngine.Object.DontDestroyOnLoad(gameObject);
	}

	public static void Shutdown()
	{
		if (garterexMessageSender.instance)
		{
			UnityEngine.Object.Destroy(garterexMessageSender.instance.gameObject);
			garterexMessageSender.instance = null;
		}
	}

	private void Awake()
	{
		// Awake runs inside AddComponent during Create, so the queue exists before any Send can
		// reach this instance.
		this.pendingMessages = new Queue<garterexMessageSender.PendingMessage>();
	}

	public static void Send<TMessageType>(Message message, P2PSendTargetType target, ulong targetId = 0UL) where TMessageType : Message
	{
		// Without a sender, the message is silently dropped.
		if (!garterexMessageSender.instance)
		{
			return;
		}
		// Serializing at enqueue time means later changes to the message object do not affect what
		// is sent.
		byte[] data = Utility.ToBytes<TMessageType>(message);
		garterexMessageSender.PendingMessage item;
		item.Data = data;
		item.Target = target;
		item.TargetId = targetId;
		garterexMessageSender.instance.pendingMessages.Enqueue(item);
	}

	private void FixedUpdate()
	{
		while (this.pendingMessages.Count > 0)
		{
			garterexMessageSender.PendingMessage pendingMessage = this.pendingMessages.Dequeue();
			if (this.simpleMode)
			{
				// Only AllReliable and OnlyServerUnreliable messages reach the local receiver,
				// with source 0; every other target is discarded. This path needs the receiver to
				// have been created beforehand.
				if (pendingMessage.Target == P2PSendTargetType.AllReliable || pendingMessage.Target == P2PSendTargetType.OnlyServerUnreliable)
				{
					garterexMessageReceiver.Instance.Receive(pendingMessage.Data, 0UL);
				}
			}
			else
			{
				garterexMultiPlatformManager.SendToTarget(pendingMessage.Target, pendingMessage.TargetId, pendingMessage.Data);
			}
		}
	}

	private static garterexMessageSender instance;

	private bool simpleMode;

	private Queue<garterexMessageSender.PendingMessage> pendingMessages;

	private struct PendingMessage
	{
		public byte[] Data;

		public P2PSendTargetType Target;

		public ulong TargetId;
	}
}
