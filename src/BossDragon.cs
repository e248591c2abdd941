/*
 * Runs a boss that fires a five-projectile fan, sometimes swaps its normal attack for a black hole
 * that pulls the target, and every few seconds vanishes and reappears nearby. Update applies the
 * black-hole pull first, then either starts the reappearance move or ticks both cooldowns and
 * hands over to the base loop. The move parks the boss away from the arena, and a delayed callback
 * places it at its new spot. _isMoveBat blocks Update and Attack until that callback runs.
 */
using UnityEngine;
using DesignPattern;
using Spine.Unity;
using DG.Tweening;

public class BossDragon : UnitBoss {
    float _moveBatCool;
    float _moveBatCoolMax;

    float _blackHoleCool;
    float _blackHoleCoolMax;

    bool _isMoveBat;
    bool _isBlackHole;

    int _moveBatCnt;

    Transform _tsBlackHole;


    public override void Awake()
    {
        base.Awake();
        _moveBatCnt = 0;
        _dashCoolTime = 0;
        _dashMaxCoolTime = 5f;
        _moveBatCoolMax = 3f;
        _blackHoleCoolMax = 10f;
        _isMoveBat = false;

        _tsBlackHole = null;
    }

    protected override void Update()
    {
        if (IsDeath() == true)
            return;

        // 블랙홀이 생성되있는 동안 블랙홀의 중심으로 플레이어 캐릭터를 당김
        if(_isBlackHole == true && _tsBlackHole != null )
        {
            // The pull is a fixed 0.05 units per frame, so its strength follows the frame rate. It
            // runs before the dash and move checks, so it continues during both.
            if(_targetEntity.GetPosition().x > _tsBlackHole.position.x)
            {  
                _targetEntity.SetPosition(new Vector3(_targetEntity.GetPosition().x - 0.05f, _targetEntity.GetPosition().y, _targetEntity.GetPosition().z));
            }
            else
            {
                _targetEntity.SetPosition(new Vector3(_targetEntity.GetPosition().x + 0.05f, _targetEntity.GetPosition().y, _targetEntity.GetPosition().z));
            }
        }

        if (IsDash() == true )
            return;

        if (_isMoveBat == true)
            return;

        // The move waits 3 seconds and never starts during an attack.
        if (_moveBatCool >= _moveBatCoolMax && Util.IsAttackState(GetState()) == false)
        {
            this.MoveBat();
            return;
        }

        _blackHoleCool += Time.deltaTime;
        _moveBatCool += Time.deltaTime;

        base.Update();
    }


    // 블랙홀 스킬을 캐스팅
    void BlackHole()
    {
        MGSound.instance.PlaySingleEff("FxBoom");
        // Setting _isBlackHole, together with _tsBlackHole below, turns on the pull in Update.
        _isBlackHole = true;

        HitInfo hitInfo = new HitInfo();
        hitInfo._damage = GetDamage();
        hitInfo._hitType = eHitType.Projectile;
        hitInfo._fontSize = 30;
        hitInfo._fontColor = Color.white;
        hitInfo._unitEntity = this;
        hitInfo._projectileType = eProjectileType.Loop;
        hitInfo._startPos = new Vector2(GetPosition().x , 1.2f);
        hitInfo._fxSize = 6;

        GameObject ob1 = MNObjectPool.instance.PopFromPool("BlkackHole");
        ob1.transform.localScale = new Vector3(1, 1, 1);
        ob1.transform.position = new Vector2(GetPosition().x , 1.2f);
        Projectile projectile = ob1.GetComponent<Projectile>();
        projectile.Init(this, hitInfo);

        _tsBlackHole = ob1.transform;

        // After 3 seconds the pull stops first, then the projectile is removed and its hit effect
        // is played.
        DOTween.Sequence().InsertCallback(3f, () =>
        {
            _tsBlackHole = null;
            _isBlackHole = false;
            projectile.RemoveObject();
            projectile.HitEffect();
        });
    }

    public override void Attack()
    {
        if (IsDeath() == true)
            return;

        if (_isMoveBat == true)
            return;

        // 블랙홀 스킬을 캐스팅
        if(_blackHoleCool >=  _blackHoleCoolMax)
        {
            // A ready black hole replaces the whole fan for that attack, and its 10-second timer
            // restarts.
            BlackHole();
            _blackHoleCool = 0f;
            return;
        }

        PlayAttackSound(1);

        float offset_gap = 2.5f;
        // j runs from -1 to 3, so with a 2.5 gap the offsets are -2.5, 0, 2.5, 5 and 7.5. The fan
        // leans toward positive x whichever way the boss faces.
        for(int i = 0,j=-1; i < 5; j++,i++)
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
            float offset = offset_gap * j;

            // The projectile aims at the remembered x only when the target has since crossed to
            // the other side of the boss; otherwise it aims where the target stands now.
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

            GameObject ob1 = MNObjectPool.instance.PopFromPool(_projectileName);
            ob1.transform.localScale = new Vector3(1f, 1f, 1f);
            ob1.transform.position = this._tsAttackPos.position;
            Projectile projectile = ob1.GetComponent<Projectile>();
            projectile.Init(this,hitInfo);

            float durationTime = Mathf.Abs(Vector2.Distance(hitInfo._endPos, GetPosition()));
            // The marker duration is distance times the projectile's _moveSpeed, with marker size
            // 1.
            Util.FxEndPos(new Vector2(hitInfo._endPos.x, Util.GROUND_POS_Y), durationTime * projectile._moveSpeed, 1f);
        }
    }

    void MoveBat()
    {
        SetAnimation(eState.Move, true);
        _isMoveBat = true;
        _moveBatCool = 0f;

        GameObject ob = MNObjectPool.instance.PopFromPool("MoveBat");
        ob.transform.localScale = new Vector3(1f, 1f, 1f);


        MoveBat moveBat = ob.GetComponent<MoveBat>();

        Util.StartFX(new Vector2(GetPosition().x, GetPosition().y + 1.5f), "FX_DragonHide",1f);
        // The new spot is 2 to 4 units ahead in the facing direction. Even-numbered moves,
        // starting with the first, land on the ground at -1.5; odd ones land at a random height
        // from -1.22 to 0.53.
        Vector2 endPos = new Vector2(GetPosition().x + UnityEngine.Random.Range(2f, 4f) * GetDirection(), UnityEngine.Random.Range(-1.22f, 0.53f));
        if(_moveBatCnt % 2 == 0)
        {
            endPos = new Vector2(GetPosition().x + UnityEngine.Random.Range(2f, 4f) * GetDirection(), -1.5f);
        }
        moveBat.StartMove(GetPosition(), endPos, 0.9f, GetDirection());
        // The bat animation runs for 0.9 seconds, and the boss reappears 0.3 seconds after it
        // ends.
        DOTween.Sequence().InsertCallback(1.2f,()=>
            {
                _transform.position = endPos;
                _isMoveBat = false;
                Util.StartFX(new Vector2(endPos.x, endPos.y + 1.5f), "FX_DragonHide",1f);
            }
        );

        // Until the callback the boss waits at (99, 99). Raising the count switches the
        // ground-or-air choice for the next move.
        _transform.position = new Vector2(99, 99);
        _moveBatCnt++;

    }
}
