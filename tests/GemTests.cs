/*
 * Seeds gem slots directly through MNData's item lists, then drives the gem box and the shop
 * through host commands. It checks the slot data, the show text and which objects are active. Put
 * writes a colour and grade into one general slot, and Slots prints the first n slots as
 * colour/grade. That way each move or merge can be checked as one string. Restarting with keepSave
 * confirms that drops and purchases are saved. MarkPaid is called before a buy click to make that
 * purchase succeed.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Jobs 9 (the gem box) and 11 (shop and ad popup buys), and SetItemData's rebuild rule.</summary>
public class GemTests
{
    static System.Collections.Generic.List<Item> Box => MNData.instance._myItemSlotList;

    /// <summary>
    /// The slot is written through CopyData rather than replaced in the list.
    /// </summary>
    static void Put(int slot, int colour, int grade) => Box[slot].CopyData(new Item { _color = colour, _rate = grade });

    /// <summary>Colour/grade of the first n general slots ("0/0" is empty).</summary>
    static string Slots(int n) => string.Join(" ", Box.Take(n).Select(g => g._color + "/" + g._rate));

    [Fact]
    public void GemBoxMovesAndMergesGems()
    {
        Game.Start();
        // Two equal 1/3 gems and one 2/4 gem, in slots 0 to 2.
        Put(0, 1, 3);
        Put(1, 1, 3);
        Put(2, 2, 4);
        Game.Do("click GemBox");
        var show = Game.Show();
        Assert.Contains("ItemTitle: Gem Box", show);
        Assert.Contains("Slot0Rate: 3", show);

        Game.Do("drag Slot0 Slot5");   // onto an empty slot: moved
        Assert.Equal("0/0 1/3 2/4 0/0 0/0 1/3", Slots(6));
        Assert.False(Game.Shown("Slot0Item"));
        Game.Do("drag Slot5 Slot1");   // onto an equal gem: one gem of the next grade
        // Slot 5's 1/3 joined slot 1's 1/3, making 1/4 and leaving slot 5 empty.
        Assert.Equal("0/0 1/4 2/4 0/0 0/0 0/0", Slots(6));
        Assert.Contains("Slot1Rate: 4", Game.Show());
        Assert.True(Game.Shown("MergeFx"));
        Game.Do("drag Slot1 Slot2");   // same grade, other colour: it goes back
        Assert.Equal("0/0 1/4 2/4 0/0 0/0 0/0", Slots(6));
        // The refused gem's view returns to its slot's origin.
        Assert.Equal(Vector3.zero, GameObject.Find("Slot1Item").transform.localPosition);
        Game.NoErrors();

        Game.Start(keepSave: true);   // every drop is saved
        Assert.Equal("0/0 1/4 2/4 0/0 0/0 0/0", Slots(6));
    }

    [Fact]
    public void TopGradeMergeAndEmptySourceDoNothing()
    {
        Game.Start();
        // Two top-grade gems, which print as grade 13.
        Put(0, 2, Util.MAX_GEM_RATE);
        Put(1, 2, Util.MAX_GEM_RATE);
        Game.Do("click GemBox");
        Game.Do("drag Slot0 Slot1");
        // Drags out of the empty slots 3 and 4 must change nothing.
        Game.Do("drag Slot3 Slot1");
        Game.Do("drag Slot4 Slot5");
        // Top-grade gems do not merge, so both stay and no MergeFx appears.
        Assert.Equal("2/13 2/13 0/0 0/0 0/0 0/0", Slots(6));
        var gem = GameObject.Find("Slot0Item").transform;
        Assert.Equal("Slot0", gem.parent.name);
        Assert.Equal(Vector3.zero, gem.localPosition);
        Assert.False(Game.Shown("MergeFx"));
        Game.NoErrors();
    }

    [Fact]
    public void EquippedGemsRaiseHeroStatsWhenTheGemBoxCloses()
    {
        Game.Start();
        Put(0, 1, 2);   // damage
        Put(1, 2, 3);   // hp
        Put(2, 3, 4);   // attack speed
        Put(3, 4, 5);   // move speed
        Game.Do("click GemBox");
        // Dragging Slot i to My i equips the gem and empties the general slot.
        for (int i = 0; i < 4; i++)
            Game.Do($"drag Slot{i} My{i}");
        Assert.Equal("0/0 0/0 0/0 0/0", Slots(4));
        Game.Do("click Close");
        var hero = BattleScene.Hero;
        for (int n = 0; n < 2; n++)
        {
            // The four gems give damage 12, max and current hp 103, and attack speed 1.4. The
            // second pass must read the same values.
            Assert.Equal(12, hero._damage);
            Assert.Equal(103, hero.GetMaxHp());
            Assert.Equal(103, hero.GetHp());
            Assert.Equal(1.4f, hero._attackSpeed, 3);
            hero.SetItemData();   // a second call rebuilds from the base stats, it does not add again
        }
        Game.Do("key D 60");
        Assert.Equal(3.5f, hero.GetPosition().x, 1);   // 3 + 5 tenths a second
        Game.NoErrors();
    }

    [Fact]
    public void FourEqualGradesInBossSlotsShowBossBattle()
    {
        Game.Start();
        // Grade 6 gems of colours 1 to 4 in slots 0 to 3, plus a grade 5 gem in slot 4.
        for (int i = 0; i < 4; i++)
            Put(i, i + 1, 6);
        Put(4, 1, 5);
        Game.Do("click GemBox");
        Game.Do("drag Slot4 Boss3");
        for (int i = 0; i < 3; i++)
            Game.Do($"drag Slot{i} Boss{i}");
        Assert.False(Game.Shown("BossBattle"));   // 6 6 6 5
        // The grade 5 gem goes back to the empty Slot10, freeing Boss3 for the fourth grade 6.
        Game.Do("drag Boss3 Slot10");
        Game.Do("drag Slot3 Boss3");
        Assert.True(Game.Shown("BossBattle"));
        // The label carries the shared grade, 6.
        Assert.Contains("BossBattleLabel: 6Grade Boss Battle", Game.Show());
        Game.NoErrors();
    }

    [Fact]
    public void UnpaidBuysGrantNothing()
    {
        Game.Start();
        Game.Do("click Shop");
        var show = Game.Show();
        Assert.Contains("ShopTitle: SHOP", show);
        Assert.Contains("Buy1Label: USD 1.49  BUY", show);
        Assert.Contains("ShopDesc1: Ads Remove", show);
        Assert.Contains("ShopDesc2: Grade 7 Gem 4 pays", show);
        Assert.Contains("ShopDesc3: Grade 11 Gem 4 pays", show);
        foreach (var buy in new[] { "Buy1", "Buy2", "Buy3" })
            Game.Do("click " + buy);
        Assert.True(Game.Shown("AdsCell"));
        Assert.False(Game.Shown("PopupItem"));
        Game.Do("click ShopClose");

        Game.StartRun();
        foreach (var buy in new[] { "BuyAdRemove", "BuyGem1", "BuyGem2" })
            Game.Do("click " + buy);
        Assert.True(Game.Shown("AdsPopup"));
        // No ad pass and every general slot is still empty.
        Assert.Equal(0, MNData.instance._adsPass);
        Assert.All(Box, g => Assert.True(g.IsNull()));
        Game.NoErrors();
    }

    [Fact]
    public void PaidBuysGrantAdPassAndGemPacks()
    {
        Game.Start();
        Game.Do("click Shop");
        MGPurchaser.instance.MarkPaid(Util.AD_REMOVE);
        Game.Do("click Buy1");
        Assert.False(Game.Shown("AdsCell"));
        Assert.Equal(1, MNData.instance._adsPass);

        MGPurchaser.instance.MarkPaid(Util.GEM_BOX1);
        Game.Do("click Buy2");
        // A paid gem pack closes the shop and opens the item popup, with grade 7 in slot 3.
        Assert.False(Game.Shown("PopupShop"));
        Assert.True(Game.Shown("PopupItem"));
        Assert.Contains("Slot3Rate: 7", Game.Show());
        Game.Do("click Close");
        Game.Do("click Shop");
        MGPurchaser.instance.MarkPaid(Util.GEM_BOX2);
        Game.Do("click Buy3");
        Assert.True(Game.Shown("PopupItem"));
        Game.NoErrors();

        Game.Start(keepSave: true);
        // After the restart, the first nine slots read four grade 7, four grade 11, then an empty
        // slot.
        Assert.Equal("7 7 7 7 11 11 11 11 0", string.Join(" ", Box.Take(9).Select(g => g._rate)));
        Assert.Equal(1, MNData.instance._adsPass);
        Game.Do("click Shop");
        Assert.False(Game.Shown("AdsCell"));
    }
}
