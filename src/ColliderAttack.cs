/*
 * Deals a one-shot area hit: the pooled object is shown, sized to collSize and bound to the
 * attacker. After 0.05 seconds each target in the range collider's list takes the attacker's
 * damage, and the object returns to the "ColliderAttack" pool.
 */
using DG.Tweening;
using UnityEngine;

public class ColliderAttack : MonoBehaviour {
    [SerializeField]
    UnitEntity _entity;
    [SerializeField]
    AttackRangeColl _attackRangeColl;
    [SerializeField]
    Transform _transform;
    [SerializeField]
    GameObject _gameObject;

    public void Attack(UnitEntity entity, Vector2 collSize) {
        _gameObject.SetActive(true);
        _entity = entity;
        _attackRangeColl.Init(_entity);
        _transform.localScale = collSize;

        // Targets are read after the delay, not at the moment the collider is resized.
        DOTween.Sequence().InsertCallback(0.05f, () => {
            for (int i = 0; i < _attackRangeColl.GetTargetList().Count; i++) {
                var hitInfo = new HitInfo();
                hitInfo._unitEntity = _entity;
                hitInfo._damage = _entity.GetDamage();
                hitInfo._fontSize = 39;
                hitInfo._fontColor = Color.red;
                _attackRangeColl.GetTargetList()[i].BeHit(hitInfo);
            }

            MNObjectPool.instance.PushToPool("ColliderAttack", _gameObject);
        });
    }
}
