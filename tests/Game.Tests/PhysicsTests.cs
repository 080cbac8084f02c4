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
        TestGame.Boot();
        Engine.RunFrames(400);
        TestGame.Press(20, KeyCode.F);
        TestGame.Press(300, KeyCode.F);
        TestGame.Press(20, KeyCode.F, KeyCode.Home);
        TestGame.Press(20, KeyCode.A, KeyCode.LeftArrow);
        TestGame.Press(400, KeyCode.F, KeyCode.Home);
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

    [Fact]
    public void BodyRestingOnTheGroundStaysOnIt()
    {
        Engine.Reset();
        Physics2D.autoSimulation = true;
        new GameObject("Ground").AddComponent<BoxCollider2D>().size = new Vector2(20f, 2f); // top at y = 1
        var body = new GameObject("Body");
        body.transform.position = new Vector3(0f, 3f, 0f);
        var rb = body.AddComponent<Rigidbody2D>();
        body.AddComponent<CapsuleCollider2D>().size = new Vector2(0.5f, 0.75f);

        Engine.RunFrames(90);
        float y = body.transform.position.y;
        Assert.InRange(y, 1.35f, 1.38f);
        Engine.RunFrames(120);
        Assert.InRange(body.transform.position.y, y - 0.005f, y + 0.005f);
        Assert.InRange(rb.velocity.magnitude, 0f, 0.2f);
    }
}
