using System;

/// <summary>游戏类型【Enum】</summary>
public enum GameModeType
{
    /// <summary>未定义</summary>
    Undefined,
    /// <summary>街机单人</summary>
    Arcade,
    /// <summary>街机选择对手</summary>
    SingleChooseRival,
    /// <summary>街机随机挑战</summary>
    SingleRandomRival,
    /// <summary>双人自由</summary>
    VersusFree,
    /// <summary>双人禁选</summary>
    VersusBanPick,
    /// <summary>双人观战</summary>
    Watch,
    /// <summary>联机房主</summary>
    OnlineServer,
    /// <summary>联机客户端</summary>
    OnlineClient,
}
