using System.Collections.Generic;
using UnityEngine;
using DesignPattern;
using Spine.Unity;

/// <summary>
/// Runs the battle: spawns each stage's enemies, counts kills into exp, levels and stages, and
/// applies the picked skills to the hero.
/// </summary>
public class MNBattle : Singleton<MNBattle>
{
    public UnitHero _myUnit;
    public List<GameObject> _enemyPrefabs = new List<GameObject>();
    /// <summary>
    /// In boss order: DeathHunter, Griffin, Tauren, Dragon, OrcChampion.
    /// </summary>
    public List<GameObject> _bossPrefabs = new List<GameObject>();
    public SkeletonAnimation _copySpine;
    public float _endPosLeft;
    public float _endPosRight;
    public int _stageNo = 1;
    public int lv = 1;
    public int myExp;
    public bool _stop;
    public bool _testMulti;
    public bool _testGuideProjectile;
    public bool _testLoopProjectile;
    public bool _testSpear;
    public bool _textMoveAttack;
    public List<UnitEntity> _enemyList = new List<UnitEntity>();

    public const int MAX_LV = 13;

    private void Start()
    {
        _myUnit.SetItemData();
        CvsBattle.instance.RefreshExp();
        CvsBattle.instance.RefreshStage();
    }

    public int GetNeedExp()
    {
        return lv * 30;
    }

    /// <summary>
    /// Starts the current stage. A boss battle offers the next skill instead; every tenth stage
    /// brings its boss after the intro; other stages 2 + stage/5 random enemies.
    /// </summary>
    public void CreateEnemy()
    {
        if (MNData.instance._bossMode != -1)
        {
            CvsBattle.instance.ShowSkill();
            return;
        }

        if (_stageNo % 10 == 0)
        {
            GameObject boss = _bossPrefabs[(_stageNo / 10 - 1) % _bossPrefabs.Count];
            CvsBattle.instance.ShowBossUiFx(() => SpawnEnemy(boss), boss.name);
            return;
        }

        int count = 2 + _stageNo / 5;
        for (int i = 0; i < count; i++)
        {
            SpawnEnemy(_enemyPrefabs[Random.Range(0, _enemyPrefabs.Count)]);
        }
    }

    /// <summary>
    /// The boss battle's boss, a random one, after its intro.
    /// </summary>
    public void CreateEnemy2()
    {
        GameObject boss = _bossPrefabs[Random.Range(0, _bossPrefabs.Count)];
        CvsBattle.instance.ShowBossUiFx(() => SpawnEnemy(boss), boss.name);
    }

    /// <summary>
    /// Keeps the prefab's name, since skins are chosen by it.
    /// </summary>
    private void SpawnEnemy(GameObject prefab)
    {
        GameObject go = Instantiate(prefab);
        go.name = prefab.name;
        go.transform.position = new Vector3(GetSpawnPosX(), Util.GROUND_POS_Y, 0f);

        UnitEnemy enemy = go.GetComponent<UnitEnemy>();
        enemy._targetEntity = _myUnit;
        _enemyList.Add(enemy);
    }

    /// <summary>
    /// A random x inside the arena at least 3 from the hero, drawn evenly over the parts left and
    /// right of him.
    /// </summary>
    private float GetSpawnPosX()
    {
        float heroX = _myUnit.GetPosition().x;
        float leftLen = Mathf.Max(0f, heroX - 3f - _endPosLeft);
        float rightLen = Mathf.Max(0f, _endPosRight - (heroX + 3f));
        if (leftLen + rightLen <= 0f)
        {
            return Random.Range(_endPosLeft, _endPosRight);
        }

        float r = Random.Range(0f, leftLen + rightLen);
        if (r < leftLen)
        {
            return _endPosLeft + r;
        }
        return heroX + 3f + (r - leftLen);
    }

    /// <summary>
    /// A dead enemy leaves the list. Outside boss battles it gives exp (10, a boss 50), and the
    /// last one clears the stage.
    /// </summary>
    public void RemoveEnemy(UnitEntity unit)
    {
        if (!_enemyList.Remove(unit))
        {
            return;
        }

        if (MNData.instance._bossMode != -1)
        {
            return;
        }

        myExp += unit is UnitBoss ? 50 : 10;
        CvsBattle.instance.RefreshExp();

        if (_enemyList.Count == 0)
        {
            StageClear();
        }
    }

    private void StageClear()
    {
        int clearStage = _stageNo;
        _stageNo++;

        bool isLevelUp = false;
        if (lv < MAX_LV && myExp >= GetNeedExp())
        {
            myExp -= GetNeedExp();
            lv++;
            isLevelUp = true;
            CvsBattle.instance.RefreshExp();
        }

        // Stages 5, 15, 25, ... bring the goblin's bonus gem.
        if (clearStage % 5 == 0 && clearStage % 10 != 0)
        {
            CvsBattle.instance.ShowGoblin(() =>
            {
                Item item = new Item();
                item._noti = true;
                item._color = Random.Range(1, 5);
                item._rate = 1;
                MNData.instance.AddItem(item);
                MNData.instance.SaveData();
            });
        }

        // After a boss the next stage starts in a new area.
        if (clearStage % 10 == 0)
        {
            CvsBattle.instance.ShowBgChange(() => NextStage(isLevelUp));
        }
        else
        {
            NextStage(isLevelUp);
        }
    }

    private void NextStage(bool isLevelUp)
    {
        CvsBattle.instance.RefreshStage();
        if (isLevelUp)
        {
            CvsBattle.instance.ShowSkill();
        }
        else
        {
            CreateEnemy();
        }
    }

    public void FullHp(float percent = 1f)
    {
        if (_myUnit.IsDeath())
        {
            return;
        }
        _myUnit.Heal(0, percent);
    }

    public void Blood()
    {
        StartCoroutine(Util.NewEarthQuake(0.1f, 0.05f));
    }

    /// <summary>
    /// The living enemy nearest the hero, or null.
    /// </summary>
    public UnitEntity GetNearTarget()
    {
        UnitEntity nearTarget = null;
        float nearDistance = float.MaxValue;
        for (int i = 0; i < _enemyList.Count; i++)
        {
            UnitEntity enemy = _enemyList[i];
            if (enemy == null || enemy.IsDeath())
            {
                continue;
            }

            float distance = Vector2.Distance(enemy.GetPosition(), _myUnit.GetPosition());
            if (distance < nearDistance)
            {
                nearDistance = distance;
                nearTarget = enemy;
            }
        }
        return nearTarget;
    }

    /// <summary>
    /// The skill buttons' handler, by the button's name. The first six skills are offered once;
    /// Heal, Power and Speed stay on offer.
    /// </summary>
    public void OnClickSkill(GameObject btn)
    {
        switch (btn.name)
        {
            case "Multi":
                _testMulti = true;
                CvsBattle.instance.RemoveBtnSkill(btn);
                break;
            case "Guide":
                _testGuideProjectile = true;
                CvsBattle.instance.RemoveBtnSkill(btn);
                break;
            case "Loop":
                _testLoopProjectile = true;
                _myUnit.SetLoopProjectile();
                CvsBattle.instance.RemoveBtnSkill(btn);
                break;
            case "Spear":
                _testSpear = true;
                CvsBattle.instance.RemoveBtnSkill(btn);
                break;
            case "MoveAttack":
                _textMoveAttack = true;
                CvsBattle.instance.RemoveBtnSkill(btn);
                break;
            case "Copy":
                _myUnit.SetCopySpine(_copySpine);
                CvsBattle.instance.RemoveBtnSkill(btn);
                break;
            case "Heal":
                FullHp(0.3f);
                break;
            case "Power":
                _myUnit._damage += 5;
                break;
            case "Speed":
                _myUnit._attackSpeed += 0.1f;
                _myUnit._tempAttackSpeed = _myUnit._attackSpeed;
                break;
        }

        CvsBattle.instance.OnClickCancel();
    }
}
