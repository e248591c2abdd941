using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Jobs 8 (boss stages) and 10 (the boss battle), and MNData.AddItem's full box.</summary>
public class BossTests
{
    static MNBattle B => MNBattle.instance;
    static UnitHero Hero => BattleScene.Hero;
    static int Count<T>() where T : Component => Object.FindObjectsOfType<T>().Length;

    /// <summary>A run on boss k's stage (1 DeathHunter .. 5 OrcChampion), started past its intro.</summary>
    static UnitBoss BossStage(int k)
    {
        Game.Start();
        Game.StartRun();
        B._stageNo = 10 * k;
        Game.Do("click Cancel");
        Game.Wait(181);
        return (UnitBoss)B._enemyList.Single();
    }

    static void WaitDeath(UnitEntity unit)
    {
        for (int i = 0; i < 600 && !unit.IsDeath(); i++)
            Game.Wait(1);
        Assert.True(unit.IsDeath());
    }

    [Fact]
    public void ClearingStage9HealsThenIntroducesTheBoss()
    {
        Game.Start();
        Game.StartRun();
        B._stageNo = 9;
        Game.Do("click Cancel");
        foreach (var e in B._enemyList)
            e._hp = 1;
        Hero._hp = 20;
        int before = 0;
        for (int i = 0; i < 600 && B._stageNo == 9; i++)
        {
            before = Hero.GetHp();
            Game.Wait(1);
        }
        Assert.Equal(10, B._stageNo);
        Assert.Equal(before + 40, Hero.GetHp());   // RefreshStage heals 40% on a boss stage

        // The level up offers skills; a pick starts the boss stage with its intro.
        Game.Do("click " + BattleScene.SkillNames.First(Game.Shown));
        Assert.True(Game.Shown("BossIcon"));
        Assert.False(Game.Shown("UiRoot"));
        Game.Wait(60);
        Assert.Contains("BossName: DeathHunter", Game.Show());
        Assert.Empty(B._enemyList);
        Game.Wait(125);
        Assert.True(Game.Shown("UiRoot"));
        Assert.Equal("Boss_DeathHunter", B._enemyList.Single().name);
        Game.NoErrors();
    }

    [Fact]
    public void EachBossRunsItsPattern()
    {
        // DeathHunter's volley: five arrows landing 2, 4, 6, 8 and 10 ahead, each with its warning.
        var b = BossStage(1);
        BattleScene.Set(b, ("_arrowShotCool", 10f));
        Game.Wait(70);
        float x = b.GetPosition().x;
        int d = b.GetDirection();
        var ends = Object.FindObjectsOfType<EndPos>().Select(e => e.transform.position.x).ToList();
        for (int n = 1; n <= 5; n++)
            Assert.Contains(ends, e => Mathf.Abs(e - (x + d * 2 * n)) < 0.01f);
        Game.NoErrors();

        // Griffin's thunder: it vanishes, comes back above the hero and strikes him.
        b = BossStage(2);
        BattleScene.Set(b, ("_thunderCool", 8f));
        Game.Wait(2);
        Assert.Equal(99f, b.GetPosition().y);
        Game.Wait(30);
        Assert.Equal(Hero.GetPosition().x, b.GetPosition().x, 2);
        Assert.Equal(0.53f, b.GetPosition().y, 2);
        Game.Wait(70);
        Assert.True(Game.Shown("FX_GriffinSkill"));
        Assert.True(Hero.GetHp() < 100);
        Game.NoErrors();

        // Tauren's charge: a wind-up, then a run at 6 m/s (it walks at 1.2).
        b = BossStage(3);
        BattleScene.Set(b, ("_runAttackCool", 8f));
        Game.Wait(2);
        Assert.Equal(eState.MoveStart, b.GetState());
        Game.Wait(50);
        Assert.Equal(eState.Run, b.GetState());
        x = b.GetPosition().x;
        Game.Wait(10);
        Assert.Equal(1f, Mathf.Abs(b.GetPosition().x - x), 1);
        Game.NoErrors();

        // Dragon's bat move: the body leaves, a bat flies, the body lands 2 to 4 further on.
        b = BossStage(4);
        x = b.GetPosition().x;
        d = b.GetDirection();
        BattleScene.Set(b, ("_moveBatCool", 3f));
        Game.Wait(2);
        Assert.True(Game.Shown("MoveBat"));
        Assert.Equal(99f, b.GetPosition().x);
        Game.Wait(75);
        Assert.False(Game.Shown("MoveBat"));
        Assert.InRange((b.GetPosition().x - x) * d, 1.9f, 4.1f);
        Game.NoErrors();

        // OrcChampion's rain: 12 fire stones, the first over the arena's left edge.
        b = BossStage(5);
        BattleScene.Set(b, ("_stoneCool", 12f));
        Game.Wait(10);
        var stones = Object.FindObjectsOfType<FireStoneShower>();
        Assert.True(stones.Length >= 12);
        Assert.Contains(stones, s => s.transform.position.x == B._endPosLeft);
        Game.NoErrors();
    }

    [Fact]
    public void BossAngersAt40PercentHp()
    {
        var b = BossStage(1);
        b._hp = 130;
        Game.Wait(1);
        Assert.False(Game.Shown("AngerFx"));
        Assert.Equal(1f, b._attackSpeed);
        for (int i = 0; i < 300 && b.GetHp() > 120; i++)
            Game.Wait(1);   // the hero's shots bring it down
        Game.Wait(1);
        Assert.True(Game.Shown("AngerFx"));
        Assert.Equal(1.75f, b._attackSpeed);
        // Its next attack plays faster.
        for (int i = 0; i < 120 && b.GetState() == eState.Attack; i++)
            Game.Wait(1);
        for (int i = 0; i < 120 && b.GetState() != eState.Attack; i++)
            Game.Wait(1);
        Assert.Equal(1.75f, b._spine.timeScale);
        Game.NoErrors();
    }

    [Fact]
    public void BossDeathDropsGemsIntoFreeSlotsAndHealsTheHero()
    {
        var b = BossStage(3);   // stage 30: 3 gems
        var box = MNData.instance._myItemSlotList;
        for (int i = 0; i < box.Count; i++)
        {
            if (i != 4 && i != 20)
                box[i].CopyData(new Item { _color = 1, _rate = 5 });
        }
        Hero._hp = 30;
        b._hp = 1;
        WaitDeath(b);
        // Slots 4 and 20 take two gems; the third finds the box full and shows no GetItem.
        Assert.Equal(2, Count<GetItem>());
        Assert.Equal(26, box.Count(g => g._rate == 5));
        Assert.InRange(box[4]._rate, 1, 2);
        Assert.InRange(box[20]._rate, 1, 2);
        Game.Wait(40);   // the death animation ends: full heal
        Assert.Equal(100, Hero.GetHp());
        Assert.Empty(B._enemyList);
        Game.NoErrors();
    }

    [Fact]
    public void BossBattleOffersSevenSkillsThenBossThenLobby()
    {
        Game.Start();
        foreach (var g in MNData.instance._bossSlotList)
            g.CopyData(new Item { _color = 3, _rate = 2 });
        Game.Do("click GemBox");
        Game.Do("click BossBattle");
        Assert.Equal(70, B._stageNo);
        Assert.False(Game.Shown("PopupItem"));
        Assert.All(MNData.instance._bossSlotList, g => Assert.True(g.IsNull()));
        Hero._hp = 20;
        Game.Wait(125);
        Assert.Equal(60, Hero.GetHp());   // stage 70 is a boss stage: 40% heal
        Assert.Contains("Stage: 2 Grade", Game.Show());
        Assert.False(Game.Shown("AdsPopup"));
        for (int n = 0; n < 7; n++)
        {
            Game.Wait(31);
            var offer = BattleScene.SkillNames.Where(Game.Shown).ToList();
            Assert.Equal(3, offer.Count);
            Game.Do("click " + offer[0]);
        }
        Assert.DoesNotContain(BattleScene.SkillNames, Game.Shown);
        Assert.True(Game.Shown("BossIcon"));
        Game.Wait(181);
        var boss = B._enemyList.Single();
        boss._hp = 1;
        WaitDeath(boss);
        Assert.Equal(3, Count<GetItem>());
        Assert.Equal("3 3 3 0", string.Join(" ", MNData.instance._myItemSlotList.Take(4).Select(g => g._rate)));
        Game.Wait(150);
        Assert.True(Game.Shown("Battle"));
        Assert.Equal(1, MNBattle.instance._stageNo);
        Game.NoErrors();
        Game.Start(keepSave: true);
        Assert.Equal(3, MNData.instance._myItemSlotList.Count(g => g._rate == 3));
    }

    [Fact]
    public void TopGradeBossBattleDropsSixTopGems()
    {
        Game.Start();
        foreach (var g in MNData.instance._bossSlotList)
            g.CopyData(new Item { _color = 1, _rate = 13 });
        Game.Do("click GemBox");
        Game.Do("click BossBattle");
        Assert.Equal(180, B._stageNo);
        BattleScene.Set(BattleScene.Canvas, ("_bossModeSkillCnt", 0));   // no offers left: the boss comes
        Game.Wait(155 + 181);
        var boss = B._enemyList.Single();
        boss._hp = 1;
        WaitDeath(boss);
        Assert.Equal(6, Count<GetItem>());
        Assert.Equal(6, MNData.instance._myItemSlotList.Count(g => g._rate == 13));
        Game.NoErrors();
    }
}
