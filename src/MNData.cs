using System.Collections.Generic;
using UnityEngine;
using DesignPattern;

/// <summary>
/// Saved player data, kept across scene loads: the gem slots, the best stage and the ad pass.
/// </summary>
public class MNData : Singleton<MNData>
{
    public List<Item> _myItemSlotList;
    public List<Item> _mySlotList;
    public List<Item> _bossSlotList;
    public int _bestStage;
    public int _adsPass;
    /// <summary>
    /// -1 is a normal run; otherwise the grade of the running boss battle.
    /// </summary>
    public int _bossMode = -1;
    public bool _isNoti;

    protected override void Awake()
    {
        // Only the first instance lives; a copy brought by a later scene load removes itself.
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }

        base.Awake();
        DontDestroyOnLoad(gameObject);
        PlayerPrefEx.init();

        _myItemSlotList = LoadList("_myItemSlotList", Util.MAX_ITEM_SLOT);
        _mySlotList = LoadList("_mySlotList", Util.MAX_MY_SLOT);
        _bossSlotList = LoadList("_bossSlotList", Util.MAX_BOSS_SLOT);
        _bestStage = PlayerPrefEx.getInt("_bestStage");
        _adsPass = PlayerPrefEx.getInt("_adsPass");
        _bossMode = -1;
        _isNoti = false;
    }

    /// <summary>
    /// The saved slots, padded with empty items up to count.
    /// </summary>
    private List<Item> LoadList(string key, int count)
    {
        List<Item> list = PlayerPrefEx.getList<Item>(key);
        if (list == null)
        {
            list = new List<Item>();
        }

        while (list.Count < count)
        {
            list.Add(new Item());
        }
        return list;
    }

    /// <summary>
    /// Copies the item into the first empty general slot, so the slot objects the UI holds stay
    /// the same; false when every slot is taken.
    /// </summary>
    public bool AddItem(Item item)
    {
        for (int i = 0; i < _myItemSlotList.Count; i++)
        {
            if (_myItemSlotList[i].IsNull())
            {
                _myItemSlotList[i].CopyData(item);
                return true;
            }
        }
        return false;
    }

    public void SaveData()
    {
        PlayerPrefEx.setList("_myItemSlotList", _myItemSlotList);
        PlayerPrefEx.setList("_mySlotList", _mySlotList);
        PlayerPrefEx.setList("_bossSlotList", _bossSlotList);
        PlayerPrefEx.setInt("_bestStage", _bestStage);
    }

    public void SetStageData()
    {
        if (MNBattle.instance._stageNo > _bestStage)
        {
            _bestStage = MNBattle.instance._stageNo;
        }
        SaveData();
    }

    /// <summary>
    /// The stat a gem gives, by its colour: 1 damage, 2 hp, 3 attack speed, 4 move speed.
    /// </summary>
    public string GetItemText(Item item)
    {
        bool korean = Application.systemLanguage == SystemLanguage.Korean && (CvsBattle.instance == null || !CvsBattle.instance._test);
        switch (item._color)
        {
            case 1:
                return korean ? "공격력" : "Damage";
            case 2:
                return korean ? "체력" : "HP";
            case 3:
                return korean ? "공격속도" : "Attack Speed";
            case 4:
                return korean ? "이동속도" : "Move Speed";
        }
        return "";
    }

    /// <summary>
    /// A gem's value is its grade.
    /// </summary>
    public int GetItemValue(Item item)
    {
        return item._rate;
    }

    public int GetItemDamage()
    {
        return GetMySlotValue(1);
    }

    public int GetItemHp()
    {
        return GetMySlotValue(2);
    }

    public int GetItemAtkSpeed()
    {
        return GetMySlotValue(3);
    }

    public int GetItemMoveSpd()
    {
        return GetMySlotValue(4);
    }

    /// <summary>
    /// The sum of the values of the equipped gems of one colour.
    /// </summary>
    private int GetMySlotValue(int color)
    {
        int value = 0;
        for (int i = 0; i < _mySlotList.Count; i++)
        {
            if (!_mySlotList[i].IsNull() && _mySlotList[i]._color == color)
            {
                value += GetItemValue(_mySlotList[i]);
            }
        }
        return value;
    }
}
