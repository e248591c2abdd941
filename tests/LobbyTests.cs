/*
 * Checks the lobby, run start, skill offer, ad popup, saved data and continue popup. It drives the
 * scene through host commands, then reads the show text, the active objects and fields of MNData,
 * MNBattle and the hero. Offered lists the skill buttons currently active. Lasting names the three
 * skills expected to stay in the draw after each one-time skill is taken. Saved state is written
 * through PlayerPrefEx, PlayerPrefs or MNData.SaveData, then loaded again by a Game.Start with
 * keepSave.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Jobs 1, 2, 3, 13 and 14: the lobby, starting a run, the skill offer and ad popup, saved data, the continue popup.</summary>
public class LobbyTests
{
    /// <summary>
    /// Sorted names, so they can be compared directly with a sorted Offered result.
    /// </summary>
    static readonly string[] Lasting = { "Heal", "Power", "Speed" };
    static MNData Data => MNData.instance;
    static MNBattle Battle => MNBattle.instance;
    static UnitHero Hero => BattleScene.Hero;
    /// <summary>
    /// BattleScene.SkillNames filtered to those whose object is active, in the same order.
    /// </summary>
    static string[] Offered() => BattleScene.SkillNames.Where(Game.Shown).ToArray();
    /// <summary>
    /// The exact show line for the lobby, checked both at start and after returning from a death.
    /// </summary>
    const string LobbyButtons = "buttons: Battle GemBox Shop\n";

    [Fact]
    public void Lobby_ShowsItsButtonsAndTheSavedBestStage_WithTheBattlePartsHidden()
    {
        Game.Start();
        // The value is set after a fresh Start and read back by a restart that keeps the prefs
        // file.
        PlayerPrefEx.setInt("_bestStage", 7);
        Game.Start(keepSave: true);
        string screen = Game.Show();
        Assert.Contains("BestStage: Best Stage : 7", screen);
        Assert.Contains("BattleLabel: Battle", screen);
        Assert.Contains("GemBoxLabel: Gem Box", screen);
        Assert.Contains("ShopLabel: Shop", screen);
        Assert.Contains(LobbyButtons, screen);     // no dash, skills or popups
        Assert.DoesNotContain("Lv:", screen);      // the HUD is faded out
        Assert.False(Game.Shown("Joystick"));
        Game.NoErrors();
    }

    [Fact]
    public void Battle_ZoomsOut_ThenOpensTheAdPopupAndOffersThreeSkills_UnlessAnAdPassIsSaved()
    {
        Game.Start();
        var cam = Camera.main;
        Assert.Equal(Util.MIN_CAM_SIZE, cam.orthographicSize);
        Game.Do("click Battle");
        Game.Wait(30);
        // At 30 frames the camera is between the two sizes, with neither the popup nor the offer
        // up. At 70 it reaches MAX_CAM_SIZE with both shown.
        Assert.InRange(cam.orthographicSize, Util.MIN_CAM_SIZE + 0.1f, Util.MAX_CAM_SIZE - 0.1f);
        Assert.False(Game.Shown("AdsPopup"));
        Assert.Empty(Offered());
        Assert.False(Game.Shown("Battle"));
        Assert.True(Game.Shown("Joystick"));
        Game.Wait(40);
        Assert.Equal(Util.MAX_CAM_SIZE, cam.orthographicSize, 3);
        Assert.True(Game.Shown("AdsPopup"));
        Assert.Equal(3, Offered().Length);
        Game.NoErrors();

        // A saved ad pass skips the ad popup but not the offer of three skills.
        PlayerPrefEx.setInt("_adsPass", 1);
        Game.Start(keepSave: true);
        Game.StartRun();
        Assert.False(Game.Shown("AdsPopup"));
        Assert.Equal(3, Offered().Length);
        Game.NoErrors();
    }

    [Fact]
    public void Skills_OneTimePicksSetTheirFlagAndLeaveTheDraw_LastingOnesStay()
    {
        Game.Start();
        Game.StartRun();
        // Up to 40 offers, stopping once every one-time flag is set and the copy exists. Each pick
        // prefers a non-lasting skill, so the one-time ones are drawn out of the pool.
        for (int offer = 0; offer < 40 && !(Battle._testMulti && Battle._testGuideProjectile && Battle._testLoopProjectile
            && Battle._testSpear && Battle._textMoveAttack && Hero._spineCopy != null); offer++)
        {
            if (offer > 0)
                CvsBattle.instance.ShowSkill();        // the next level's offer
            var shown = Offered();
            Assert.Equal(3, shown.Length);
            Game.Do("click " + (shown.FirstOrDefault(s => !Lasting.Contains(s)) ?? shown[0]));
            Assert.Empty(Offered());
        }
        Assert.True(Battle._testMulti && Battle._testGuideProjectile && Battle._testLoopProjectile && Battle._testSpear && Battle._textMoveAttack);
        Assert.True(Hero._spineCopy.gameObject.activeSelf);

        // From 50 hp, Heal's 30 of the 100 max brings him to 80.
        Hero._hp = 50;
        int damage = Hero._damage;
        float speed = Hero._attackSpeed;
        foreach (var skill in Lasting)
        {
            CvsBattle.instance.ShowSkill();            // only the lasting skills are left, and they stay
            Assert.Equal(Lasting, Offered().OrderBy(s => s));
            Game.Do("click " + skill);
        }
        Assert.Equal(80, Hero.GetHp());                // +30 % of 100
        Assert.Equal(damage + 5, Hero._damage);
        Assert.Equal(speed + 0.1f, Hero._attackSpeed, 3);
        Game.Wait(10);
        Game.NoErrors();
    }

    [Fact]
    public void Cancel_StartsTheStageWithoutAPick()
    {
        Game.Start();
        Game.StartRun();
        int damage = Hero._damage;
        Game.Do("click Cancel");
        Assert.Empty(Offered());
        Assert.False(Game.Shown("AdsPopup"));
        Assert.Equal(2, Battle._enemyList.Count);        // stage 1: 2 + 1/5
        // Each stage 1 enemy spawns between 3 and 24 from the hero.
        Assert.All(Battle._enemyList, e => Assert.InRange(Mathf.Abs(e.GetPosition().x - Hero.GetPosition().x), 3f, 24f));
        Assert.False(Battle._testMulti || Battle._testGuideProjectile || Battle._testLoopProjectile || Battle._testSpear || Battle._textMoveAttack);
        Assert.Equal(damage, Hero._damage);
        Game.Wait(10);
        Game.NoErrors();
    }

    [Fact]
    public void WatchAd_ClosesTheAdPopup_AndThePickAfterItGoesOnHarmlessly()
    {
        Game.Start();
        Game.StartRun();
        Game.Do("click WatchAd");
        Assert.False(Game.Shown("AdsPopup"));
        Assert.Equal(3, Offered().Length);               // the offer stays
        Assert.Empty(Battle._enemyList);
        Game.Do("click " + Offered()[0]);                // its cancel finds the popup closed already
        Assert.Empty(Offered());
        Assert.Equal(2, Battle._enemyList.Count);
        Game.Wait(10);
        Game.NoErrors();
    }

    [Fact]
    public void SavedData_ComesBackAfterARestart_AndAPrefsVersionChangeWipesIt()
    {
        Game.Start();
        // One gem each in a general, a my and a boss slot, plus best stage 12, saved before the
        // paid ad removal.
        Data._myItemSlotList[3].CopyData(new Item { _color = 2, _rate = 5 });
        Data._mySlotList[1].CopyData(new Item { _color = 1, _rate = 4 });
        Data._bossSlotList[0].CopyData(new Item { _color = 3, _rate = 6 });
        Data._bestStage = 12;
        Data.SaveData();
        Game.Do("click Shop");
        MGPurchaser.instance.MarkPaid(Util.AD_REMOVE);
        Game.Do("click Buy1");

        Game.Start(keepSave: true);
        string screen = Game.Show();
        Assert.Contains("Slot3: colour 2 (HP), grade 5", screen);
        Assert.Contains("My1: colour 1 (Damage), grade 4", screen);
        Assert.Contains("Boss0: colour 3 (Attack Speed), grade 6", screen);
        // Exactly three grade lines, so empty slots print none.
        Assert.Equal(3, screen.Split("grade").Length - 1);
        Assert.Contains("Best Stage : 12", screen);
        Assert.Equal(1, Data._adsPass);

        // The restart then loads with a different prefs version, which wipes gems, best stage and
        // ad pass.
        PlayerPrefs.SetString("_playerPrefEx", "0.0.9");  // saved by another version
        Game.Start(keepSave: true);
        screen = Game.Show();
        Assert.DoesNotContain("grade", screen);
        Assert.Contains("Best Stage : 0", screen);
        Assert.Equal(0, Data._adsPass);
        Game.NoErrors();
    }

    [Fact]
    public void Death_OpensTheContinuePopup_LobbyAndReplayReloadTheLobbyKeepingTheBestStage()
    {
        Game.Start();
        foreach (var button in new[] { "Lobby", "Replay" })
        {
            Game.StartRun();
            Game.Do("click Cancel");
            // Best stage is set before dying, so the lobby reached afterwards must show 9.
            Data._bestStage = 9;
            Hero._hp = 1;
            // Waits up to 1200 frames for the enemies to finish him and the popup to appear.
            for (int i = 0; i < 1200 && !Game.Shown("ContinuePopup"); i++)
                Game.Wait(1);
            Assert.True(Game.Shown("ContinuePopup"));
            Assert.True(Hero.IsDeath());
            Game.Do("click " + button);
            Game.Wait(30);
            string screen = Game.Show();
            Assert.Contains(LobbyButtons, screen);
            Assert.Contains("Best Stage : 9", screen);
            Assert.False(Game.Shown("ContinuePopup"));
            // Either button leaves the stage number back at 1.
            Assert.Equal(1, Battle._stageNo);
        }
        Game.NoErrors();
    }
}
