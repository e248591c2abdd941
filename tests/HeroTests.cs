using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Job 4 (the hero moves and dashes) and the first commit's AttackRangeColl, Teleport and EndPos in play.</summary>
public class HeroTests
{
    static UnitHero Hero => BattleScene.Hero;
    static float X => Hero.GetPosition().x;
    static AttackRangeColl Range => Hero.transform.Find("Body/AttackRange").GetComponent<AttackRangeColl>();
    static UnitEntity Enemy(string name) => MNBattle.instance._enemyList.Single(e => e.name == name);

    /// <summary>A run with the skill offer left open, so no enemy is in the way.</summary>
    static void Run()
    {
        Game.Start();
        Game.StartRun();
    }

    [Fact]
    public void Hero_WalksWithKeysAndJoystick_AndStopsAtTheArenaBounds()
    {
        Run();
        Game.Do("key D 60");                      // 3 m/s for a second
        Assert.Equal(3f, X, 1);
        Assert.Equal(1, Hero.GetDirection());
        Game.Do("key A 120");
        Assert.Equal(-3f, X, 1);
        Assert.Equal(-1, Hero.GetDirection());

        Game.Do("stick 1");
        Game.Wait(60);
        Assert.Equal(0d, X, 0.1d);
        Assert.Equal(eState.Move, Hero.GetState());
        Game.Wait(300);                            // far past the right bound
        Assert.InRange(X, MNBattle.instance._endPosRight - 0.1f, MNBattle.instance._endPosRight);
        Game.Do("stick -1");
        Game.Wait(600);
        Assert.InRange(X, MNBattle.instance._endPosLeft, MNBattle.instance._endPosLeft + 0.1f);
        Game.Do("stick 0");
        Game.Wait(2);
        Assert.Equal(eState.Idle, Hero.GetState());   // let go: he stands
        Game.NoErrors();
    }

    [Fact]
    public void Hero_DashesForwardWithWOrTheButton_OnlyWhenCooledDown_AndNotPastTheBound()
    {
        Run();
        Game.Do("key W 1");
        Game.Wait(30);
        Assert.Equal(2.5f, X, 2);                  // facing right
        Game.Do("key W 1");                        // too soon: the cooldown is running
        Game.Wait(30);
        Assert.Equal(2.5f, X, 2);
        Game.Wait(60);
        Game.Do("key A 1");                        // turn left
        float x = X;
        Game.Do("click Dash");
        Game.Wait(30);
        Assert.Equal(x - 2.5f, X, 2);

        Game.Do("stick 1");
        Game.Wait(300);                            // at the right bound
        Game.Do("stick 0");
        Game.Do("key W 1");
        Game.Wait(30);
        Assert.InRange(X, MNBattle.instance._endPosRight - 0.1f, MNBattle.instance._endPosRight);
        Game.NoErrors();
    }

    [Fact]
    public void AttackRange_CollectsEnemiesThatComeIn_AndDropsThoseLeft()
    {
        Game.Start(seed: 17);                      // stage 1: a reaper near the hero, an archer beyond his reach
        Game.StartRun();
        Game.Do("click Cancel");
        Game.Wait(1);
        var targets = Range.GetTargetList();
        var archer = Enemy("TrollArcher");
        Assert.Equal(new[] { Enemy("UnitReaper") }, targets);  // not the archer, nor the hero himself
        Game.Wait(80);                             // the archer walks in
        Assert.Contains(archer, targets);
        Game.Do("key A 60");                       // the hero runs away from it
        Assert.DoesNotContain(archer, targets);
        Game.NoErrors();
    }

    /// <summary>A destroyed enemy's trigger exit comes while its components can still be read, so it leaves the list.</summary>
    [Fact]
    public void AttackRange_DropsAnEnemyKilledInside()
    {
        Game.Start(seed: 17);
        Game.StartRun();
        Game.Do("click Cancel");
        var reaper = Enemy("UnitReaper");
        Game.Wait(200);                            // shot dead, its death played, destroyed
        Assert.True(reaper == null);
        Assert.DoesNotContain(Range.GetTargetList(), t => t == null);
        Game.NoErrors();
    }

    [Fact]
    public void Reaper_TeleportsOntoTheHero_AndItsEndPosMarkGoesBackToThePool()
    {
        Game.Start(seed: 17);
        Game.StartRun();
        Game.Do("click Cancel");
        var reaper = Enemy("UnitReaper");
        var teleport = reaper.GetComponent<Teleport>();
        teleport._coolTime = teleport._coolTimeMax;   // its cooldown is up
        Game.Wait(1);
        Vector3 end = Hero.GetPosition();
        Assert.True(teleport._isTeleport);
        Assert.True(reaper.GetPosition().y > 90);     // gone up out of the arena
        var mark = GameObject.Find("EndPos");
        Assert.Equal(end.x, mark.transform.position.x, 2);
        Game.Wait(34);
        Assert.True(reaper.GetPosition().y > 90);
        Game.Wait(2);                                 // 0.6 s
        Assert.False(teleport._isTeleport);
        Assert.Equal(end.x, reaper.GetPosition().x, 2);
        Assert.True(mark.activeSelf);
        Game.Wait(25);                                // the mark's time (1.2 s, gone by 80 %) is over
        Assert.False(mark.activeSelf);
        Assert.True(reaper.GetPosition().y < 0);      // no new jump while cooling down

        teleport._coolTime = teleport._coolTimeMax;
        Game.Wait(1);
        Assert.True(teleport._isTeleport);
        Assert.Same(mark, GameObject.Find("EndPos"));  // the same mark comes out of the pool
        Game.NoErrors();
    }
}
