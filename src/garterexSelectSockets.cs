using UnityEngine;

/// <summary>
/// Holds the scene anchors. Weapons and name boards each get a vertical and a horizontal socket, so
/// both can match the weapon's orientation.
/// </summary>
public class garterexSelectSockets : MonoBehaviour {
    public Transform[] PawnPosSocketArr;            // PawnPos      最外层，玩家角色的位置

    // 武器选择时，露出武器的名字
    public Transform PendingWeaponSocketVertical;          // PWSocket     等待选择的武器，竖武器 Socket
    public Transform PendingWeaponSocketHorizontal;          // PWSocket     等待选择的武器，横武器 Socket
    public Transform PendingNameBoardSocketVerticle;        // 武器名字     角色背后的升起的名字背板，竖武器 Socket
    public Transform PendingNameBoardSocketHorizontal;        // 武器名字     角色背后的升起的名字背板，横武器 Socket
    public Transform PendingSkillSocket;          // 特殊武器特效 Socket

    public Transform LockSocket;
    public Transform ReadySocket;
}
