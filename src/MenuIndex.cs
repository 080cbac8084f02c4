/// <summary>
/// Menu entries with implicit values 0 to 7 that match the TypeInt tags in their comments; _End
/// follows the last entry, so its value, 8, equals the number of entries.
/// </summary>
public enum MenuIndex
{
    /// <summary>类型为：Arcade【TypeInt_0】</summary>
    Arcade,
    /// <summary>类型为：Single【TypeInt_1】</summary>
    Single,
    /// <summary>类型为：VersusFree【TypeInt_2】</summary>
    VersusFree,
    /// <summary>类型为：VersusBanPick【TypeInt_3】</summary>
    VersusBanPick,
    /// <summary>类型为：Watch【TypeInt_4】</summary>
    Watch,
    /// <summary>类型为：InviteFriend【TypeInt_5】</summary>
    InviteFriend,
    /// <summary>类型为：AcceptInvitation【TypeInt_6】</summary>
    AcceptInvitation,
    /// <summary>类型为：QuickMatch【TypeInt_7】</summary>
    QuickMatch,
    _End
}
