/*
 * Tracks the enemy units currently inside a 2D trigger box, so the owning unit can ask whether
 * anything is in range, which live target is nearest, and whether targets stand on both sides.
 * Trigger callbacks record nothing until Init supplies the owner. After that, OnTriggerEnter2D
 * adds other-team units and OnTriggerExit2D removes them, with duplicates skipped. Side tests use
 * the parent transform captured in Awake, while distance tests use the owner's position.
 */
using UnityEngine;
using System.Collections.Generic;

public class AttackRangeColl : MonoBehaviour
{
    public Transform _transformParent;

    private UnitEntity _unitEntity;
    [SerializeField] private BoxCollider2D _coll;
    /// <summary>
    /// Only the x offset changes; the current y offset is kept.
    /// </summary>
    public void SetColliderOffsetX(float posX)
    {
        if (_coll != null)
        {
            _coll.offset = new Vector2(posX, _coll.offset.y);
        }
    }

    public void SetColliderSizeX(float sizeX)
    {
        if (_coll != null)
        {
            _coll.size = new Vector2(sizeX, _coll.size.y);
        }
    }

    public float GetColliderSizeX()
    {
        if (_coll != null)
        {
            return _coll.size.x;
        }

        return 0;
    }


    private void Awake()
    {
        _transformParent = transform.parent;
        _coll = GetComponent<BoxCollider2D>();

    }

    /// <summary>
    /// Returns the world-space bounds size, which includes scaling, unlike GetColliderSizeX, which
    /// reads the collider's local size.
    /// </summary>
    public Vector2 GetCollSize()
    {
        if (_coll == null)
        {
            return Vector2.zero;
        }

        return _coll.bounds.size;
    }

    List<UnitEntity> _targetList = new List<UnitEntity>();

    public void ClearList()
    {
        _targetList.Clear();
    }

    public void Init(UnitEntity unitEntity)
    {
        _targetList.Clear();
        _unitEntity = unitEntity;
    }

    /// <summary>
    /// Returns true as soon as one target lies ahead of the parent (x greater) and another lies at
    /// or behind it (x less or equal). With the parent at x=0 and targets at 2 and -1, this returns
    /// true on the second target. Fewer than two targets gives false at once.
    /// </summary>
    public bool IsFrontBackTarget()
    {
        if (_targetList.Count < 2)
            return false;

        bool isFront = false;
        bool isBack = false;
        for (int i = 0; i < _targetList.Count; i++)
        {
            if (_targetList[i].GetPosition().x > _transformParent.position.x)
            {
                isFront = true;
            }
            else if (_targetList[i].GetPosition().x <= _transformParent.position.x)
            {
                isBack = true;
            }

            if (isFront)
            {
                if (isBack)
                    return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Skips dead units and keeps the closest living one. Because the search starts at 10000,
    /// targets at that distance or farther are never picked. Returns null if the list is empty or
    /// every target is dead.
    /// </summary>
    public UnitEntity GetNearTarget()
    {
        if (_targetList.Count == 0)
            return null;

        float dist = 10000f;
        UnitEntity target = null;
        for (int i = 0; i < _targetList.Count; i++)
        {
            if (_targetList[i].IsDeath() == false)
            {
                float temp = Mathf.Abs(Vector3.Distance(_targetList[i].GetPosition(), _unitEntity.GetPosition()));
                if (temp < dist)
                {
                    target = _targetList[i];
                    dist = temp;
                }
            }
        }

        return target;
    }

    /// <summary>
    /// Returns the live list itself, so a caller that changes it also changes the tracked set.
    /// </summary>
    public List<UnitEntity> GetTargetList()
    {
        return _targetList;
    }


    private void PushTargetList(UnitEntity enemy)
    {
        if (_targetList.Contains(enemy))
        {
            return;
        }

        _targetList.Add(enemy);
    }

    private void PopTargetList(UnitEntity enemy)
    {
        if (_targetList.Contains(enemy))
        {
            _targetList.Remove(enemy);
        }
    }

    public bool IsAttackRange()
    {
        return _targetList.Count > 0;
    }


    /// <summary>
    /// Team filtering keeps allies out of the list; objects without a UnitEntity are ignored.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D other)
    {
        if (null == _unitEntity)
        {
            return;
        }

        UnitEntity otherObject = other.gameObject.GetComponent<UnitEntity>();
        if (otherObject != null && _unitEntity.GetTeamType() != otherObject.GetTeamType())
        {
            PushTargetList(otherObject);
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (null == _unitEntity)
        {
            return;
        }

        UnitEntity otherObject = other.gameObject.GetComponent<UnitEntity>();
        if (otherObject != null && _unitEntity.GetTeamType() != otherObject.GetTeamType())
        {
            PopTargetList(otherObject);
        }
    }
}
