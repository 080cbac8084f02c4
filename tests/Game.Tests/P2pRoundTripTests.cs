/*
 * Checks that network messages and snapshot custom data come back unchanged after being written to
 * bytes and read again. Whole messages go through Utility.ToBytes and FromBytes in RoundTrip, and
 * bare custom data goes through WriteTo and ReadFrom on a BytePacket. Fill gives fields
 * non-default values by reflection, and AssertDeepEqual walks the original and the decoded copy
 * side by side. Both reach fields through Fields. The first two tests run every check twice, once
 * with each bool flipped, so a bool read from the wrong place fails in at least one pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using P2p;
using UnityEngine;
using Xunit;

public class P2pRoundTripTests
{
    /// <summary>
    /// The same 7 is set on the message before encoding and passed to FromBytes, and the decoded
    /// message must report it back. The decoded type must equal T before the cast is made.
    /// </summary>
    static T RoundTrip<T>(T message) where T : Message
    {
        Type type;
        message.RaiseBy = 7UL;
        var back = Utility.FromBytes(Utility.ToBytes<T>(message), 7UL, out type);
        Assert.Equal(typeof(T), type);
        Assert.Equal(7UL, back.RaiseBy);
        return (T)back;
    }

    // Each field is written with a value other than its default, in two passes with every bool the other way round.
    static readonly bool[] Passes = { false, true };

    /// <summary>
    /// Fill changes the message in place, so the filled original is the expected side of the
    /// comparison. The type name prefixes every failure path.
    /// </summary>
    static void ReadsBackEqual<T>(T message, bool invert) where T : Message
    {
        Fill(message, 0, invert);
        AssertDeepEqual(message, RoundTrip(message), typeof(T).Name);
    }

    /// <summary>
    /// A fresh instance of the same runtime type is made with Activator.CreateInstance, so each
    /// tested type needs a public parameterless constructor or must be a struct. An
    /// InvalidOperationException from ReadFrom is rethrown with the path, which names the failing
    /// type.
    /// </summary>
    static void ReadsBackEqual(ISnapshotCustomData data, string path)
    {
        var packet = new BytePacket();
        data.WriteTo(packet);
        var back = (ISnapshotCustomData)Activator.CreateInstance(data.GetType());
        try { back.ReadFrom(new BytePacket(packet.ToArray())); }
        catch (InvalidOperationException e) { throw new Exception(path, e); }
        AssertDeepEqual(data, back, path);
    }

    [Fact]
    public void InputAndHandshakeMessagesReadBackEqual()
    {
        foreach (var invert in Passes)
        {
            ReadsBackEqual(new HelloMessage(), invert);
            ReadsBackEqual(new HelloBackMessage(), invert);
            ReadsBackEqual(new SelectSetupMessage(), invert);
            ReadsBackEqual(new SelectSetupMessageAck(), invert);
            ReadsBackEqual(new BattleSetupMessageAck(), invert);
            ReadsBackEqual(new SelectorInputMessage(), invert);
            ReadsBackEqual(new PawnInputMessage(), invert);
            ReadsBackEqual(new PlayerStateChangeMessage(), invert);
            ReadsBackEqual(new PlayerStateChangeMessageAck(), invert);
        }
    }

    [Fact]
    public void EveryCustomDataReadsBackWhatWasWritten()
    {
        // Types holding a field declared as ISnapshotCustomData are left out because Fill leaves
        // interface fields null. The prop create and change data below are filled by hand instead.
        var types = typeof(garterexPawn).Assembly.GetTypes()
            .Where(t => typeof(ISnapshotCustomData).IsAssignableFrom(t) && !t.IsInterface && !t.IsAbstract)
            .Where(t => !Fields(t).Any(f => f.FieldType == typeof(ISnapshotCustomData))).ToList();
        // A floor on the count makes a broken filter fail instead of passing over an empty list.
        Assert.True(types.Count > 40);
        foreach (var invert in Passes)
        {
            foreach (var type in types) ReadsBackEqual((ISnapshotCustomData)Fill(Activator.CreateInstance(type), 0, invert), type.FullName);

            // A prop's create and change events carry the data the game makes for its prop type.
            var create = (CreatePropData)Fill(new CreatePropData(), 0, invert);
            // Fill would leave type as a small int from its cycle. Setting it after Fill makes the
            // type agree with the sync data built for HalfWhite.
            create.type = (int)PropType.HalfWhite;
            create.syncData = (ISnapshotCustomData)Fill(StaticPropData.GetCreateData(PropType.HalfWhite), 0, invert);
            ReadsBackEqual(create, "CreatePropData");
            var change = (ChangePropData)Fill(new ChangePropData(), 0, invert);
            change.type = (int)PropType.HalfWhite;
            change.syncData = (ISnapshotCustomData)Fill(StaticPropData.GetChangeData(PropType.HalfWhite), 0, invert);
            ReadsBackEqual(change, "ChangePropData");
        }
    }

    [Fact]
    public void WorldSetupAndEventMessagesReadBackEqual()
    {
        // The flags are set so the optional parts of the snapshot (alive state, props, random
        // index) are filled and round-tripped.
        var alive = new PawnSnapshot { LeftOrRight = true, InstanceId = 2, IsBattleAlive = true, IsBattleAliveOrDead = true, HasPropList = true, HasRandomIndex = true, RandomIndex = 17 };
        alive.AliveSnapshot = (PawnAliveSnapshot)Fill(new PawnAliveSnapshot(), 0);
        // A negative HP, unlike the small positive ints Fill gives, checks that the sign survives.
        alive.AliveSnapshot.HP = -250;
        alive.Weapon = (PawnWeaponSnapshot)Fill(new PawnWeaponSnapshot(), 0);
        alive.BuffList.BuffList = new List<BuffSnapshot> { new BuffSnapshot { Type = (int)BuffType.Bow, Data = (ISnapshotCustomData)Fill(new garterexBuff_Bow.SyncDataStruct(), 0) } };
        alive.PropList.PropList = new List<PropSnapshot> { new PropSnapshot { ID = 300, Type = (int)PropType.Arrow, Data = (ISnapshotCustomData)Fill(new garterexProp_Arrow.SyncDataStruct(), 0) } };
        // pawn2 sets only InstanceId, so a snapshot with every flag false is round-tripped as
        // well.
        var world = new BattleWorldMessage { frameIndex = 4321, pawn1 = alive, pawn2 = new PawnSnapshot { InstanceId = 3 },
            wanGod = new WanGodSnapshot { CurrentFrameTimerCounter = 1500, CurrentState = garterexWanGod.State.PubgDown } };
        AssertDeepEqual(world, RoundTrip(world), "BattleWorldMessage");

        var setup = new BattleSetupMessage { p1PawnCD = new garterexPawn.CreateData(0, 5, true, 2), p2PawnCD = new garterexPawn.CreateData(2, 11, false, 1),
            p1ControlPawnCD = new garterexPawn.CreateData(1, 0, false, 0), p2ControlPawnCD = new garterexPawn.CreateData(3, 17, true, 3) };
        AssertDeepEqual(setup, RoundTrip(setup), "BattleSetupMessage");

        var events = new EventManagerMessage { snapshot = new EventManagerSnapshot {
            SelectorEvents = new List<SelectorEvent> { new SelectorEvent { IsP1 = true, Type = SelectorEventType.Pick, SelectType = 2, Index = -1 } },
            PawnEvents = new List<PawnEvent> {
                new PawnEvent { PawnID = 1, Type = PawnEventType.AddBuff, CustomData = new AddBuffData { type = (int)BuffType.Damage, SourceInstanceID = 3,
                    syncData = (ISnapshotCustomData)Fill(new garterexBuff_Damage.CreateDataStruct(), 0) } },
                new PawnEvent { PawnID = 2, Type = PawnEventType.SmallHurt, CustomData = (ISnapshotCustomData)Fill(new ValueChangeDirected(), 0) } },
            WanGodEvents = new List<WanGodEvent> { new WanGodEvent { Type = WanGodEventType.Attack, PawnID = 2 } } } };
        // Only the snapshot is compared, not the whole message.
        AssertDeepEqual(events.snapshot, RoundTrip(events).snapshot, "EventManagerSnapshot");
    }

    // Distinct small values field by field, none a default, in ranges every encoder takes; invert turns every bool.
    static object Fill(object target, int depth, bool invert = false)
    {
        // i counts every field, including those left unset, so a value depends on the field's
        // position. Ints cycle 2, 3, 1 for i = 1, 2, 3, and the float for i = 2 is 2.5.
        int i = 0;
        foreach (var f in Fields(target.GetType()))
        {
            i++;
            var t = f.FieldType;
            object v = null;
            // Odd i gives true and even i gives false, and invert swaps both. Enums take their
            // second declared value when there is one. Non-primitive structs are filled
            // recursively up to depth 3. Other primitives such as long or byte, strings, lists and
            // classes keep whatever the constructor gave them.
            if (t == typeof(int)) v = i % 3 + 1;
            else if (t == typeof(bool)) v = (i % 2 == 1) != invert;
            else if (t == typeof(float)) v = 0.5f + i;
            else if (t == typeof(Vector2)) v = new Vector2(0.25f + i, -0.5f - i);
            else if (t.IsEnum) v = Enum.GetValues(t).GetValue(Math.Min(1, Enum.GetValues(t).Length - 1));
            else if (t.IsValueType && depth < 3 && !t.IsPrimitive) v = Fill(Activator.CreateInstance(t), depth + 1, invert);
            // v stays null for unsupported types, so those fields keep their constructed value.
            if (v != null) f.SetValue(target, v);
        }
        return target;
    }

    static FieldInfo[] Fields(Type t)
    {
        // Only fields declared on t are returned among private ones; private fields of a base
        // class are not included.
        return t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
    }

    static void AssertDeepEqual(object expected, object actual, string path)
    {
        // Two nulls match, but a single null fails.
        if (expected == null || actual == null) { Assert.True(expected == actual, path + ": one side null"); return; }
        var t = expected.GetType();
        Assert.True(t == actual.GetType(), path + ": type " + t + " vs " + actual.GetType());
        // Primitives, enums, strings and every type from the assembly that holds Vector2 are
        // leaves, compared with Equals. This compares floats exactly.
        if (t.IsPrimitive || t.IsEnum || expected is string || t.Assembly == typeof(Vector2).Assembly)
        {
            Assert.True(expected.Equals(actual), path + ": " + expected + " vs " + actual);
            return;
        }
        // Arrays and lists are both IList. Counts must match first, and then each element is
        // compared with its index added to the path.
        if (expected is System.Collections.IList list)
        {
            var other = (System.Collections.IList)actual;
            Assert.True(list.Count == other.Count, path + ": count");
            for (int i = 0; i < list.Count; i++) AssertDeepEqual(list[i], other[i], path + "[" + i + "]");
            return;
        }
        // Any other object is compared field by field, recursively.
        foreach (var f in Fields(t)) AssertDeepEqual(f.GetValue(expected), f.GetValue(actual), path + "." + f.Name);
    }
}
