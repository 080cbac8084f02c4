using System;
using System.Linq;
using P2p;
using UnityEngine;
using Xunit;

// The rules a local battle rests on, in a VersusFree battle where nobody presses a key.
public class BattleRulesTests
{
    /// <summary>
    /// Canonical indices 0 and 2 are each side's first fighter; 1 and 3 are the second ones.
    /// </summary>
    static garterexPawn Left => p2pNetEntityManager.GetPawnByCanonicalIndex(0);
    static garterexPawn Right => p2pNetEntityManager.GetPawnByCanonicalIndex(2);

    static void Fight()
    {
        TestGame.StartVersusFree();
        Assert.True(Right.IsBattleAlive);
    }

    // What a hit or a skill does inside the world server's step: events are taken only while it runs.
    static void InStep(Action action)
    {
        garterexEventManager.Instance.Lock = false;
        action();
        garterexEventManager.Instance.Lock = true;
        // Three frames let the step apply; then any moment it set off is waited out, at most 60
        // steps of 5 frames.
        Engine.RunFrames(3);
        for (int i = 0; i < 60 && garterexMomentDirector.Instance.InMoment; i++) Engine.RunFrames(5);
    }

    static void Hurt(garterexPawn pawn, ChangeType type, int damage)
    {
        InStep(() => pawn.GetChange(type, damage, pawn.GetCenter(), Vector2.right));
    }

    [Fact]
    public void DamageFollowsSpeedAndComboProtectionSoftensRepeatedBigHits()
    {
        float ratio;
        // Damage grows faster than speed: from 5 to 20 (four times) it goes 1000 to 1187, from 20
        // to 40 (twice) 1187 to 2500.
        Assert.Equal(1000, garterexPawn.VelocityToDamage(5f, out ratio));
        Assert.Equal(1187, garterexPawn.VelocityToDamage(20f, out ratio));
        Assert.Equal(2500, garterexPawn.VelocityToDamage(40f, out ratio));

        Fight();
        int hp = Right.CurrentHp;
        Hurt(Right, ChangeType.BigHurt, 1000);
        int first = hp - Right.CurrentHp;
        hp = Right.CurrentHp;
        Hurt(Right, ChangeType.BigHurt, 1000);
        int second = hp - Right.CurrentHp;
        Assert.Equal(1000, first);
        // The second big hit of the same size lands softened: at least half, never the full 1000.
        Assert.InRange(second, 500, 999);
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Fact]
    public void BuffsReplaceTheirLikeAndExpireAndPropsComeAndGo()
    {
        Fight();
        InStep(() => Right.AddBuff(BuffType.IgnoreWeaponBigHurt, 0.5f));
        InStep(() => Right.AddBuff(BuffType.IgnoreWeaponBigHurt, 1f));
        Assert.True(Right.HasBuff(BuffType.IgnoreWeaponBigHurt));
        // Adding a buff of a type already held replaces it, so only one entry is left.
        Assert.Single(Right.BuffComp.BuffDic);
        int hp = Right.CurrentHp;
        Hurt(Right, ChangeType.WeaponBigHurt, 1000);
        // The buff takes the whole weapon hit: no hit points lost.
        Assert.Equal(hp, Right.CurrentHp);
        Engine.RunFrames(70);
        Assert.False(Right.HasBuff(BuffType.IgnoreWeaponBigHurt));

        // While Swim lasts the fighter's UI follows its fish; when it ends, the fighter again.
        InStep(() => Right.AddBuff(BuffType.Swim, 0.5f));
        // A reference check: while swimming, GetUiRenderers gives a different array from the
        // fighter's own renderers.
        Assert.NotSame(Right.Presentation.AllRenderer, Right.GetUiRenderers());
        Engine.RunFrames(40);
        Assert.False(Right.HasBuff(BuffType.Swim));
        Assert.Same(Right.Presentation.AllRenderer, Right.GetUiRenderers());

        InStep(() => Left.CreateProp(PropType.HalfWhite, Left.GetCenter(), 0f, new garterexProp_Half.CreateDataStruct { StartVelocity = Vector2.right }));
        Engine.RunFrames(60);
        // After 60 frames the prop is still there; after 360 more it is gone on its own.
        Assert.Single(Left.PropComp.PropDic);
        Engine.RunFrames(360);
        Assert.Empty(Left.PropComp.PropDic);
        Assert.Equal(0, Engine.ExceptionCount);
    }

    // A fighter's state as the world server sends it to a client: captured, written and read back.
    static PawnSnapshot Sent(garterexPawn pawn)
    {
        var packet = new BytePacket();
        PawnSnapshot.Capture(pawn).Write(packet);
        // Read back from a fresh packet of the written bytes, so anything Write leaves out comes
        // back lost.
        var snapshot = default(PawnSnapshot);
        snapshot.Read(new BytePacket(packet.ToArray()));
        return snapshot;
    }

    // What applying it does to the fighter's buffs and props: each one still there goes back to the state sent.
    static void Rewind(garterexPawn pawn, PawnSnapshot snapshot)
    {
        pawn.BuffComp.Rewind(snapshot.BuffList);
        pawn.PropComp.Rewind(snapshot.PropList);
    }

    static void RunUntilHurt(garterexPawn pawn)
    {
        int hp = pawn.CurrentHp;
        // At most 300 single frames for the hit to land, then any moment it started is waited out.
        for (int i = 0; i < 300 && pawn.CurrentHp == hp; i++) Engine.RunFrames(1);
        Assert.True(pawn.CurrentHp < hp);
        for (int i = 0; i < 60 && garterexMomentDirector.Instance.InMoment; i++) Engine.RunFrames(5);
    }

    [Fact]
    public void ASnapshotBringsBackTheUltCountsAndTheGhostsCourseAndHits()
    {
        // Left picks HuangLaoBing (1) and ZhaoLaoDing (0), right DuZi (5) and ChongBeiLou (4).
        TestGame.StartMode(0, new[] { KeyCode.D }, new[] { KeyCode.F, KeyCode.Home }, new[] { KeyCode.A, KeyCode.LeftArrow }, new[] { KeyCode.F, KeyCode.Home });
        // Order is left first and second, then right first and second.
        Assert.Equal(new[] { 1, 0, 5, 4 }, TestGame.BattlePawnTypes());

        // The ults that count their shots (the bow's five arrows, two big flies) show the count sent.
        InStep(() => { Left.AddBuff(BuffType.BowAdvance, 8f); Right.AddBuff(BuffType.FliesAdvance, 8f); });
        // Captured before the shots below, so these snapshots still hold the full counts.
        PawnSnapshot left = Sent(Left), right = Sent(Right);
        InStep(() =>
        {
            // One arrow and one big fly: the counts drop from 5 to 4 and from 2 to 1.
            Left.CreateProp(PropType.Arrow, Left.GetCenter() + Vector2.up * 3f, 90f, new garterexProp_Arrow.CreateDataStruct { _Velocity = Vector2.up });
            Right.CreateProp(PropType.FliesBig, Right.GetCenter() + Vector2.up * 3f, 0f, null);
        });
        Assert.Equal(4, Left.CurrentUltEffectTier);
        Assert.Equal(1, Right.CurrentUltEffectTier);
        Rewind(Left, left);
        Rewind(Right, right);
        // Rewinding to the snapshots brings back 5 and 2.
        Assert.Equal(5, Left.CurrentUltEffectTier);
        Assert.Equal(2, Right.CurrentUltEffectTier);

        // A ghost of the left's hits the right once; sent back to before the hit, it hits again.
        InStep(() => Left.CreateProp(PropType.Ghost, Right.GetCenter() + new Vector2(-2f, 0f), 0f, null));
        var ghost = Left.PropComp.PropDic.Values.Single(p => p.PropTypeId == (int)PropType.Ghost);
        left = Sent(Left);
        // Taken right after the snapshot, so this is where the rewind must put the ghost back.
        Vector2 start = ghost.transform.position;
        RunUntilHurt(Right);
        Rewind(Left, left);
        Assert.Equal(start, (Vector2)ghost.transform.position);
        // A second hit proves the rewind also forgot that the ghost had already struck.
        RunUntilHurt(Right);

        // GhostBack turns the ghost into one flying home, headed for its fighter.
        InStep(() => { Left.AddBuff(BuffType.GhostCounter, 8f); Left.AddBuff(BuffType.GhostBack, 8f); });
        var back = Left.PropComp.PropDic.Values.Single(p => p.PropTypeId == (int)PropType.BackGhost);
        // A positive dot product means the ghost faces towards its fighter.
        Assert.True(Vector2.Dot(back.transform.right, Left.GetCenter() - (Vector2)back.transform.position) > 0f);
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Fact]
    public void AFighterAtZeroHpDiesAndTheSecondComesIn()
    {
        Fight();
        // Index 3 is the right's second fighter, out of the battle until the first one dies.
        var second = p2pNetEntityManager.GetPawnByCanonicalIndex(3);
        Assert.False(second.IsBattleAlive);
        // Hit points plus shield: exactly a killing blow.
        Hurt(Right, ChangeType.BigHurt, Right.CurrentHp + Right.CurrentShield);
        Engine.RunFrames(600);
        Assert.False(Right.IsBattleAlive);
        Assert.True(second.IsBattleAlive);
        Assert.Equal(garterexPlayer.State.SecondPawnFight, garterexGame.PlayerRight.CurrentState);
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Fact]
    public void AtNightTheWanGodStrikesTheFighterOutsideItsCircle()
    {
        Fight();
        var god = p2pNetEntityManager.GetWanGod();
        Assert.Equal(garterexWanGod.State.Day, god.CurrentState);
        // Puts the timer at 1798 (120 * 15 - 2), so the change to PubgDown asserted next falls
        // within the 130 frames run.
        god.FrameTimer = 120 * 15 - 2;
        Engine.RunFrames(130);
        Assert.Equal(garterexWanGod.State.PubgDown, god.CurrentState);
        int hp = Right.CurrentHp, leftHp = Left.CurrentHp;
        // At most 200 steps of 10 frames (2000 frames) for the strike to end.
        for (int i = 0; i < 200 && god.CurrentState == garterexWanGod.State.PubgDown; i++) Engine.RunFrames(10);
        Engine.RunFrames(5);
        Assert.Equal(garterexWanGod.State.FadeInDay, god.CurrentState);
        Assert.True(Right.CurrentHp < hp);
        // The left fighter takes nothing, unlike the right.
        Assert.Equal(leftHp, Left.CurrentHp);
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Fact]
    public void DuZisUltBoomHurtsAndPoisonsTheRivalInItsReach()
    {
        Fight();
        // 0.77 units to the left fighter's right, close enough for the boom to reach it.
        Right.Rigidbody.position = Left.Rigidbody.position + new Vector2(0.77f, 0f);
        // A full ult bar, so End sets off the ult.
        Right.NumericalComp.CurrentUlt = Right.NumericalComp.MaxUlt;
        int hp = Left.CurrentHp;
        TestGame.Press(200, KeyCode.End); // the ult moment, then the boom
        Assert.True(Left.CurrentHp < hp);
        Assert.True(Left.HasBuff(BuffType.PoisonRed));
        Assert.Equal(0, Engine.ExceptionCount);
    }
}
