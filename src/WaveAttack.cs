/*
 * Drives a pooled wave effect that slides horizontally from a start point to an x target, damaging
 * the first target its collider reports. StartAttack sets the owner and collider, faces the wave
 * along its path and tweens it. When the slide ends, the wave shrinks over 0.5 s, clears the
 * collider list and returns to the pool.
 */
using UnityEngine;
using DG.Tweening;

public class WaveAttack : MonoBehaviour
{
    UnitEntity _entity;

    [SerializeField] AttackRangeColl _attackRangeColl;
    [SerializeField] Transform _transform;
    [SerializeField] GameObject _gameObject;

    public void StartAttack(UnitEntity entity, Vector3 startPos, float endPosX, float duration){
        _entity = entity;
        _attackRangeColl.Init(entity);
        _gameObject.SetActive(true);
        _transform.position = startPos;
        // A start x greater than endPosX means travelling toward smaller x, so the wave is turned
        // 180 degrees about y.
        if(_transform.position.x > endPosX){
            // 오른쪽
            _transform.rotation = Quaternion.Euler(0, 180, 0);
        }
        else{
            // 왼쪽
            _transform.rotation = Quaternion.Euler(0, 0, 0);
        }

        _transform.DOMoveX(endPosX, duration).SetEase(Ease.Linear)
                                .OnComplete(()=>
                                {
                                    _transform.DOScale(0.2f, 0.5f).OnComplete(()=>
                                    {
                                        _attackRangeColl.ClearList();
                                        _entity = null;
                                        MNObjectPool.instance.PushToPool("FX_WaveAttack", _gameObject);
                                    });
                                });
    }

    void Update()
    {
        if(_entity == null){
            return;
        }

        for(int i = 0; i < _attackRangeColl.GetTargetList().Count; ++i){
            var hitInfo = new HitInfo();



            hitInfo._unitEntity = _entity;
            hitInfo._damage = _entity.GetDamage();
            hitInfo._fontSize = 39;
            hitInfo._fontColor = Color.red;

            var target = _attackRangeColl.GetTargetList()[i];
            target.BeHit(hitInfo);
            // Clearing _entity makes each wave hit at most one target, once; later frames return
            // early.
            _entity = null;
            break;
        }

    }
}
