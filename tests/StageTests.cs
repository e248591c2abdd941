/*
 * Drives a battle run through the Game helpers and checks MNBattle's stage rules: exp per kill,
 * stage advance, level ups with skill offers, enemy counts, boss order, new area backgrounds and
 * the goblin gem bonus. Each test calls Run, which starts the game and a run and then writes
 * stage, level and exp straight into MNBattle.instance. Clear sets every enemy to 1 hp and waits
 * for the hero to finish them. Until paces everything by frames, and each test ends with
 * Game.NoErrors.
 */
using System;
using System.Linq;
using Xunit;

/// <summary>Job 7 (exp, stage clear, level up, new area), job 12 (goblin bonus) and MNBattle's stage rules.</summary>
public class StageTests
{
    static MNBattle B => MNBattle.instance;

    /// <summary>
    /// Polls once per frame for up to frames waits, then checks once more so a condition met on the
    /// last frame still passes; with frames of 0 it only checks once.
    /// </summary>
    static bool Until(Func<bool> done, int frames)
    {
        for (int i = 0; i < frames && !done(); i++)
            Game.Wait(1);
        return done();
    }

    /// <summary>A run started at the given stage, the offer cancelled.</summary>
    static void Run(int stage, int lv = 1, int exp = 0)
    {
        Game.Start();
        Game.StartRun();
        B._stageNo = stage;
        B.lv = lv;
        B.myExp = exp;
        Game.Do("click Cancel");
    }

    /// <summary>Leaves the enemies 1 hp and lets the hero shoot them all; true once the stage is cleared.</summary>
    static bool Clear()
    {
        int stage = B._stageNo;
        foreach (var e in B._enemyList)
            e._hp = 1;
        // Returns false if the stage number has not risen within 600 frames, so a stall fails the
        // assert rather than hanging.
        return Until(() => B._stageNo > stage, 600);
    }

    /// <summary>
    /// Counts the skill names visible right now, which the tests use as the level-up offer.
    /// </summary>
    static string[] Offered() => BattleScene.SkillNames.Where(Game.Shown).ToArray();

    [Fact]
    public void KillsGiveTenExpAndTheLastKillClearsTheStage()
    {
        Run(1);
        Assert.Equal(2, B._enemyList.Count);
        B._enemyList[0]._hp = 1;
        Assert.True(Until(() => B._enemyList.Count == 1, 300));
        // One kill of the two gives 10 exp.
        Assert.Equal(10, B.myExp);
        Assert.True(Clear());
        Assert.Equal(2, B._stageNo);
        Assert.Equal(20, B.myExp);
        // 20 of 30 exp: no level up, so the next wave comes at once.
        Assert.Equal(1, B.lv);
        Assert.Contains("Stage: 2/50", Game.Show());
        Assert.Equal(2, B._enemyList.Count);
        Assert.Empty(Offered());
        Assert.False(Game.Shown("GoblinPanel"));
        Game.NoErrors();
    }

    [Fact]
    public void BossKillGivesFiftyLevelsUpOffersSkillsAndOpensANewArea()
    {
        Run(10);
        // The boss name is shown after 40 frames, and the boss itself is in the list by 185 frames
        // in all.
        Game.Wait(40);
        Assert.Contains("BossName: DeathHunter", Game.Show());
        Game.Wait(145);
        Assert.Equal("Boss_DeathHunter", B._enemyList.Single().name);
        Assert.True(Clear());
        Assert.Equal(11, B._stageNo);
        // 50 exp against 30 needed: level 2 with 20 left over.
        Assert.Equal(2, B.lv);
        Assert.Equal(20, B.myExp);
        Assert.Contains("Lv: LV 2", Game.Show());
        Assert.False(Game.Shown("GoblinPanel"));
        // The new area's background is checked only after a further 125 frames.
        Game.Wait(125);
        Assert.True(Game.Shown("Bg1"));
        Assert.False(Game.Shown("Bg0"));
        Assert.Equal(3, Offered().Length);
        Assert.Empty(B._enemyList);
        Game.NoErrors();
    }

    [Fact]
    public void EnemiesPerStageAreTwoPlusStageOverFiveAndBossesComeInTurn()
    {
        // Integer division gives the counts: 4/5 is 0 so 2, 5/5 is 1 so 3, 14/5 is 2 so 4, 15/5 is
        // 3 so 5.
        foreach (var (stage, count) in new[] { (4, 2), (5, 3), (14, 4), (15, 5) })
        {
            Run(stage);
            Assert.Equal(count, B._enemyList.Count);
        }
        var bosses = new[] { "DeathHunter", "Griffin", "Tauren", "Dragon", "OrcChampion", "DeathHunter" };
        for (int i = 0; i < bosses.Length; i++)
        {
            // Stage 60 is the sixth boss and brings DeathHunter back, so the order repeats every
            // five bosses.
            Run(10 * (i + 1));
            Assert.Empty(B._enemyList);
            Game.Wait(185);
            Assert.Equal("Boss_" + bosses[i], B._enemyList.Single().name);
        }
        Game.NoErrors();
    }

    [Fact]
    public void StageClearLevelsUpAtExactlyLvTimesThirtyButNotPastThirteen()
    {
        // At level 2 the threshold is 60, and 40 plus 20 from two kills reaches it exactly,
        // leaving 0 exp at level 3.
        Run(1, lv: 2, exp: 40);
        Assert.True(Clear());
        Assert.Equal(3, B.lv);
        Assert.Equal(0, B.myExp);
        Assert.Equal(3, Offered().Length);
        Assert.Empty(B._enemyList);

        // At level 13 exp keeps adding up, 1000 plus 20, with no offer, and the next wave follows
        // at once.
        Run(1, lv: 13, exp: 1000);
        Assert.True(Clear());
        Assert.Equal(13, B.lv);
        Assert.Equal(1020, B.myExp);
        Assert.Contains("Lv: Max LV 13", Game.Show());
        Assert.Empty(Offered());
        Assert.Equal(2, B._enemyList.Count);
        Game.NoErrors();
    }

    [Fact]
    public void GoblinBonusAfterStageFiveGivesOneSavedGradeOneGemOnce()
    {
        Run(5);
        Assert.True(Clear());
        Assert.True(Game.Shown("GoblinPanel") && Game.Shown("Bonus1") && Game.Shown("Bonus2"));
        Assert.All(MNData.instance._myItemSlotList, i => Assert.True(i.IsNull()));
        Game.Do("click Bonus1");
        // Commands.Run returns an error message rather than throwing, so the hidden second choice
        // can be asserted.
        Assert.Equal("no active object named Bonus2", Commands.Run("click Bonus2"));
        CvsBattle.instance.OnClickGoblin();   // a stray second press once the bonus is taken
        var gems = MNData.instance._myItemSlotList.Where(i => !i.IsNull()).ToList();
        var gem = Assert.Single(gems);
        Assert.Equal(1, gem._rate);
        Assert.InRange(gem._color, 1, 4);
        Assert.False(Game.Shown("GoblinPanel"));
        Game.NoErrors();

        // Restarting with the save kept shows the gem was stored in slot 0 with the same color and
        // grade.
        Game.Start(keepSave: true);
        var saved = MNData.instance._myItemSlotList[0];
        Assert.Equal((gem._color, 1), (saved._color, saved._rate));
    }
}
