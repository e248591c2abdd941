/*
 * Moves a projectile along an arc from start to end, tilting it by its vertical step each frame,
 * and removes it with a hit effect once it is within 0.3 units of the end.
 */
using UnityEngine;

public class DragonProjectile : Projectile {

    protected override void MoveProjectile() {
        // Loop projectiles are not moved by this method.
        if (_projectileType == eProjectileType.Loop) {
            return;
        }
        _curTime += Time.deltaTime;
        Vector3 middlePoint = (_hitInfo._startPos + _hitInfo._endPos) * 0.5f;
        middlePoint -= new Vector3(0f, _gravityValue, 0f);
        Vector3 v1 = _hitInfo._startPos - middlePoint;
        Vector3 v2 = _hitInfo._endPos - middlePoint;
        // _moveSpeed works as seconds per unit of distance: a distance of 5 with _moveSpeed 0.2
        // gives a 1 second flight, and Slerp clamps percent at 1.
        float percent = _curTime / (Vector2.Distance(_hitInfo._startPos, _hitInfo._endPos) * _moveSpeed);
        Vector3 targetPos = Vector3.Slerp(v1, v2, percent) + middlePoint;

        Quaternion targetRot;
        if (_curTime > 0.01f) {
            float ts = Time.timeScale == 0 ? 1 : Time.timeScale;
            float angle = (targetPos.y - _transform.position.y) * (_rotateValue / ts);
            if (Mathf.Abs(_transform.rotation.z - angle) > 20f) {
                angle *= 0.75f;
            }
            targetRot = Quaternion.Euler(0f, _rotateY, angle);
        }
        else {
            // During the first 0.01 seconds the tilt is a fixed 10 degrees.
            targetRot = Quaternion.Euler(0f, _rotateY, 10f);
        }
        _transform.SetPositionAndRotation(targetPos, targetRot);

        if (Vector2.Distance(_transform.position, _hitInfo._endPos) < .3f) {
            RemoveObject();
            HitEffect();
        }
    }

    public override void HitEffect() {
        // An _fxSize of 0 falls back to a size of 1.5.
        if (_hitInfo._fxSize != 0) {
            Util.StartFX(transform.position, _fxName, _hitInfo._fxSize);
        }
        else {
            Util.StartFX(transform.position, _fxName, 1.5f);
        }
    }
}
