/*
 * Projectile that either flies a curved arc from start to end or, in arrow-shot mode, rises and
 * drops straight onto the end point. It then plays a hit animation before the base RemoveObject.
 * Once _end is set, Attack, MoveProjectile and further RemoveObject calls do nothing.
 */
using DG.Tweening;
using UnityEngine;
using Spine.Unity;
using Random = UnityEngine.Random;

public class DeathHunterProjectile : Projectile
{
    [SerializeField] private SkeletonAnimation _spineDamage = default;
    [SerializeField] private Transform _tsScale = default;
    private bool _end = false;
    private bool _isArrowShot = false;
    /// <summary>
    /// Resets both flags for reuse from the pool, restarts the looping "Attack" animation and
    /// applies any nonzero _projectileScale before base.Init.
    /// </summary>
    public override void Init(UnitEntity unitEntity, HitInfo hitInfo, UnitEntity targetUnitEntity = null)
    {
        _isArrowShot = false;
        _end = false;
        if (_spineDamage != null)
        {
            _spineDamage.state.SetAnimation(0, "Attack", true);
        }
        if (hitInfo._projectileScale != 0f)
        {
            _tsScale.localScale = new Vector3(hitInfo._projectileScale, hitInfo._projectileScale, hitInfo._projectileScale);
        }
        if (_isArrowShot)
        {
            StartArrowShot();
        }
        base.Init(unitEntity, hitInfo, targetUnitEntity);
    }
    /// <summary>
    /// Second half of an arrow shot: turns to point down, jumps to the end x at the current height
    /// and moves linearly to the end point in 0.65 s before removal.
    /// </summary>
    private void DownArrowShot()
    {
        _transform.rotation = Quaternion.Euler(0f, _rotateY, -90f);
        _transform.position = new Vector3(_hitInfo._endPos.x, _transform.position.y, _transform.position.z);
        _transform.DOMove(_hitInfo._endPos, 0.65f).OnComplete(DownArrowShot).OnComplete(RemoveObject).SetEase(Ease.Linear);
    }
    /// <summary>
    /// First half: turns to point up and rises linearly to y 8 in 0.6 s, then runs DownArrowShot.
    /// </summary>
    private void UpArrowShot()
    {
        _transform.rotation = Quaternion.Euler(0f, _rotateY, 90f);
        _transform.DOMoveY(8f, 0.6f).OnComplete(DownArrowShot).SetEase(Ease.Linear);
    }
    public void StartArrowShot()
    {
        // Switches to arrow-shot mode, so MoveProjectile leaves the motion to the tweens.
        _isArrowShot = true;
        UpArrowShot();
    }
    protected override void Attack()
    {
        if (_end) { return; }
        base.Attack();
    }
    protected override void MoveProjectile()
    {
        if (_end) { return; }
        // Arrow shots are moved by tweens, so the per-frame arc is skipped.
        if (_isArrowShot) { return; }
        _curTime += Time.deltaTime;
        // The path turns around a point that lies _gravityValue below the midpoint; slerping
        // between the offsets from it bends the flight into an upward arc.
        Vector3 middlePos = (_hitInfo._startPos + _hitInfo._endPos) * 0.5f;
        middlePos -= new Vector3(0f, _gravityValue, 0f);
        Vector3 startPos = _hitInfo._startPos - middlePos;
        Vector3 endPos = _hitInfo._endPos - middlePos;
        // Flight time is distance times _moveSpeed; for example, distance 4 and _moveSpeed 0.25
        // reach percent 1 after 1 s.
        float percent = _curTime / (Vector2.Distance(_hitInfo._startPos, _hitInfo._endPos) * _moveSpeed);
      
        Vector3 centerTargetPos = Vector3.Slerp(startPos, endPos, percent) + middlePos;
        Quaternion rotation;
        if (_curTime > 0.01f)
        {
            // A time scale of 0 is treated as 1 so the division stays defined. The tilt is the
            // vertical step times _rotateValue.
            float timeScale = Time.timeScale == 0f ? 1f : Time.timeScale;
            float rotateZ = ((centerTargetPos.y - _transform.position.y) * (_rotateValue / timeScale));
            if(Mathf.Abs(_transform.rotation.z - rotateZ) > 20f)
            {
                rotateZ *= 0.75f;
            }
            rotation = Quaternion.Euler(0f, _rotateY, rotateZ);
        }
        else
        {
            rotation = Quaternion.Euler(0f, _rotateY, 10f);
        }
        _transform.SetPositionAndRotation(centerTargetPos, rotation);
        // Within 0.3 of the end point the flight counts as finished.
        if (Vector2.Distance(_transform.position, _hitInfo._endPos) < 0.3f)
        {
            RemoveObject();
        }
    }

    /// <summary>
    /// _end makes this run once. When a damage animation exists, base removal waits 0.49 s so it
    /// can play.
    /// </summary>
    public override void RemoveObject()
    {
        if (_end) { return; }
        _end = true;
        if (_spineDamage != null)
        {
            _spineDamage.state.SetAnimation(0, "Damgae", false);
            DOTween.Sequence().InsertCallback(0.49f, () =>
            {
                base.RemoveObject();
            });
        }
        else
        {
            base.RemoveObject();
        }
        
    }
}
