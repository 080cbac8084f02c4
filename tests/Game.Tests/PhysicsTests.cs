using UnityEngine;
using Xunit;

public class PhysicsTests
{
    static void Hold(KeyCode key, int frames)
    {
        Input.Hold(key);
        Engine.RunFrames(frames);
        Input.Release(key);
    }

    [Fact]
    public void WeaponSwungIntoTheRivalsBodyHurtsIt()
    {
        // A local VersusFree battle, one fighter each on the field (each player picks two with the keys). P1's fighter
        // stands beside the rival, raises its weapon (W) and swings it down onto the rival's body (D): the world server's
        // Physics2D.Simulate raises the weapon's collision, garterexWeapon makes a big hurt, and PawnEventCallback takes HP.
        TestGame.StartVersusFree();
        var attacker = p2pNetEntityManager.GetPawnByCanonicalIndex(0);
        var rival = p2pNetEntityManager.GetPawnByCanonicalIndex(2);
        Assert.True(rival.IsBattleAlive);
        int hp = rival.CurrentHp;

        attacker.transform.position = rival.transform.position + Vector3.left * 1.7f;
        attacker.Weapon.transform.position = attacker.Hands.position;
        Hold(KeyCode.W, 30);
        Assert.Equal(hp, rival.CurrentHp);
        Hold(KeyCode.D, 30);

        Assert.Equal(1, attacker.AnalyticsComp.SendBigHurt);
        Assert.True(rival.CurrentHp < hp);
        Assert.Equal(0, Engine.ExceptionCount);
    }
}
