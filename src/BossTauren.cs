/*
 * Runs a boss with three timed moves on top of the base loop: a charge, a jump onto the target and
 * a ground wave. Update checks them in that order and returns as soon as one starts or is running.
 * The wave is armed by setting _waveAttackCool to -1, and Attack then releases it. The charge ends
 * either by timer or when AttackStart sees the MoveEnd state. Both paths go through StopRun, which
 * kills the timer tagged with this instance's id.
 */
using UnityEngine;
using DesignPattern;
using Spine.Unity;
using DG.Tweening;

public class BossTauren : UnitBoss {
    [SerializeField] float _waveAttackCool;   // 웨이브 어택 쿨타임
    [SerializeField] float _waveAttackCoolMax;

    [SerializeField] float _jumpAttackCool;
    [SerializeField] float _jumpAttackCoolMax;

    [SerializeField] float _runAttackCool;
    [SerializeField] float _runAttackCoolMax;

    bool _isJumpAttack;  // 점프공격을 했는지 안했는지.
    bool _isRunAttack;  // 달려가서 공격하는지 

    [SerializeField] Transform _fxPos;
    public override void Awake()
    {
        base.Awake();
        _isJumpAttack = false;
        _waveAttackCool = 0f;
    }

    protected override void Update()
    {
        if (IsDeath())
        {
            // Killing the tagged timer stops a pending StopRun from running after death.
            DOTween.Kill("RunAttack" + GetInstanceID());
            return;
        }

        // Nothing runs during the wind-up before the charge.
        if (GetState() == eState.MoveStart)
            return;

        // 달려서 공격함  
        if (_runAttackCool >= _runAttackCoolMax 
            && Util.IsAttackState(GetState()) == false 
            && RunAttack() == true)
        {
            return;
        }

        // 달려서 공격함.
        if (_isRunAttack == true)
        {
            // While charging, the base loop moves in the Run state and attacks use MoveEnd, with a
            // narrower collider offset 2 units back; the end-position marker is turned off.
            _showEndPosTime = -1;
            _moveState = eState.Run;
            _attackState = eState.MoveEnd;
            _attackRangeColl.SetColliderSizeX(4);
            _attackRangeColl.SetColliderOffsetX(-2);
            base.Update();
            return;
        }
        else
        {
            _attackRangeColl.SetColliderSizeX(5);
            _attackRangeColl.SetColliderOffsetX(0);
        }

        // 점프해서 공격함.
        if (_isJumpAttack == true)
            return;

        // 점프해서 공격함.
        if (Util.IsAttackState(GetState()) == false && _jumpAttackCool >= _jumpAttackCoolMax && JumpAttack())
        {
            return;
        }

        // -1 means the wave is armed and waiting for Attack. The cooldowns do not tick until
        // Attack sets the value back to 0.
        if (_waveAttackCool == -1)
        {
            base.Update();
            return;
        }



        // 웨이브 어택을 했는지 검사하여 다른 공격을 시전함
        if(_waveAttackCool < _waveAttackCoolMax)
        {
            _showEndPosTime = 1.3f;

        }
        else if (Util.IsAttackState(GetState()) == false)
        {
            // With the timer full and no attack playing, the wave is armed at attack speed 0.7.
            _attackSpeed = 0.7f;
            SetAnimation(eState.Attack, false);
            TargetLookDirection();
            _waveAttackCool = -1;
            return;
        }

        base.Update();

        _waveAttackCool += Time.deltaTime;
        _runAttackCool += Time.deltaTime;
        _jumpAttackCool += Time.deltaTime;
    }

    public override void AttackStart()
    {
        print(GetState().ToString());
        // An attack that starts in MoveEnd ends the charge before its timer does.
        if (GetState() == eState.MoveEnd)
        {
            print("MoveEnd");
            StopRun();
        }
    }

    // 달려가서 공격함.
    bool RunAttack()
    {
        if (_isRunAttack == true)
            return false;

        // RunAttack refuses when the target is closer than 3 units or a charge is already running.
        // The cooldown is then left full, so Update retries on the next frame.
        if (Mathf.Abs(Vector2.Distance(_targetEntity.GetPosition(), GetPosition())) < 3f)
            return false;

        _runAttackCool = 0;


        TargetLookDirection();
        SetAnimation(eState.MoveStart, false);

        // This outer delay has no id, so death is checked inside it instead.
        DOTween.Sequence().InsertCallback(0.8f,() => 
        {
            if(IsDeath() == true)
                return;

            SetAnimation(eState.Run, true);
            TargetLookDirection();
            _isRunAttack = true;
            _moveSpeed = 6;
            // The charge lasts 3.3 seconds at speed 6 unless StopRun is called first.
            DOTween.Sequence().InsertCallback(3.8f - 0.5f, () =>
            {
                StopRun();
            }).SetId("RunAttack" + GetInstanceID());
        });

        return true;

    }

    void StopRun()
    {
        // Killing the timer keeps an early stop from being followed by a second StopRun.
        DOTween.Kill("RunAttack" + GetInstanceID());
        _attackRangeColl.SetColliderSizeX(5);
        _attackRangeColl.SetColliderOffsetX(0);
        _isRunAttack = false;
        _moveSpeed = _moveSpeedtemp;
        _runAttackCool = 0;
    }

    // 점프해서 투사체 공격
    bool JumpAttack()
    {
        float distance = Mathf.Abs(Vector2.Distance(_targetEntity.GetPosition(), GetPosition()));
        if (distance < 5)
        {
            return false;
        }

        TargetLookDirection();
        _isJumpAttack = true;
        _attackSpeed = 1.3f;
        SetAnimation(eState.Attack,false);

        // The jump lands so the attack collider, offset along the facing, sits over the target.
        // With target x 10, facing 1 and collider local x 2, the boss lands at 8 and the marker
        // appears at 10.
        Vector2 endPos = new Vector2((_targetEntity.GetPosition().x - (GetDirection() * _attackRangeColl.transform.localPosition.x) ) , _targetEntity.GetPosition().y);
        
        Util.FxEndPos(new Vector2(endPos.x + GetDirection() * _attackRangeColl.transform.localPosition.x , Util.GROUND_POS_Y), 1.3f, _attackRangeColl.GetCollSize().x - 0.7f);

        // Height and duration scale with distance: 10 units gives a jump 3 units high lasting 1.2
        // seconds. The landing pushes the wave timer back one second.
        _transform.DOJump(endPos, distance * 0.3f, 1, distance * 0.12f).SetEase(Ease.Linear).OnComplete(()=>{
            _waveAttackCool--;
            _jumpAttackCool = 0;
            _isJumpAttack = false;
            _attackSpeed = _tempAttackSpeed;
        });

        return true;
    }

    void WaveAttack()
    {
        GameObject ob1 = MNObjectPool.instance.PopFromPool("FX_WaveAttack");
        ob1.transform.localScale = new Vector3(1f, 1f, 1f);
        WaveAttack waveAttack = ob1.GetComponent<WaveAttack>();
        waveAttack.StartAttack(this, _tsAttackPos.position, GetPosition().x + GetDirection() * 20 ,2.2f);
    }


    public override void Attack()
    {
        if (IsDeath() == true)
            return;

        StartCoroutine(Util.NewEarthQuake(0.1f));

        // An attack at the end of a charge is a knock with its own sound and effect, and it skips
        // the ground effect below.
        if (GetState() == eState.MoveEnd)
        {
            MGSound.instance.PlaySingleEff("FxBoom");
            Util.StartFX(GetPosition(),"FX_TaurenKnock", 1f, GetDirection());
            base.Attack();
            return;
        }

        if (_waveAttackCool == -1)
        {
            MGSound.instance.PlaySingleEff("ground_attack");
            WaveAttack();
            _waveAttackCool = 0;
            _attackSpeed = _tempAttackSpeed;
            // The restored speed is copied to the Spine time scale so the current animation uses
            // it as well.
            _spine.timeScale = _attackSpeed;
        }
        else
        {
            MGSound.instance.PlaySingleEff("ground_attack2", 0.6f);
            base.Attack();
        }

        Util.StartFX(_fxPos.position,"FX_TaurenGround",0.5f);
    }




}
