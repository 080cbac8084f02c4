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

        // 1.7 units to the left keeps the swing in reach of the rival's body without the two
        // fighters overlapping.
        attacker.transform.position = rival.transform.position + Vector3.left * 1.7f;
        attacker.Weapon.transform.position = attacker.Hands.position;
        Hold(KeyCode.W, 30);
        // Raising the weapon alone must not cost HP, so any loss after the swing comes from the
        // downward hit.
        Assert.Equal(hp, rival.CurrentHp);
        Hold(KeyCode.D, 30);

        Assert.Equal(1, attacker.AnalyticsComp.SendBigHurt);
        Assert.True(rival.CurrentHp < hp);
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Fact]
    public void AHitBackExplosionChargesOverTheGroundThenThrowsAPlainBodyAndGoesAway()
    {
        // A one-second charge at P1's fighter, who stands on the ground (a collider without a body) beside a plain crate
        // (a body without a fighter): the charge pushes the crate away, the blast throws it up, and the explosion goes
        // away two seconds later.
        TestGame.StartVersusFree();
        var owner = p2pNetEntityManager.GetPawnByCanonicalIndex(0);
        var crate = new GameObject("Crate");
        crate.AddComponent<Rigidbody2D>();
        crate.AddComponent<BoxCollider2D>();
        crate.transform.position = owner.transform.position + Vector3.left * 2f;
        var explosion = new GameObject("HitBackExplosion").AddComponent<garterexHitBackExplosion>();
        // One ParticleSystem serves both effect fields, so neither is left unset during the
        // charge.
        explosion.ChargingEffect = explosion.ChangeOverEffect = explosion.gameObject.AddComponent<ParticleSystem>();
        explosion.transform.position = owner.transform.position;

        explosion.Explode(1f, owner, true);
        Engine.RunFrames(55);
        // Sampled before the blast, so the next 25 frames must lift the crate over half a unit.
        float crateY = crate.transform.position.y;
        Engine.RunFrames(25);
        Assert.True(crate.transform.position.y > crateY + 0.5f);
        // That makes 210 frames in all, enough for the one-second charge plus the two seconds
        // before the explosion goes away.
        Engine.RunFrames(130);
        // Unity's overloaded equality makes a destroyed object compare equal to null.
        Assert.True(explosion == null);
        Assert.Equal(0, Engine.ExceptionCount);
    }
}
