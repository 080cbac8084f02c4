/*
 * Turns messages into bytes and back: a message type's id is its index in MessageTypes, written
 * first in as few bits as the list needs, followed by the message's own WriteTo data.
 */
using System;
using System.Collections.Generic;

namespace P2p
{
    /// <summary>
    /// Each subclass needs a public parameterless constructor, and ReadFrom must read exactly what
    /// WriteTo wrote.
    /// </summary>
    public abstract class Message
    {
        /// <summary>
        /// 发送者 (set when the message is decoded).
        /// </summary>
        public ulong RaiseBy;

        public abstract void ReadFrom(BytePacket packet);
        public abstract void WriteTo(BytePacket packet);
    }

    public static class Utility
    {
        // 消息类型 id = index in this list.
        private static readonly List<Type> MessageTypes = new List<Type>
        {
            typeof(HelloMessage), typeof(HelloBackMessage),
            typeof(SelectSetupMessage), typeof(SelectSetupMessageAck),
            typeof(SelectorInputMessage), typeof(PawnInputMessage),
            typeof(BattleWorldMessage), typeof(EventManagerMessage),
            typeof(BattleSetupMessage), typeof(BattleSetupMessageAck),
            typeof(PlayerStateChangeMessage), typeof(PlayerStateChangeMessageAck),
        };

        /// <summary>
        /// 消息 → 字节: the type id, then the message's own data.
        /// </summary>
        public static byte[] ToBytes<TMessageType>(Message message) where TMessageType : Message
        {
            var packet = new BytePacket();
            // With 12 types the id takes 4 bits; it comes from TMessageType, not the message's
            // runtime type, so the two must match.
            packet.WriteInt(MessageTypes.IndexOf(typeof(TMessageType)), 0, MessageTypes.Count - 1);
            message.WriteTo(packet);
            return packet.ToArray();
        }

        /// <summary>
        /// 字节 → 消息, RaiseBy = source.
        /// </summary>
        public static Message FromBytes(byte[] data, ulong source, out Type messageType)
        {
            var packet = new BytePacket(data);
            // Sender and receiver must share the list's order, since only the index travels.
            messageType = MessageTypes[packet.ReadInt(0, MessageTypes.Count - 1)];
            var message = (Message)Activator.CreateInstance(messageType);
            message.ReadFrom(packet);
            // Set after ReadFrom, so ReadFrom cannot see it.
            message.RaiseBy = source;
            return message;
        }
    }
}
