/*
 * Pairs of writers and readers over a BytePacket: each Add* puts down the layout that the matching
 * Get* or Read* takes back, so both sides must call them in the same order. Sizes are fixed by the
 * ranges passed to WriteInt, plus a leading flag bit for the variable forms; the float and vector
 * forms write full 32-bit floats.
 */
using UnityEngine;

namespace P2p
{
    /// <summary>
    /// 快照用的编码: each Add* writes what the matching Get*/Read* reads back.
    /// </summary>
    public static class ExtensionMkII
    {
        /// <summary>
        /// A constant 32, the width of the full unsigned fields.
        /// </summary>
        public static int GetbitCntByuInt32()
        {
            return 32;
        }

        /// <summary>
        /// Plain 32 bits, any int.
        /// </summary>
        public static void AddInt(BytePacket packet, int value) { packet.Write(value); }
        public static int GetInt(BytePacket packet) { return packet.ReadInt(); }

        /// <summary>
        /// 8 bits; values outside 0..255 are clamped.
        /// </summary>
        public static void AddIntOneByte(BytePacket packet, int value) { packet.WriteInt(value, 0, 255); }
        public static int GetIntOneByte(BytePacket packet) { return packet.ReadInt(0, 255); }

        /// <summary>
        /// Stored as value + 128 in 8 bits, so -128 becomes 0 and 127 becomes 255.
        /// </summary>
        public static void AddSignedIntOneByte(BytePacket packet, int value) { packet.WriteInt(value, -128, 127); }
        public static int GetSignedIntOneByte(BytePacket packet) { return packet.ReadInt(-128, 127); }

        public static void AddIntOneByteBestDefault0(BytePacket packet, int value)
        {
            // A flag bit, then 8 bits only when non-zero: 0 costs 1 bit, 7 costs 9. A negative
            // value sets the flag but is clamped to 0.
            packet.Write(value != 0);
            if (value != 0)
                packet.WriteInt(value, 0, 255);
        }
        public static int GetIntOneByteBestDefault0(BytePacket packet) { return packet.ReadBool() ? packet.ReadInt(0, 255) : 0; }

        /// <summary>
        /// 16 bits, clamped to 0..65535.
        /// </summary>
        public static void AddIntTwoByte(BytePacket packet, int value) { packet.WriteInt(value, 0, ushort.MaxValue); }
        public static int GetIntTwoByte(BytePacket packet) { return packet.ReadInt(0, ushort.MaxValue); }

        public static void AddIntTwoByteBestDefault0(BytePacket packet, int value)
        {
            packet.Write(value != 0);
            if (value != 0)
                packet.WriteInt(value, 0, ushort.MaxValue);
        }
        public static int GetIntTwoByteBestDefault0(BytePacket packet) { return packet.ReadBool() ? packet.ReadInt(0, ushort.MaxValue) : 0; }

        public static void AddOneByteOrTwoByte(BytePacket packet, int value)
        {
            // Flag true means 8 bits follow, false means 16. E.g. 200 takes 9 bits, 300 takes 17,
            // and anything above 65535 is clamped.
            packet.Write(value <= byte.MaxValue);
            if (value <= byte.MaxValue)
                packet.WriteInt(value, 0, byte.MaxValue);
            else
                packet.WriteInt(value, 0, ushort.MaxValue);
        }
        public static int GetOneByteOrTwoByte(BytePacket packet) { return packet.ReadBool() ? packet.ReadInt(0, byte.MaxValue) : packet.ReadInt(0, ushort.MaxValue); }

        public static void AddSignedVariableFP(BytePacket packet, int value) { packet.Write(value); }
        public static int GetSignedVariableFP(BytePacket packet) { return packet.ReadInt(); }

        public static void AddVariableInt(BytePacket packet, int value) { packet.Write(value); }
        public static int GetVariableInt(BytePacket packet) { return packet.ReadInt(); }

        /// <summary>
        /// 32 bits, with negatives written as 0.
        /// </summary>
        public static void AddCompactPositive(BytePacket packet, int value) { packet.WriteuInt32int(value); }
        public static int GetCompactPositive(BytePacket packet) { return packet.ReaduInt32int(); }

        /// <summary>
        /// 16 bits through WriteLength.
        /// </summary>
        public static void AddCount(BytePacket packet, int count) { packet.WriteLength(count); }
        public static int GetCount(BytePacket packet) { return packet.ReadLength(); }

        /// <summary>
        /// Ranged from 0 to StState.Down, so a value beyond Down is clamped to it.
        /// </summary>
        public static void AddStState(BytePacket packet, garterexPawn.StState state) { packet.WriteInt((int)state, 0, (int)garterexPawn.StState.Down); }
        public static garterexPawn.StState GetStState(BytePacket packet) { return (garterexPawn.StState)packet.ReadInt(0, (int)garterexPawn.StState.Down); }

        /// <summary>
        /// The full 32-bit float, with no rounding.
        /// </summary>
        public static void AddFloatNormalization(BytePacket packet, float value) { packet.Write(value); }
        public static float GetFloatNormalization(BytePacket packet) { return packet.ReadFloat(); }

        public static void AddFloatiFix16Flat(BytePacket packet, float value) { packet.Write(value); }
        public static float GetFloatiFix16Flat(BytePacket packet) { return packet.ReadFloat(); }

        /// <summary>
        /// Two 32-bit floats, x then y; the three Vector2 pairs share this layout.
        /// </summary>
        public static void AddDirectionInFP(BytePacket packet, Vector2 value) { packet.WriteVector2(value); }
        public static Vector2 ReadDirectionInFP(BytePacket packet) { return packet.ReadVector2(); }

        public static void AddVector2InFP(BytePacket packet, Vector2 value) { packet.WriteVector2(value); }
        public static Vector2 ReadVector2InFP(BytePacket packet) { return packet.ReadVector2(); }

        public static void AddFPVector2(BytePacket packet, Vector2 value) { packet.WriteVector2(value); }
        public static Vector2 ReadFPVector2(BytePacket packet) { return packet.ReadVector2(); }
    }
}
