/// <summary>
/// Peer-to-peer send targets, each paired with reliable or unreliable delivery, valued 0 to 4 in
/// declaration order.
/// </summary>
public enum P2PSendTargetType
{
    /// <summary>对全体，可靠发送【Type_0】</summary>
    AllReliable,
    /// <summary>仅对服务器，不可靠发送【Type_1】</summary>
    OnlyServerUnreliable,
    /// <summary>对除了自己，可靠发送【Type_2】</summary>
    OtherReliable,
    TargetReliable,
    TargetUnreliable
}
