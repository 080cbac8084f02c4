/*
 * Defines the peer-to-peer message payloads: a frame-stamped hello and its reply, an empty
 * select-setup request and its acknowledgement, selection-screen button input, and pawn control
 * input. Each class serializes itself into a shared BytePacket. ReadFrom must consume fields in
 * exactly the order WriteTo emits them, using the matching read call, or every later field in the
 * packet is misread. A new field therefore goes in at the same position in both methods.
 */
using System;
using P2p;
using UnityEngine;

public class HelloMessage : Message
{
    public int SentFrame;
    public override void ReadFrom(BytePacket packet)
    {
        this.SentFrame = packet.ReaduInt32int();
    }

    public override void WriteTo(BytePacket packet)
    {
        packet.WriteuInt32int(SentFrame);
    }
}

public class HelloBackMessage : Message
{
    public int SentFrame;
    public override void ReadFrom(BytePacket packet)
    {
        this.SentFrame = packet.ReaduInt32int();
    }

    public override void WriteTo(BytePacket packet)
    {
        packet.WriteuInt32int(this.SentFrame);
    }
}



/// <summary>
/// Carries no fields, so only the message type itself is transmitted; ReadFrom and WriteTo must
/// stay empty together.
/// </summary>
public class SelectSetupMessage : Message
{
    public override void ReadFrom(BytePacket packet)
    {
    }

    public override void WriteTo(BytePacket packet)
    {
    }
}

/// <summary>
/// Also empty, for the same reason; receiving the type alone is the whole content.
/// </summary>
public class SelectSetupMessageAck : Message
{
    public override void ReadFrom(BytePacket packet)
    {
    }

    public override void WriteTo(BytePacket packet)
    {
    }
}


/// <summary>
/// Wire order is the frame, the IsP1 flag, then nine button flags in the declared order; a reader
/// that skips or reorders one shifts all the rest.
/// </summary>
public class SelectorInputMessage : Message
{
    public int LocalFrame;
    public bool IsP1;
    public bool Up;
    public bool Down;
    public bool Left;
    public bool Right;
    public bool Confirm;
    public bool Cancel;
    public bool Ban;
    public bool Change;
    public bool Hold;

    public override void ReadFrom(BytePacket packet)
    {
        LocalFrame = packet.ReaduInt32int();
        IsP1 = packet.ReadBool();
        Up = packet.ReadBool();
        Down = packet.ReadBool();
        Left = packet.ReadBool();
        Right = packet.ReadBool();
        Confirm = packet.ReadBool();
        Cancel = packet.ReadBool();
        Ban = packet.ReadBool();
        Change = packet.ReadBool();
        Hold = packet.ReadBool();
    }

    public override void WriteTo(BytePacket packet)
    {
        packet.WriteuInt32int(LocalFrame);
        packet.WriteBool(IsP1);
        packet.WriteBool(Up);
        packet.WriteBool(Down);
        packet.WriteBool(Left);
        packet.WriteBool(Right);
        packet.WriteBool(Confirm);
        packet.WriteBool(Cancel);
        packet.WriteBool(Ban);
        packet.WriteBool(Change);
        packet.WriteBool(Hold);
    }
}

/// <summary>
/// Wire order is frame, pawn id, joystick, then the four action flags; PawnID uses the signed
/// 32-bit calls while LocalFrame uses the uInt32int pair.
/// </summary>
public class PawnInputMessage : Message
{
    public int LocalFrame;
    public int PawnID;
    public Vector2 Joystick;
    public bool Action0Down;
    public bool Action0Stay;
    public bool Action1Down;
    public bool Action1Stay;

    public override void ReadFrom(BytePacket packet)
    {
        LocalFrame = packet.ReaduInt32int();
        PawnID = packet.ReadInt32();
        Joystick = packet.ReadVector2();
        Action0Down = packet.ReadBool();
        Action0Stay = packet.ReadBool();
        Action1Down = packet.ReadBool();
        Action1Stay = packet.ReadBool();
    }

    public override void WriteTo(BytePacket packet)
    {
        packet.WriteuInt32int(LocalFrame);
        packet.WriteInt32(PawnID);
        packet.WriteVector2(Joystick);
        packet.WriteBool(Action0Down);
        packet.WriteBool(Action0Stay);
        packet.WriteBool(Action1Down);
        packet.WriteBool(Action1Stay);
    }
}
