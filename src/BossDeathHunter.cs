/*
 * Runs a ranged boss with four timed moves on top of the base boss loop: a short dash when the
 * target is near, a rapid attack with a widened range, a five-arrow volley, and a slide away from
 * a nearby arena edge during which hits are ignored. Update advances the cooldowns each frame and
 * starts at most one move. Attack fires projectiles whose count and landing points depend on the
 * active move. _arrowShotCnt doubles as state: -1 means no volley, and 0 to 5 counts volley
 * arrows.
 */
using UnityEngine;
using DesignPattern;
using Spine.Unity;
using DG.Tweening;
using System;


public class BossDeathHunter : UnitBoss {

    float _speedAttackCool;
    float _speedAttackCoolMax;

    float _arrowShotCool;
    float _arrowShotCoolMax;

    float _hideCoolTime;
    float _hideCoolTimeMax;

    bool _isSpeedAttack = false;
    bool _isHideMove = false;

    int _arrowShotCnt;
    int _arrowShotCntMax;

    Vector3 _tempArrowShotPos;

    /// <summary>
    /// _arrowShotCnt starts at -1 so no volley is running, and the hide timer starts at 0, so the
    /// first slide waits at least 7 seconds.
    /// </summary>
    public override void Awake()
    {
        base.Awake();
        _dashMaxCoolTime = 2f;
        _speedAttackCoolMax = 7f;
        _arrowShotCoolMax = 10f;
        _arrowShotCnt = -1;
        _arrowShotCntMax = 5;

        _hideCoolTimeMax = 7f;
        _hideCoolTime = 0;
    }

    public override bool BeHit(HitInfo hitInfo)
    {
        // While sliding, the boss rejects every hit and returns false without calling the base
        // handler.
        if( _isHideMove == true)
            return false;

        return base.BeHit(hitInfo);
    }

    void HideMove()
    {
        // A slide needs at least one second since the last dash and 7 seconds since the last
        // slide.
        if (_isHideMove == true || _dashCoolTime < 1f )
            return;

        if (_hideCoolTime < _hideCoolTimeMax)
            return;

        // A slide starts only within 5 units of an arena end. Near the right end the boss moves -5
        // and faces left; near the left end it keeps +5 and faces right. Anywhere else nothing
        // happens, and the full hide timer retries every frame.
        float moveDist = 5;

        if (_transform.position.x > MNBattle.instance._endPosRight - 5f)
        {
            moveDist = -5f;
            _isHideMove = true;
            SetDirection(-1);
        }
        else if (_transform.position.x < MNBattle.instance._endPosLeft + 5f)
        {
            _isHideMove = true;
            SetDirection(1);
        }

        if (_isHideMove == true)
        {
            // Layer 14 lasts for the slide; the tween's completion callback restores layer 10, the
            // collider, the flag and full opacity.
            this.gameObject.layer = 14;   // Hide
            _hideCoolTime = 0;

            GameObject fx1 = MNObjectPool.instance.PopFromPool("FX_DethHunterSkill");
            fx1.transform.localScale = new Vector3(1,1,1);
            fx1.transform.position = GetPosition();
            fx1.SetActive(true);

            // The running colour tween for this instance is killed first, so it cannot overwrite
            // the transparent shader colour and the half-alpha skeleton set next.
            DOTween.Kill("SPINE_COLOR" + GetInstanceID(),false);
            SetSpineColorShader(new Color(1f,1f,1f,0f));

            _spine.skeleton.SetColor(new Color(1,1,1,0.5f));

            SetAnimation(eState.Move, true);
            DashEffect(new Color(0,0,0,0.4f), -1, 0.375f);
            _transform.DOMoveX(GetPosition().x + moveDist, 0.75f).SetEase(Ease.Linear).OnComplete(() =>
            {
                _dashCoolTime = 0;
                this.gameObject.layer = 10;
                this.GetComponent<CapsuleCollider2D>().enabled = true;
                _isHideMove = false;
                _spine.skeleton.SetColor(new Color(1, 1, 1, 1));
            });

        }
    }

    protected override void Update()
    {
        if (IsDeath() == true)
            return;

        if (IsDash() == true )
            return;

        HideMove();
        // No cooldown ticks while sliding, because Update returns here until the tween completes.
        if (_isHideMove == true)
            return;

        // ArrowShot sets _arrowShotCnt to 0 without returning, which blocks the speed attack and
        // dash checks below for this frame.
        if (_arrowShotCnt == -1 && _arrowShotCool >= _arrowShotCoolMax && Util.IsAttackState(GetState()) == false && _isSpeedAttack == false)
        {
            ArrowShot();
        }

        if (_arrowShotCnt == -1 && _speedAttackCool >= _speedAttackCoolMax && Util.IsAttackState(GetState()) == false && _isSpeedAttack == false)
        {
            SpeedAttack();
            return;
        }

        // The dash fires only when the target is closer than 5 units and the 2-second dash
        // cooldown has run.
        if(_arrowShotCnt == -1 && _dashCoolTime >= _dashMaxCoolTime && Util.IsAttackState(GetState()) == false
            && Mathf.Abs(Vector2.Distance(_targetEntity.GetPosition(), GetPosition())) < 5 )
        {
            SetAnimation(eState.Move,true);
            base.Dash(-2.5f, 0.15f, 1f);
            _dashCoolTime = 0f;
            return;
        }

        // The volley timer is held during a volley and the speed-attack timer during a speed
        // attack, so each cooldown counts from the end of its move.
        if(_arrowShotCnt  == -1)
            _arrowShotCool += Time.deltaTime;

        if (_isSpeedAttack == false)
            _speedAttackCool += Time.deltaTime;

        _hideCoolTime += Time.deltaTime;
        _dashCoolTime += Time.deltaTime;
        base.Update();
    }

    void ArrowShot()
    {
        // Attack speed 5 lasts for the whole volley; Attack restores it after the fifth arrow.
        _attackSpeed = 5f;
        _arrowShotCnt = 0;
        GameObject ob1 = MNObjectPool.instance.PopFromPool("FX_DethHunterSkill");
        ob1.transform.localScale = new Vector3(1, 1, 1);
        ob1.transform.position = GetPosition();
        ob1.SetActive(true);
    }

    void SpeedAttack()
    {
        this._isSpeedAttack = true;
        _attackSpeed = 3f;
        // The collider width is saved so the 1.5-second callback can restore it after it is
        // widened to 30.
        float tempCollSizeX = _attackRangeColl.GetColliderSizeX();
        _attackRangeColl.SetColliderSizeX(30f);
        DOTween.Sequence().InsertCallback(1.5f, () =>
        {
                _speedAttackCoolMax = UnityEngine.Random.Range(7, 12);
                _attackRangeColl.SetColliderSizeX(tempCollSizeX);
                _speedAttackCool = 0f;
                _isSpeedAttack = false;
                _attackSpeed = _tempAttackSpeed;
                // Random.Range with int arguments excludes the upper bound, so the next wait is a
                // whole 5 to 9 seconds.
                _speedAttackCoolMax = UnityEngine.Random.Range(5, 10);

        });

    }

    public override void Attack()
    {
        if (IsDeath() == true)
            return;

        TargetLookDirection();
        PlayAttackSound(1);

        float offset_gap = 3f;
        // Skin 02 fires two arrows and skin 03 fires three; a speed attack or a volley always
        // fires one.
        int attack_cnt = 1;
        if (_spine.initialSkinName == "02")
            attack_cnt = 2;
        if (_spine.initialSkinName == "03")
            attack_cnt = 3;
        if (_isSpeedAttack == true)
            attack_cnt = 1;

        if (_arrowShotCnt != -1)
            attack_cnt = 1;

        for (int i = 0; i < attack_cnt; i++)
        {
            HitInfo hitInfo = new HitInfo();
            hitInfo._damage = GetDamage();
            hitInfo._hitType = eHitType.Projectile;
            hitInfo._fontSize = 30;
            hitInfo._fontColor = Color.white;
            hitInfo._unitEntity = this;
            hitInfo._projectileType = this._projectileType;
            hitInfo._projectileScale = 0.5f;
            hitInfo._startPos = _tsAttackPos.position;


            // The spread offsets are 0, -3 and +3 units on the x axis.
            float offset = 0;
            if (i == 0)
                offset = 0f;
            else if (i == 1)
                offset -= offset_gap;
            else if (i == 2)
                offset += offset_gap;

            // Volley arrows ignore the spread. The counter rises once per arrow, which gives
            // offsets 2, 4, 6, 8 and 10.
            if (_arrowShotCnt != -1)
            {
                _arrowShotCnt++;
                offset = 2 * _arrowShotCnt;
            }

            // If the remembered target position and the target's current position lie on opposite
            // sides of the boss, the arrow lands at the remembered x at -1.34. Otherwise it
            // follows the current target x at -1.35. When the remembered x equals the boss x,
            // neither branch sets _endPos.
            if (_tempTargetPos.x > GetPosition().x)
            {
                if (_targetEntity.GetPosition().x < GetPosition().x)
                {
                    hitInfo._endPos = new Vector3(_tempTargetPos.x + offset, -1.34f, _tempTargetPos.z);
                }
                else
                {
                    hitInfo._endPos = new Vector3(_targetEntity.GetPosition().x + offset, -1.35f, _targetEntity.GetPosition().z);
                }
            }
            else if (_tempTargetPos.x < GetPosition().x)
            {
                if (_targetEntity.GetPosition().x > GetPosition().x)
                {
                    hitInfo._endPos = new Vector3(_tempTargetPos.x + offset, -1.34f, _tempTargetPos.z);
                }
                else
                {
                    hitInfo._endPos = new Vector3(_targetEntity.GetPosition().x + offset, -1.35f, _targetEntity.GetPosition().z);
                }
            }

            if(_arrowShotCnt  != -1 )
            {
                // During a volley the landing point is measured from the boss along its facing, so
                // the five arrows walk outward from 2 to 10 units ahead.
                hitInfo._endPos = new Vector3(GetPosition().x + GetDirection() * offset, -1.35f, _targetEntity.GetPosition().z);
            }


            GameObject ob1 = MNObjectPool.instance.PopFromPool(_projectileName);
            ob1.transform.localScale = new Vector3(1f, 1f, 1f);
            ob1.transform.position = this._tsAttackPos.position;
            DeathHunterProjectile deathHunterProjectile = ob1.GetComponent<DeathHunterProjectile>();
            deathHunterProjectile.Init(this, hitInfo);

            if (_arrowShotCnt != -1)
            {
                deathHunterProjectile.StartArrowShot();
                // After the fifth arrow the volley ends, and the next one waits a whole 5 to 9
                // seconds.
                if(_arrowShotCntMax <= _arrowShotCnt)
                {
                    _attackSpeed = _tempAttackSpeed;
                    _arrowShotCnt = -1;
                    _arrowShotCool = 0;
                    _arrowShotCoolMax = UnityEngine.Random.Range(5, 10);
                }
            }

            // The fifth volley arrow reaches this check after the counter was reset to -1, so it
            // takes the distance-based branch.
            if (_arrowShotCnt != -1)
            {
                Util.FxEndPos(new Vector2(hitInfo._endPos.x , Util.GROUND_POS_Y), 1, 0.7f);
            }
            else
            {
                // The marker duration is the boss-to-landing distance multiplied by the
                // projectile's _moveSpeed; for example, 4 units at speed 0.25 gives 1 second.
                float durationTime = Mathf.Abs(Vector2.Distance(hitInfo._endPos, GetPosition()));
                Util.FxEndPos(new Vector2(hitInfo._endPos.x, Util.GROUND_POS_Y), durationTime * deathHunterProjectile._moveSpeed, 0.7f);
            }
        }
    }
}
