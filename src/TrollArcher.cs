/*
 * An enemy archer that fires one pooled projectile per attack and periodically gets a timed
 * attack-speed boost. Update adds frame time to a cooldown while not boosted; when the cooldown
 * reaches its maximum, that frame starts the boost instead of running the base update. Attack
 * builds a hit, picks an impact point from the remembered and current target positions, marks it
 * on the ground, and launches the projectile.
 */
using UnityEngine;
using DG.Tweening;


public class TrollArcher : UnitEnemy
{
    [SerializeField] string _projectileName;
    [SerializeField] eProjectileType _projectileType;

    float _attackSpeedCool = 0;
    float _attackSpeedCoolMax = 0;
    bool _isAttackSpeed = false;

    /// <summary>
    /// Sets attack speed to 2 for two seconds, then restores _tempAttackSpeed and restarts the
    /// cooldown from 0.
    /// </summary>
    void AttackSpeed(){
        _isAttackSpeed = true;
        _attackSpeed = 2f;
        _attackSpeedCool = 0;

        var seq = DOTween.Sequence();
        seq.InsertCallback(2, () => 
        {
            _attackSpeed = _tempAttackSpeed;
            _attackSpeedCool = 0;
            _isAttackSpeed = false;
        });
    }

    public override void Awake()
    {
        // Starting at 3 against a maximum of 4 makes the first boost come about one second in;
        // later ones come four seconds after each boost ends.
        _attackSpeedCool = 3;
        _attackSpeedCoolMax = 4;
        base.Awake();
    }

    protected override void Update()
    {
        if(!_isAttackSpeed){
            _attackSpeedCool += Time.deltaTime;
        }

        if(_attackSpeedCool >= _attackSpeedCoolMax && !_isAttackSpeed){
            AttackSpeed(); 
        }
        else{
            base.Update();
        }
    }


    public override void Attack(){
        
        // 발사 갯수
        float interval = 2;
        // With j = 1 the body runs once, for i = 0, so plusInterval stays 0.
        for(int j = 1, i = 0; i < j; ++i){
            var hitInfo = new HitInfo();
            hitInfo._damage = GetDamage();
            hitInfo._hitType = eHitType.Projectile;
            hitInfo._fontSize = 30;
            hitInfo._fontColor = Color.white;
            hitInfo._unitEntity = this;
            hitInfo._projectileType   = _projectileType;
            hitInfo._startPos = _tsAttackPos.position;
                    
            // 인터벌
            float plusInterval = 0;
            if(i == 0){
                plusInterval = 0;
            }
            else if(i == 1){
                plusInterval -= interval;
            }
            else if(i == 2){
                plusInterval += interval;
            }

            // 슛
            {
                // If the target now stands on the other side from the remembered position, the
                // shot goes to the remembered point at y -1.34; otherwise it follows the target's
                // current x at y -1.35.
                if(_tempTargetPos.x > GetPosition().x){
                    if(_targetEntity.GetPosition().x < GetPosition().x){
                        hitInfo._endPos = new Vector3(_tempTargetPos.x + plusInterval, -1.34f, _tempTargetPos.z) ;
                    }
                    else{
                        hitInfo._endPos = new Vector3(_targetEntity.GetPosition().x + plusInterval, -1.35f, _targetEntity.GetPosition().z);
                    }
                }
                else if(_tempTargetPos.x < GetPosition().x){
                    if(_targetEntity.GetPosition().x > GetPosition().x){
                        hitInfo._endPos = new Vector3(_tempTargetPos.x + plusInterval, -1.34f, _tempTargetPos.z) ;
                    }
                    else{
                        hitInfo._endPos = new Vector3(_targetEntity.GetPosition().x + plusInterval, -1.35f, _targetEntity.GetPosition().z);
                    }
                }

                // The ground marker uses the impact x but the fixed ground height.
                var obj = MNObjectPool.instance.PopFromPool("EndPos");
                obj.transform.localScale = new Vector3(1,1,1);
                obj.transform.position = new Vector2(hitInfo._endPos.x, Util.GROUND_POS_Y);
                obj.GetComponent<EndPos>().Init(1, 0.7f);

                var projectileObj = MNObjectPool.instance.PopFromPool(_projectileName);

                projectileObj.transform.localScale = new Vector3(1,1,1);
                projectileObj.transform.position = _tsAttackPos.position;
                
                projectileObj.GetComponent<Projectile>().Init(this, hitInfo);
            }
        }
    }
}
