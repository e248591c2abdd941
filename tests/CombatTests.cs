/*
 * Drives battles through the Game helper and checks the hero's shots, each skill's effect, and how
 * enemies move, strike and hurt the hero. Each test starts with Fight. Fight restarts the seeded
 * world and begins a run. It then narrows the enemy prefab list to one kind, picks a skill or
 * cancels the offer, and places the two spawned enemies with the given hp. The checks then advance
 * the engine frame by frame, mostly through Until, and read projectiles, hp, states and positions.
 * Each test ends with Game.NoErrors, so any script exception fails it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>Job 5 (the hero's attack and each skill) and job 6 (enemies and the hero being hit).</summary>
public class CombatTests
{
    static UnitHero Hero => BattleScene.Hero;

    /// <summary>A run whose first stage (2 enemies) has only the given kind, picked with the skill
    /// (its button shown) or Cancel; the enemies are then put at x1, x2 with the given hp.</summary>
    static List<UnitEntity> Fight(string kind, float x1, float x2, string skill = null, int hp = 1000)
    {
        // Start runs without keepSave, so the prefs file is deleted and the random seed is 1 for
        // every fight.
        Game.Start();
        Game.StartRun();
        var b = MNBattle.instance;
        // The filter must run before the pick below, because the stage's enemies only appear in
        // _enemyList once the offer is closed.
        b._enemyPrefabs = b._enemyPrefabs.FindAll(p => p.name == kind);
        // The named skill's button is activated so that the click can find it, whatever the seeded
        // offer drew.
        if (skill != null)
            BattleScene.Canvas.transform.Find("SkillPanel/" + skill).gameObject.SetActive(true);
        // The click closes the offer and starts stage 1. Do fails the test if the host reports a
        // problem with it.
        Game.Do("click " + (skill ?? "Cancel"));
        // ToList copies the list, so the returned units stay reachable even if the battle's own
        // list changes as they die.
        var e = b._enemyList.ToList();
        // e[0] is whichever enemy comes first in _enemyList. Both enemies are placed on the ground
        // line.
        e[0].transform.position = new Vector3(x1, Util.GROUND_POS_Y);
        e[1].transform.position = new Vector3(x2, Util.GROUND_POS_Y);
        foreach (var u in e)
            u._hp = u._maxHp = hp;
        return e;
    }

    /// <summary>
    /// Steps one frame at a time until done holds or frames steps have passed, then tests done once
    /// more. A condition met on the last frame still counts, and frames 0 checks once without
    /// waiting.
    /// </summary>
    static bool Until(Func<bool> done, int frames)
    {
        for (int i = 0; i < frames && !done(); i++)
            Game.Wait(1);
        return done();
    }

    /// <summary>
    /// Every active AssassinProjectile in the scene. An empty array means none is in flight.
    /// </summary>
    static AssassinProjectile[] Shots() => Object.FindObjectsOfType<AssassinProjectile>();

        [Fact]
    public void StandingStillTheHeroShootsTheNearestEnemyAndMovingHeDoesNot()
    {
        // Both goblins are left of the hero, at -2 and -3.5. He must face left (direction -1) and
        // hit the nearer one first.
        var e = Fight("Goblin", -2, -3.5f);
        Assert.True(Until(() => Shots().Length > 0, 30));
        Assert.Equal(-1, Hero.GetDirection());
        // Without Spear the shot is gone at its first hit: the goblin behind is untouched.
        Assert.True(Until(() => Shots().Length == 0, 20));
        Assert.Equal(990, e[0].GetHp());
        Assert.Equal(1000, e[1].GetHp());

        // Holding D for 40 frames walks him past x 1.5. The summed hp of 1990 shows that nothing
        // else landed while he moved.
        Game.Do("key D 40");
        Assert.Equal(eState.Move, Hero.GetState());
        Assert.True(Hero.GetPosition().x > 1.5f);
        Assert.Equal(1990, e[0].GetHp() + e[1].GetHp());
        Game.NoErrors();
    }

    [Fact]
    public void SpearShotGoesThroughEveryEnemyInLine()
    {
        // Both goblins are ahead on the right. With Spear, one shot takes 10 from each, 990
        // apiece, and a single shot is still alive afterwards.
        var e = Fight("Goblin", 2, 3.5f, "Spear");
        Assert.True(Until(() => Shots().Length > 0, 30));
        Game.Wait(20);
        Assert.Equal(990, e[0].GetHp());
        Assert.Equal(990, e[1].GetHp());
        Assert.Single(Shots());
        Game.NoErrors();
    }

    [Fact]
    public void MultiFiresThreeShotsStraightUpAndDown()
    {
        Fight("Goblin", 3, 4, "Multi");
        Assert.True(Until(() => Shots().Length > 0, 30));
        var s = Shots();
        Assert.Equal(3, s.Length);
        // Index i in s always refers to the same shot, so start[i] pairs each shot with its own
        // first position.
        var start = s.Select(p => p.transform.position).ToArray();
        Game.Wait(3);
        Assert.All(s.Select((p, i) => p.transform.position.x - start[i].x), dx => Assert.True(dx > 0.3f));
        // Sorted vertical moves after 3 frames: one below -0.1, one within 0.001 of zero, and one
        // above 0.1. That is one shot angled down, one level and one up.
        var dy = s.Select((p, i) => p.transform.position.y - start[i].y).OrderBy(d => d).ToArray();
        Assert.True(dy[0] < -0.1f && Math.Abs(dy[1]) < 0.001f && dy[2] > 0.1f, string.Join(" ", dy));
        Game.NoErrors();
    }

    [Fact]
    public void GuideAddsAShotThatHomesOnTheNearestEnemy()
    {
        var e = Fight("Goblin", 3, 4, "Guide");
        Assert.True(Until(() => Shots().Length > 0, 30));
        // Two shots appear together: the plain one and the guided one.
        Assert.Equal(2, Shots().Length);
        Game.Wait(15);
        // The guided shot first swings back behind the hero, then flies at the nearest goblin.
        var guide = Shots().Single(p => p.transform.position.x < Hero.GetPosition().x).gameObject;
        int hp = 0;
        var last = guide.transform.position;
        // The loop stops on the frame the guided shot is deactivated, or after 60 frames. So hp
        // and last hold the values from just before its hit.
        for (int f = 0; f < 60 && guide.activeSelf; f++)
        {
            hp = e[0].GetHp();
            last = guide.transform.position;
            Game.Wait(1);
        }
        Assert.False(guide.activeSelf);
        // The goblin lost exactly 10 in that final frame, one hit from the guided shot.
        Assert.Equal(hp - 10, e[0].GetHp());
        Assert.True(Vector2.Distance(last, e[0].GetPosition() + new Vector3(0, 0.7f)) < 1f);
        Game.NoErrors();
    }

    [Fact]
    public void LoopShotsCircleTheHeroAndHitWhileHeDoesNotShoot()
    {
        // The hero is moved to -12, with the goblins 1.4 and 1.8 to his right, inside the loops'
        // reach of about 3.
        var e = Fight("Goblin", -10.6f, -10.2f, "Loop");
        Hero.transform.position = new Vector3(-12, Util.GROUND_POS_Y);
        var loops = Enumerable.Range(0, 3).Select(i => Hero.transform.Find("LoopRoot/Loop" + i)).ToArray();
        // Walking against the left edge, the hero stays put and never shoots.
        Engine.SetKey(KeyCode.A, true);
        // lo and hi start at 0, so each ends as that loop's furthest left and right offset from
        // the hero. They are sampled only after frame 60.
        var lo = new float[3];
        var hi = new float[3];
        for (int f = 0; f < 150; f++)
        {
            Game.Wait(1);
            // No shot may exist on any frame, so any damage to the goblins can only come from the
            // loops.
            Assert.Empty(Shots());
            for (int i = 0; i < 3 && f > 60; i++)
            {
                Assert.True(loops[i].gameObject.activeSelf);
                float dx = loops[i].position.x - Hero.GetPosition().x;
                lo[i] = Math.Min(lo[i], dx);
                hi[i] = Math.Max(hi[i], dx);
            }
        }
        Engine.SetKey(KeyCode.A, false);
        // Each goes round the hero, out to 3 on either side.
        Assert.All(lo, v => Assert.InRange(v, -3.2f, -2.5f));
        Assert.All(hi, v => Assert.InRange(v, 2.5f, 3.2f));
        Assert.True(e[0].GetHp() < 1000 && e[1].GetHp() < 1000);
        Game.NoErrors();
    }

    [Fact]
    public void MoveAttackKeepsShootingWhileMoving()
    {
        var e = Fight("Goblin", 4, 4.5f, "MoveAttack");
        Engine.SetKey(KeyCode.D, true);
        // Counts frames on which at least one shot is alive while D is held.
        int shotFrames = 0;
        for (int f = 0; f < 40; f++)
        {
            Game.Wait(1);
            shotFrames += Shots().Length > 0 ? 1 : 0;
        }
        Engine.SetKey(KeyCode.D, false);
        // After 40 frames his state reads Attack, and x past 1 shows he still walked.
        Assert.Equal(eState.Attack, Hero.GetState());
        Assert.True(Hero.GetPosition().x > 1f);
        Assert.True(shotFrames > 0);
        Assert.True(e[0].GetHp() < 1000);
        Game.NoErrors();
    }

    [Fact]
    public void CopySkeletonAppearsAndItsAttackDealsHalfDamageInGrey()
    {
        var e = Fight("Goblin", 3, 4, "Copy");
        var copy = Hero.transform.Find("CopySpine");
        Assert.True(copy.gameObject.activeSelf);
        // The copy sits 2 behind the hero, at x -2.
        Assert.Equal(-2f, copy.position.x, 2);
        // Looks for a -5 damage text, half of a 10-damage shot, whose red channel is below 0.5.
        Assert.True(Until(() => Object.FindObjectsOfType<DamageText>().Any(d =>
            d._textDamage.text.Trim() == "-5" && d._textDamage.color.r < 0.5f), 90));
        // A remainder of 5 means an odd number of 5-damage hits mixed with 10s. For example, 1000
        // - 10 - 5 = 985.
        Assert.Equal(5, e[0].GetHp() % 10);
        Game.NoErrors();
    }

    [Fact]
    public void MeleeEnemiesChaseTheHeroOrJumpAtHim()
    {
        // One goblin is 11 away, too far to jump, and the other is 7 away, inside the 5 to 9 band.
        var e = Fight("Goblin", 11, -7);
        Game.Wait(55);
        // Far off it walks; 5 to 9 away it leaps onto the hero and the landing hurts him.
        Assert.Equal(eState.Move, e[0].GetState());
        Assert.InRange(e[0].GetPosition().x, 9.2f, 10f);
        Assert.InRange(e[1].GetPosition().x, -1.5f, 0f);
        // The landing alone takes 5 of the hero's 100.
        Assert.Equal(95, Hero.GetHp());
        Game.NoErrors();
    }

    [Fact]
    public void HitHeroIsStunnedThenBlinksInvulnerableAndDiesIntoTheContinuePopup()
    {
        Fight("Goblin", 1, 1);
        var swings = MGSound.instance._audioSource.playedClips;
        Assert.True(Until(() => Hero.GetHp() < 100, 40));
        // Both goblins struck together: one hit counts.
        Assert.Equal(95, Hero.GetHp());
        Assert.Equal(eState.Stun, Hero.GetState());
        float t1 = Time.time;
        // The Count is read here and again after the second hurt. The difference counts the clips
        // played in between.
        int s1 = swings.Count;
        Assert.True(Until(() => Hero.GetState() != eState.Stun, 5));

        var block = new MaterialPropertyBlock();
        float blink = 0;
        Game.Wait(15);
        for (int f = 0; f < 20; f++)
        {
            Game.Wait(1);
            Hero._spine.GetComponent<MeshRenderer>().GetPropertyBlock(block);
            // Across frames 16 to 35 after the stun ends, the highest _FillAlpha read through the
            // property block must exceed 0.3.
            blink = Math.Max(blink, block.GetFloat(Shader.PropertyToID("_FillAlpha")));
        }
        Assert.True(blink > 0.3f);

        Assert.True(Until(() => Hero.GetHp() < 95, 90));
        // The second hurt lands at least 0.7 s after the first, and at least three clips played
        // meanwhile.
        Assert.True(Time.time - t1 >= 0.7f);
        Assert.True(swings.Count - s1 >= 3, "a swing inside the 0.7 s went unanswered");

        // With hp 5, the next 5-damage strike brings him to zero.
        Hero._hp = 5;
        Assert.True(Until(Hero.IsDeath, 90));
        Assert.Equal(eState.Death, Hero.GetState());
        // 40 frames let the continue popup reach full alpha.
        Game.Wait(40);
        Assert.True(Game.Shown("ContinuePopup") && Game.Shown("Lobby") && Game.Shown("Replay"));
        Assert.Equal(1f, BattleScene.Canvas._cgContinue.alpha);
        Game.NoErrors();
    }

    [Fact]
    public void DeathHunterDashesAndItAndTheTrollArcherShootArrowsThatHurt()
    {
        foreach (var kind in new[] { "DeathHunter", "TrollArcher" })
        {
            var e = Fight(kind, 4, -4.5f);
            bool arrow = false;
            float step = 0;
            for (int f = 0; f < 240; f++)
            {
                var x = e.Select(u => u.GetPosition().x).ToArray();
                Game.Wait(1);
                arrow |= Object.FindObjectsOfType<Projectile>().Any(p => p.name == kind + "Projectile");
                // step is the largest single-frame move of either enemy. At 60 frames a second, a
                // dash of 2 in 0.3 s is about 0.11 a frame, well above the walk's 0.02.
                step = Math.Max(step, e.Select((u, i) => Math.Abs(u.GetPosition().x - x[i])).Max());
            }
            Assert.True(arrow);
            // Each arrow takes 6, so the hero's total loss must be a whole multiple of 6.
            Assert.True(Hero.GetHp() < 100 && (100 - Hero.GetHp()) % 6 == 0, kind + " " + Hero.GetHp());
            // A walk is 0.02 a frame; the dash covers 2 in 0.3 s.
            Assert.True(kind == "DeathHunter" ? step > 0.08f : step < 0.05f, kind + " " + step);
            Game.NoErrors();
        }
    }

    /// <summary>The wyvern starts clear of its shooter's body, so it bursts on the ground, not on the shooter.</summary>
    [Fact]
    public void BeastHunterWyvernFallsOnTheHeroAndBurstsOnTheGround()
    {
        Fight("UnitBeastHunter", 4, -4.5f);
        float y = 0;
        // y stays 0 until an active FX_WyvernBoom is found. Its height must then be within 0.5 of
        // the ground.
        Assert.True(Until(() => (y = GameObject.Find("FX_WyvernBoom")?.transform.position.y ?? 0) != 0, 60));
        Assert.True(y < Util.GROUND_POS_Y + 0.5f, "burst at y " + y);
        // The wyvern takes 7, leaving 93 of 100.
        Assert.True(Until(() => Hero.GetHp() == 93, 60));
        Game.NoErrors();
    }

    [Fact]
    public void PoisonGoblinBurstsOnDeathAndHurtsTheHeroNearby()
    {
        // With hp 10, one 10-damage shot kills each goblin.
        var e = Fight("Goblin", 1, 1, hp: 10);
        // Their swings slowed so that only the burst can reach the hero.
        foreach (var u in e)
            u._attackSpeed = 0.05f;
        Assert.True(Until(() => e.All(u => u.IsDeath()), 40));
        Game.Wait(20);
        // The hero is still at 100 twenty frames after both deaths. Within the next 10 frames, the
        // burst takes 5.
        Assert.Equal(100, Hero.GetHp());
        Assert.True(Until(() => Hero.GetHp() < 100, 10));
        Assert.Equal(95, Hero.GetHp());
        Assert.True(Game.Shown("FX_Poison"));
        Game.NoErrors();
    }
}
