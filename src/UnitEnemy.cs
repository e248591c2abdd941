/*
 * Base enemy behavior. Each frame, Update moves dead units to layer 11 and stops, waits out a
 * running jump attack, then tries a jump attack, then a dash, and otherwise walks toward or
 * attacks _targetEntity. BeHit subtracts damage; at zero HP it can start a delayed poison blast
 * before Death, and otherwise it applies crowd control, damage text and an HP refresh. The layer
 * is 10 while moving and 11 while attacking or dead.
 */
using DG.Tweening;
using UnityEngine;
using Spine.Unity;

public class UnitEnemy : UnitEntity
{
    [SerializeField]
    public UnitEntity _targetEntity;
    protected eState _attackState;
    protected eState _moveState;
    [SerializeField]
    private bool _isEnemyDash;
    [SerializeField]
    private bool _jumpAttackCheck;
    private bool _jumpAttackIng;
    /// <summary>
    /// -1 means no marker is pending; when set, the next attack shows an end-position marker for
    /// that many seconds and resets the value to -1.
    /// </summary>
    protected float _showEndPosTime = -1;
    [SerializeField]
    private bool _isDeathPoison;
    public override void Awake()
    {
        base.Awake();
        _tempAttackSpeed = _attackSpeed;
        _showEndPosTime = -1;
        _attackState = GetBaseAttackState();
        _moveState = eState.Move;
        if (_isEnemyDash)
        {
            // Dashing enemies start with zero cooldown, so the first dash waits the full
            // _dashMaxCoolTime.
            _dashCoolTime = 0;
        }
    }

    void PoisonDeath(float delay)
    {
        // Shows a ground marker for the delay, then plays the blast sound and effect and runs a 2
        // x 2 collider attack at the unit's position.
        Util.FxEndPos(new Vector2(GetPosition().x, Util.GROUND_POS_Y), delay, 2.0f);

        Sequence sequence = DOTween.Sequence();
        sequence.InsertCallback(delay, () =>
        {
            MGSound.instance.PlaySingleEff("SkulBoom", 0.8f);
            Util.StartFX(new Vector2(GetPosition().x, Util.GROUND_POS_Y), "FX_Poison", 1.3f);
            Util.OnColliderAttack(this, new Vector2(2.0f, 2.0f), GetPosition());

        });
    }
    private bool EnemyDash()
    {
        // Dashes only once the cooldown is full and the target is 2 to 5.5 units away; the
        // cooldown builds only while the unit isn't dashing.
        if (_isEnemyDash && _dashCoolTime >= _dashMaxCoolTime && !IsDash())
        {
            float distance = Mathf.Abs(Vector2.Distance(_targetEntity.GetPosition(), GetPosition()));
            if (distance <= 5.5f && distance >= 2)
            {
                Dash(2f, 0.3f);
                return true;
            }
        }

        if (_isEnemyDash && !IsDash())
        {
            _dashCoolTime += Time.deltaTime;
        }

        return false;
    }

    bool JumpAttack()
    {
        if (_jumpAttackIng)
        {
            return false;
        }
        // Jumps only when the target is 5 to 9 units away. A jump clears _jumpAttackCheck, and the
        // landing callback sets it again 2 seconds later.
        float distance = Mathf.Abs(Vector2.Distance(_targetEntity.GetPosition(), GetPosition()));
        if (distance > 9f)
        {
            return false;
        }

        if (distance < 5.0f)
        {
            return false;
        }

        _jumpAttackIng = true;
        _jumpAttackCheck = false;
        TargetLookDirection();

        SetAnimation(eState.Move, true);
        _spine.timeScale = 1.5f;
        // Flight time and arc height grow with distance: at 8 units the jump lasts 0.88 s with
        // height 1.6, and the landing sound plays at 0.68 s.
        float time = distance * 0.11f;
        // The landing x is set back by the attack collider's local x along the facing direction,
        // so the collider, not the pivot, lands on the target.
        Vector2 v2 = new Vector2(_targetEntity.GetPosition().x - GetDirection() * _attackRangeColl.transform.localPosition.x, _targetEntity.GetPosition().y);

        Util.FxEndPos(new Vector2(v2.x, Util.GROUND_POS_Y), time, 2.0f);

        Sequence sequence = DOTween.Sequence();
        sequence.InsertCallback(time - 0.2f, () =>
        {
            MGSound.instance.PlaySingleEff("ground_attack2", 0.8f);
        });
        _transform.DOJump(v2, distance * 0.2f, 1, time).SetEase(Ease.Linear).OnComplete(() =>
        {
            // A unit that died in mid-jump skips the landing hit and effect.
            if (IsDeath())
            { return; }

            Util.OnColliderAttack(this,
                new Vector2(2.0f, 2.0f),
                new Vector2(GetPosition().x, Util.GROUND_POS_Y));

            Util.StartFX(new Vector2(GetPosition().x, Util.GROUND_POS_Y + 0.2f), "FX_OrcDefenderGround", 1.0f, GetDirection());

            _spine.timeScale = 1;
            _jumpAttackIng = false;
            Sequence checkSequence = DOTween.Sequence();
            checkSequence.InsertCallback(2, () =>
            {
                _jumpAttackCheck = true;
            });
        });
        return true;


    }
    protected virtual void Update()
    {
        if (IsDeath())
        {
            gameObject.layer = 11;
            return;
        }

        if (_jumpAttackIng)
        {
            return;
        }

        if (_jumpAttackCheck)
        {
            if (JumpAttack())
            { return; }
        }

        if (EnemyDash())
        {
            return;
        }

        if (IsDash())
        {
            return;
        }

        UpdateMove();
    }


    public override bool BeHit(HitInfo hitInfo)
    {
        if (IsDeath())
        {
            return false;
        }

        // Freezing only skips the hit effect; damage is still subtracted.
        if (!_isFreeze)
        {
            BeHitEffect(hitInfo);
        }
        _hp -= hitInfo._damage;
        if (_hp <= 0)
        {
            if (_isDeathPoison)
            {
                PoisonDeath(0.4f);
            }

            if (GetTeamType() == eTeamType.Enemy && _unitType != eUnitType.Boss)
            {
                MNBattle.instance.Blood();
            }
            _hpBar.gameObject.SetActive(false);
            Death();
            return true;
        }
        BeHitCC(hitInfo);
        BeHitDamageText(hitInfo);
        RefreshHp();
        return false;
    }

    void UpdateMove()
    {
        if (GetState() == eState.Stun)
        {
            return;
        }

        if (!_isAttackIng)
        {
            if (!UpdateAttackCheck())
            {
                TargetLookDirection();
                Move(GetDirection(), _moveState);
                _moveState = eState.Move;
                gameObject.layer = 10;
            }
            else
            {
                if (_showEndPosTime != -1)
                {
                    Util.FxEndPos(new Vector2(_attackRangeColl.transform.position.x, Util.GROUND_POS_Y),
                        _showEndPosTime,
                        _attackRangeColl.GetCollSize().x);
                    _showEndPosTime = -1;
                }

                // _attackState starts as the base attack state set in Awake and becomes Attack
                // after the first attack animation.
                SetAnimation(_attackState);
                _attackState = eState.Attack;
                _tempTargetPos = _targetEntity.GetPosition();
                gameObject.layer = 11;
            }
        }

    }

    protected void TargetLookDirection()
    {
        if (_targetEntity != null)
        {
            if (_transform.position.x > _targetEntity.GetPosition().x)
            {
                SetDirection(-1);
            }
            else
            {
                SetDirection(1);
            }
        }
    }
}
