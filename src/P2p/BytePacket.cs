/*
 * Packs values into a growing byte list one bit at a time, low bit first, and unpacks them in the
 * same order. One cursor, bitPosition, serves both writing and reading, so a packet is either
 * filled and sent or built from received bytes and read. Ranged integers are stored as an offset
 * from min in just enough bits.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace P2p
{
    /// <summary>
    /// 位流: values packed bit by bit, read back in the order they were written.
    /// </summary>
    public class BytePacket
    {
        private readonly List<byte> buffer;
        private int bitPosition;

        public BytePacket()
        {
            buffer = new List<byte>();
        }

        public BytePacket(byte[] data)
        {
            buffer = new List<byte>(data);
        }

        public byte[] ToArray()
        {
            return buffer.ToArray();
        }

        private void WriteBits(uint value, int bitCount)
        {
            for (int i = 0; i < bitCount; i++, bitPosition++)
            {
                // Adds a zero byte when the cursor crosses into a new byte; only 1 bits are set.
                // E.g. Write(true) then WriteInt(5, 0, 7) fills bits 0 to 3, giving the single
                // byte 11.
                if (bitPosition / 8 >= buffer.Count)
                    buffer.Add(0);
                if (((value >> i) & 1) != 0)
                    buffer[bitPosition / 8] |= (byte)(1 << (bitPosition % 8));
            }
        }

        private uint ReadBits(int bitCount)
        {
            uint value = 0;
            for (int i = 0; i < bitCount; i++, bitPosition++)
            {
                // Reading past the last byte throws; unused high bits of the last byte read as
                // zeros.
                if (bitPosition / 8 >= buffer.Count)
                    throw new InvalidOperationException("BytePacket: read past the end");
                if ((buffer[bitPosition / 8] & (1 << (bitPosition % 8))) != 0)
                    value |= 1u << i;
            }
            return value;
        }

        public void Write(bool value) { WriteBits(value ? 1u : 0u, 1); }
        public void WriteBool(bool value) { Write(value); }
        public bool ReadBool() { return ReadBits(1) != 0; }

        public void Write(int value) { WriteBits((uint)value, 32); }
        public int ReadInt() { return (int)ReadBits(32); }

        public void WriteInt(int value, int min, int max)
        {
            // Out-of-range values are clamped first; e.g. -5 in [-128, 127] is stored as 123 in 8
            // bits.
            WriteBits((uint)(Mathf.Clamp(value, min, max) - min), Extension.GetbitCntByInt(min, max));
        }
        /// <summary>
        /// When min equals max no bits are used and min comes back.
        /// </summary>
        public int ReadInt(int min, int max) { return min + (int)ReadBits(Extension.GetbitCntByInt(min, max)); }

        public void WriteInt32(int value) { Write(value); }
        public int ReadInt32() { return ReadInt(); }

        /// <summary>
        /// Negative values are written as 0.
        /// </summary>
        public void WriteuInt32int(int value) { WriteBits((uint)Math.Max(0, value), ExtensionMkII.GetbitCntByuInt32()); }
        public int ReaduInt32int() { return (int)ReadBits(ExtensionMkII.GetbitCntByuInt32()); }

        public void WriteUshort(ushort value) { WriteBits(value, 16); }
        public ushort ReadUshort() { return (ushort)ReadBits(16); }

        public void WriteLength(int length) { WriteUshort((ushort)length); }
        public int ReadLength() { return ReadUshort(); }

        /// <summary>
        /// The exact float bits are kept, so the value reads back unchanged.
        /// </summary>
        public void Write(float value) { WriteBits(BitConverter.SingleToUInt32Bits(value), 32); }
        public float ReadFloat() { return BitConverter.UInt32BitsToSingle(ReadBits(32)); }

        public void WriteVector2(Vector2 value) { Write(value.x); Write(value.y); }
        public Vector2 ReadVector2() { return new Vector2(ReadFloat(), ReadFloat()); }

        public void WritePlayerState(garterexPlayer.State state) { WriteInt((int)state, 0, (int)garterexPlayer.State._End); }
        public garterexPlayer.State ReadPlayerState() { return (garterexPlayer.State)ReadInt(0, (int)garterexPlayer.State._End); }
    }

    public static class Extension
    {
        /// <summary>
        /// 表示 [min, max] 区间所需的位数.
        /// </summary>
        public static int GetbitCntByInt(int min, int max)
        {
            int bits = 0;
            // Uses long so the full int range fits: 0..255 gives 8 bits, 0..256 gives 9,
            // [int.MinValue, int.MaxValue] gives 32, and max <= min gives 0.
            for (long range = (long)max - min; range > 0; range >>= 1)
                bits++;
            return bits;
        }
    }
}
