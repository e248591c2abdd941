/*
 * Moves a unit to a target point after a delay, guarded by a busy flag and by a cooldown that
 * callers advance themselves.
 */
using System;
using UnityEngine;
using DG.Tweening;

public class Teleport : MonoBehaviour
{
    public UnitEntity _entity;
    public float _coolTime;
    public float _coolTimeMax;
    
    public bool _isTeleport = false;

    void OnEnable()
    {
        _isTeleport = false;
    }

    public bool StartTeleport(float duration, Vector3 endPos, string fxName = "", Action onCallBack = null){
        if(_isTeleport){
            return false;
        }
        // The cooldown is never advanced here; the owner adds frame time to _coolTime, and it is
        // reset to 0 both at start and on arrival.
        if(_coolTime < _coolTimeMax){
            return false;
        }

        _coolTime = 0;

        _entity.SetAnimation(eState.Idle);
        _isTeleport = true;

        if(fxName != string.Empty){
            Util.StartFX(_entity.GetPosition(), fxName);
        }

        var seq = DOTween.Sequence();
        // The entity is parked at a fixed far point until the delayed callback places it at
        // endPos.
        _entity.transform.position = new Vector3(99, 99, 0);
        seq.InsertCallback(duration, () => 
        {
            _isTeleport = false;

            _entity.transform.position = endPos;
            Util.StartFX(_entity.GetPosition(), fxName);
            _coolTime = 0;

            if(onCallBack != null){
                onCallBack.Invoke();
                onCallBack = null;
            }
        });

        return true;
    }

}
