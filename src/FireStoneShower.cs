/*
 * Fires a pooled stone in a straight line from start to end over duration and shows an end marker
 * for duration minus 0.1 seconds. The shot ends either when Update finds a target in range or when
 * the move tween completes. RemoveObject runs once per shot because of _isEnd: it bursts at the
 * end point, hides the stone and shrinks the object for 0.5 seconds before pooling it.
 */
using DG.Tweening;
using UnityEngine;

public class FireStoneShower : MonoBehaviour {
    [SerializeField]
    AttackRangeColl _attackRangeColl;
    [SerializeField]
    Transform _transform;
    [SerializeField]
    GameObject _gameObject;
    [SerializeField]
    GameObject _goStone;

    UnitEntity _entity;
    Vector2 _endPos;
    bool _isEnd;

    public void StartAttack(UnitEntity entity, Vector2 startPos, Vector2 endPos, float duration) {
        _isEnd = false;
        _entity = entity;
        _attackRangeColl.Init(entity);
        _gameObject.SetActive(true);
        _goStone.SetActive(true);
        _transform.position = startPos;
        _endPos = endPos;
        // After an early hit this tween keeps running, and its completion is ignored by the _isEnd
        // guard; a reuse kills it first, so it cannot move or end the new shot.
        _transform.DOKill();
        _transform.DOMove(endPos, duration)
            .SetEase(Ease.Linear)
            .OnComplete(() => {
                RemoveObject();
            });

        Util.FxEndPos(endPos, duration - 0.1f);
    }

    void RemoveObject() {
        if (_isEnd) {
            return;
        }
        _isEnd = true;
        // The burst plays at the planned end point even after an early hit.
        Util.StartFX(_endPos, "FX_GroundBoom");
        _goStone.SetActive(false);
        _transform.DOScale(0f, 0.5f)
              .OnComplete(() => {
                  MNObjectPool.instance.PushToPool("FireStoneShower", _gameObject);
              });
    }

    void Update() {
        if (_isEnd) {
            return;
        }
        // Only the first listed target is hit, because the break ends the loop after it.
        for (int i = 0; i < _attackRangeColl.GetTargetList().Count; i++) {
            var hitInfo = new HitInfo();
            hitInfo._unitEntity = _entity;
            hitInfo._damage = _entity.GetDamage();
            hitInfo._fontSize = 39;
            hitInfo._fontColor = Color.red;
            _attackRangeColl.GetTargetList()[i].BeHit(hitInfo);
            RemoveObject();
            break;
        }
    }
}
