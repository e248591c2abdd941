/*
 * A pooled projectile that moves each frame according to its HitInfo projectile type and attacks
 * whatever its range collider reports. Init must run after each pop from the pool: it clears the
 * trail and hit list, copies the owner's direction, and for Guide starts a short curved launch
 * before homing. Update sets the sorting order, sends the projectile back to the pool past |x| 25,
 * moves it, then attacks. Every type except Loop passes RemoveObject to Util.Attack.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Rendering;

public class Projectile : MonoBehaviour
{
    [SerializeField]
    private UnitEntity _unitEntity;
    [SerializeField]
    private UnitEntity _targetUnitEntity;
    [SerializeField]
    public float _moveSpeed;
    [SerializeField]
    private AttackRangeColl _attackRangeColl;
    /// <summary>
    /// Passed to Util.Attack and cleared in Init, so a reused projectile starts with no units
    /// already hit.
    /// </summary>
    [SerializeField]
    private List<UnitEntity> _hitUnitList = new List<UnitEntity>();
    [SerializeField]
    protected float _curTime;
    [SerializeField]
    protected float _gravityValue;
    [SerializeField]
    protected float _rotateValue;
    [SerializeField]
    protected float _rotateY;
    private int _direction;
    protected eProjectileType _projectileType;
    protected Transform _transform;
    /// <summary>
    /// Holds -1 while the Guide launch tween runs and 0 once it completes; after that it grows each
    /// frame and serves as the lerp factor toward the target.
    /// </summary>
    private float _guideProgress;
    [SerializeField]
    protected string _name;
    [SerializeField]
    protected string _fxName;
    [SerializeField]
    protected SortingGroup _sortingGroup;
    protected HitInfo _hitInfo;
    [SerializeField]
    private Rigidbody2D _rig;
    [SerializeField]
    private TrailRenderer _trail;
    [SerializeField]
    private string _hitSoundName;

    public void AddForce(Vector2 vec2)
    {
        // Zeroing the velocity first makes the new force act from rest instead of adding to
        // leftover motion.
        if (_rig == null) { return; }    
        _rig.velocity = new Vector2(0, 0);
        _rig.AddForce(vec2);
    }

    void Awake()
    {
        _transform = transform;
    }

    public virtual void Init(UnitEntity unitEntity, HitInfo hitInfo, UnitEntity targetUnitEntity = null)
    {
        if (_trail != null)
        {
            _trail.Clear();
        }

        gameObject.SetActive(true);
        _hitInfo = hitInfo;
        _guideProgress = -1;
        _targetUnitEntity = targetUnitEntity;
        _projectileType = hitInfo._projectileType;
        _hitUnitList.Clear();
        _unitEntity = unitEntity;
        // Its sign multiplies the horizontal speed for the Top, Middle and Low types in
        // MoveProjectile.
        _direction = _unitEntity.GetDirection();
        _attackRangeColl.Init(_unitEntity);
        if (_projectileType == eProjectileType.Guide)
        {
            MoveGuideProjectile();
        }
        _curTime = 0;
        if (hitInfo._startPos.x > hitInfo._endPos.x)
        {
            _rotateY = 180.0f;
        }
        else
        {
            _rotateY = 0;
        }
    }

    private void MoveGuideProjectile()
    {
        if (_projectileType == eProjectileType.Loop) { return; }
        // Random offset with x in 0..2 and y in -2..2. When the target is to the right, x is
        // subtracted, so the launch arcs away first. Example: pos = (1, 0.5) from x = 0 gives the
        // path (-1, 0.5) then (-1.5, 1).
        Vector3 pos = new Vector3(UnityEngine.Random.Range(0.0f, 2.0f), UnityEngine.Random.Range(-2.0f, 2.0f), 0);
        Vector3 v3_A, v3_0;

        if (_targetUnitEntity != null && _targetUnitEntity.GetPosition().x > _transform.position.x)
        {
            v3_A = new Vector3(_transform.position.x - pos.x, _transform.position.y + pos.y, pos.z);
            v3_0 = new Vector3(_transform.position.x - (pos.x + 0.5f), _transform.position.y + (pos.y + 0.5f), 0);
        }
        else
        {
            v3_A = new Vector3(_transform.position.x + pos.x, _transform.position.y + pos.y, pos.z);
            v3_0 = new Vector3(_transform.position.x + (pos.x + 0.5f), _transform.position.y + (pos.y + 0.5f), 0);
        }

        Vector3[] Path = { v3_A, v3_0 };

        // A 0.35-second linear Catmull-Rom path; only its completion sets _guideProgress to 0,
        // which lets MoveProjectile start homing.
        _transform.DOPath(Path, 0.35f, PathType.CatmullRom, PathMode.TopDown2D).SetEase(Ease.Linear).OnComplete(() =>
        {
            _guideProgress = 0;
        });
    }

    protected virtual void MoveProjectile()
    {
        // Top rises and Middle falls at 0.3 times the horizontal speed, and both build a
        // two-component vector, so their z becomes 0; Low keeps y and z.
        if (_projectileType == eProjectileType.Top)
        {
            _transform.position = new Vector3(transform.position.x + _moveSpeed * _direction * Time.deltaTime, transform.position.y + _moveSpeed * 0.3f * Time.deltaTime);
        }
        else if (_projectileType == eProjectileType.Middle)
        {
            _transform.position = new Vector3(transform.position.x + _moveSpeed * _direction * Time.deltaTime, transform.position.y - _moveSpeed * 0.3f * Time.deltaTime);
        }
        else if (_projectileType == eProjectileType.Low)
        {
            _transform.position = new Vector3(transform.position.x + _moveSpeed * _direction * Time.deltaTime, transform.position.y, transform.position.z);
        }
        else if (_projectileType == eProjectileType.Guide)
        {
            if (_guideProgress != -1)
            {
                // A dead or missing target is replaced by MNBattle's nearest one; if none is
                // found, the type becomes None, so no movement branch runs again.
                if (_targetUnitEntity == null || _targetUnitEntity.IsDeath())
                {
                    _targetUnitEntity = MNBattle.instance.GetNearTarget();
                    if (_targetUnitEntity == null || _targetUnitEntity.IsDeath())
                    {
                        _projectileType = eProjectileType.None;
                        return;
                    }
                }

                if (Mathf.Abs(Vector2.Distance(_targetUnitEntity.GetPosition(), _transform.position)) >= MNBattle.instance._endPosRight + 3)
                {
                    RemoveObject();
                    return;
                }
                // Progress rises 0.7 per second and is used as the lerp factor on the current
                // position, so the approach speeds up. At 60 fps the first frame covers about 1.2%
                // of the gap, and at progress 1 the projectile reaches the target.
                _guideProgress += Time.deltaTime * 0.7f;
                _transform.position = Vector3.Lerp(_transform.position, _targetUnitEntity.GetPosition(), _guideProgress);
            }
        }
    }

    public virtual void Update()
    {
        if (_projectileType == eProjectileType.Stop && _attackRangeColl.IsAttackRange())
        {
            Attack();
        }

        // Comes after the Stop attack, so the rest of the frame is skipped if that attack sent the
        // object back to the pool and deactivated it.
        if (!gameObject.activeSelf)
        {
            return;
        }

        if (_projectileType == eProjectileType.Loop && _sortingGroup != null)
        {
            // Loop projectiles sort behind (-1) at or above y = -0.95 and in front (10) below it;
            // every other type uses 10.
            if (_transform.position.y >= -0.95)
            {
                _sortingGroup.sortingOrder = -1;
            }
            else
            {
                _sortingGroup.sortingOrder = 10;
            }
        }
        else if (_sortingGroup != null)
        {
            _sortingGroup.sortingOrder = 10;
        }

        if (Mathf.Abs(_transform.position.x) > 25.0f)
        {
            MNObjectPool.instance.PushToPool(_name, gameObject);
            return;
        }

        MoveProjectile();
        if (_attackRangeColl.IsAttackRange())
        {
            Attack();
        }
    }

    public void PlayHitSound()
    {
        if (_hitSoundName.Length > 0)
            MGSound.instance.playEff(_hitSoundName, 0.6f);
    }

    protected virtual void Attack()
    {
        if (_projectileType == eProjectileType.Loop)
        {
            Util.Attack(_attackRangeColl, _hitInfo, null, null, _hitUnitList, HitEffect);
        }
        else
        {
            Util.Attack(_attackRangeColl, _hitInfo, RemoveObject, null, _hitUnitList, HitEffect);
        }
    }

    public virtual void RemoveObject()
    {
        MNObjectPool.instance.PushToPool(_name, gameObject);
    }

    public virtual void HitEffect()
    {
        PlayHitSound();
        Util.StartFX(transform.position, _fxName);
    }
}
