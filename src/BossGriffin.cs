/*
 * Runs a boss that hops toward its target whenever a teleport can start and, on a timer, teleports
 * above the target to drop three growing thunder strikes. Update blocks everything while a thunder
 * or a teleport is running. Otherwise it ticks the thunder and teleport cooldowns, tries a hop,
 * and runs the base loop only when no hop starts. The attached multi-shot component handles
 * Attack.
 */
using UnityEngine;
using DesignPattern;
using Spine.Unity;
using DG.Tweening;
public class BossGriffin : UnitBoss {

    public MultiShot1 _multiShot1;
    public Teleport _teleport;
    [SerializeField] float _thunderCool;
    [SerializeField] float _thunderCoolMax;

    bool _isThunder;
    public override void Awake()
    {
        _teleportCnt = 0;
        base.Awake();
    }

    // 공중에서 번개를 떨어뜨림
    public void Thunder()
    {
        _isThunder = true;
        // The teleport cooldown is filled to its maximum just before StartTeleport moves the boss
        // over the target at height 0.53.
        _teleport._coolTime = _teleport._coolTimeMax;
        SetAnimation(eState.Idle, true);
        _teleport.StartTeleport(0.5f, new Vector3(_targetEntity.GetPosition().x, 0.53f, GetPosition().z), "FX_GriffinTeleport", () =>
        {
            // After arrival, strikes land at 1, 1.5 and 2 seconds with hit areas 4, 6 and 8 wide.
            // The first two strikes also show a marker for the next, larger strike.
            Util.FxEndPos(new Vector2(GetPosition().x, Util.GROUND_POS_Y), 0.9f, 4f);
            DOTween.Sequence().InsertCallback(1f, () =>
            {
                MGSound.instance.PlaySingleEff("FxBoom");
                StartCoroutine(Util.NewEarthQuake(0.1f));
                Util.StartFX(GetPosition(), "FX_GriffinSkill",5f);
                Util.FxEndPos(new Vector2(GetPosition().x , Util.GROUND_POS_Y), 0.4f, 6f);
                Util.OnColliderAttack(this, new Vector2(4, 4), GetPosition());
            });

            DOTween.Sequence().InsertCallback(1.5f, () =>
            {
                StartCoroutine(Util.NewEarthQuake(0.1f));
                MGSound.instance.PlaySingleEff("FxBoom");
                Util.StartFX(GetPosition(), "FX_GriffinSkill",6f);
                Util.FxEndPos(new Vector2(GetPosition().x , Util.GROUND_POS_Y), 0.4f, 8f);
                Util.OnColliderAttack(this, new Vector2(6, 6), GetPosition());
            });

            DOTween.Sequence().InsertCallback(2f, () =>
            {
                StartCoroutine(Util.NewEarthQuake(0.1f));
                MGSound.instance.PlaySingleEff("FxBoom");
                Util.StartFX(GetPosition(), "FX_GriffinSkill",7f);
                Util.OnColliderAttack(this, new Vector2(8, 8), GetPosition());
                _thunderCool = 0f;
                _isThunder = false;
                // The float overload of Random.Range includes both bounds, so the next thunder
                // waits 7 to 14 seconds.
                _thunderCoolMax = UnityEngine.Random.Range(7f, 14f);
            });
        }); 

    }

    int _teleportCnt;
    protected override void Update()
    {
        if (IsDeath() == true)
            return;

        if(_isThunder == true)
            return;

        if (_teleport._isTeleport == true)
            return;

        if (_thunderCool >= _thunderCoolMax)
        {
            Thunder();
            return;
        }

        _thunderCool += Time.deltaTime;
        
        _teleport._coolTime += Time.deltaTime;

        bool isTeleport = false;
        // Each hop moves 3 units toward the target's side. Even hops stay on the ground at -0.92;
        // odd hops pick a height from -0.92 to 0.53.
        float px = _targetEntity.GetPosition().x > GetPosition().x ? 3f : -3f;
        if (_teleportCnt % 2 == 0)
        {
            isTeleport = _teleport.StartTeleport(0.5f, new Vector3(GetPosition().x + px, -0.92f, GetPosition().z), "FX_GriffinTeleport");
        }
        else
        {
            isTeleport = _teleport.StartTeleport(0.5f, new Vector3(GetPosition().x + px, UnityEngine.Random.Range(-0.92f, 0.53f), GetPosition().z), "FX_GriffinTeleport");
        }


        // The hop count advances only when a teleport actually starts, and the base loop is
        // skipped that frame.
        if (isTeleport == true)
        {
            _teleportCnt++;
        }
        else
        {
            base.Update();
        }
    }
    public override void Attack()
    {
        if (IsDeath() == true)
            return;

        PlayAttackSound(1);
        _multiShot1.Attack(-1.34f);
    }

}
