/*
 * An enemy that teleports onto its target whenever the teleport cooldown allows, marks the landing
 * spot, and advances that cooldown itself.
 */
using UnityEngine;
using DG.Tweening;


public class UnitReaper : UnitEnemy
{
    [SerializeField] Teleport _teleport;

    protected override void Update()
    {
        if(IsDeath()){
            return;
        }

        if(_teleport._isTeleport){
            return;
        }

        // Ready only after _coolTime reaches its max.
        if(_teleport.StartTeleport(0.6f, _targetEntity.GetPosition())){
            Util.FxEndPos(_targetEntity.GetPosition(), 1.2f);
            Util.StartFX(_targetEntity.GetPosition(), "FX_Reaper");
        }
        _teleport._coolTime += Time.deltaTime;
        base.Update();
    }
}
