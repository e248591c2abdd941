/*
 * Boss enemy that enters a one-time anger mode at 40% HP or below and drops gem items when it
 * dies. Update runs the anger check before the base enemy update. Death sets the drop count and
 * rates from boss mode when it is set, and from the stage number otherwise. It then hides the
 * ground effect and runs the base death.
 */
using DG.Tweening;
using UnityEngine;

public class UnitBoss : UnitEnemy
{
    [SerializeField]
    private GameObject _goAngerModeFx;
    [SerializeField]
    public string _projectileName;
    [SerializeField]
    public eProjectileType _projectileType;
    private bool _isAngerMode;

    [SerializeField]
    public GameObject _goFxGround;
    public override void Awake()
    {
        _isAngerMode = false;
        _goAngerModeFx.SetActive(false);
        base.Awake();
    }

    private void AngerMode()
    {
        if (_isAngerMode || IsDeath())
        {
            return;
        }

        if (GetHpPercent() > 0.4f)
        {
            return;
        }

        _goAngerModeFx.SetActive(true);
        _isAngerMode = true;
        // The boost is based on _tempAttackSpeed and written back to it, so both fields hold the
        // angered value; for example 1.0 becomes 1.75.
        _attackSpeed = _tempAttackSpeed + 0.75f;
        _tempAttackSpeed = _attackSpeed;
        _moveSpeed = 3;
        _moveSpeedtemp = _moveSpeed;
    }

    protected override void Death()
    {
        // The normal count is stage / 10 clamped to 1..4: stage 7 gives 1, stage 25 gives 2 and
        // stage 60 gives 4.
        int dropCount = MNBattle.instance._stageNo / 10;
        if (dropCount > 4)
        {
            dropCount = 4;
        }

        if(dropCount == 0)
        {
            dropCount = 1;
        }

        // Any boss mode other than -1 overrides that count with 3 drops, or 6 at or above
        // MAX_GEM_RATE. Each drop is rated boss mode + 1, capped at MAX_GEM_RATE, and the game
        // returns to the lobby after 1.5 seconds.
        if (MNData.instance._bossMode != -1)
        {
            dropCount = 3;
            if (MNData.instance._bossMode >= Util.MAX_GEM_RATE)
            {
                dropCount = 6;
            }

            for (int i = 0; i < dropCount; i++)
            {
                Item item = new Item();
                item._noti = true;
                // Integer Random.Range excludes its upper bound, so colors run from 1 to 4.
                item._color = Random.Range(1, 5);
                if(MNData.instance._bossMode >= Util.MAX_GEM_RATE)
                {
                    item._rate = Util.MAX_GEM_RATE;
                }
                else
                {
                    item._rate = MNData.instance._bossMode + 1;
                }

                // A pickup object is spawned at the boss only for items that AddItem accepts.
                if (MNData.instance.AddItem(item))
                {
                    GameObject go = MNObjectPool.instance.PopFromPool("GetItem");
                    go.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
                    go.transform.position = GetPosition();
                    go.GetComponent<GetItem>().Init(item);
                }

            }
            Sequence sequence = DOTween.Sequence();
            sequence.InsertCallback(1.5f, () =>
            {
                CvsBattle.instance.GoLobby();
            });
        }
        else
        {
            for (int i = 0; i < dropCount; i++)
            {
                Item item = new Item();
                item._noti = true;
                item._color = Random.Range(1, 5);
                // One drop in five is upgraded, to rate 3 above stage 50 and 2 otherwise; the rest
                // get 2 or 1.
                if (Random.Range(0, 5) == 0)
                {
                    if (MNBattle.instance._stageNo > 50)
                    {
                        item._rate = 3;
                    }
                    else { item._rate = 2; }
                }
                else if (MNBattle.instance._stageNo > 50)
                {
                    item._rate = 2;
                }
                else
                {
                    item._rate = 1;
                }

                if (MNData.instance.AddItem(item))
                {
                    GameObject go = MNObjectPool.instance.PopFromPool("GetItem");
                    go.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
                    go.transform.position = GetPosition();
                    go.GetComponent<GetItem>().Init(item);
                }

            }
        }

        if (_goFxGround != null)
        {
            _goFxGround.SetActive(false);
        }

        base.Death();

    }
    protected override void Update()
    {
        AngerMode();
        base.Update();
    }

}
