/*
 * Shared game constants and static helpers: a camera shake coroutine, state classification, pooled
 * spawners for attack colliders, ground markers and effects, and a hit routine that applies one
 * HitInfo to every eligible target in a collider.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;

public static class Util 
{
    public static float MAX_CAM_SIZE = 3.75f;
    public static float MIN_CAM_SIZE = 2.8f;
    public static int MAX_GEM_RATE = 13;
    public static int MAX_ITEM_SLOT = 28;
    public static int MAX_MY_SLOT = 4;
    public static int MAX_BOSS_SLOT = 4;
    public static string SCENE_LOBBY = "Lobby";
    public static string SCENE_BATTLE = "Battle";
    public static string AD_REMOVE = "ad_remove";
    public static string GEM_BOX1 = "gem_box";
    public static string GEM_BOX2 = "gem_box2";

    public static bool IsMaxGemRate(Item item)
    {
        if(item._rate >= MAX_GEM_RATE){
            return true;
        }
        return false;
    }
    public static IEnumerator NewEarthQuake(float _dur, float delay = 0.5f, float factor = 0.2f)
    {
        yield return new WaitForSeconds(delay);

        float duration = _dur;
        var camera = Camera.main.transform;

        Vector3 originPos = camera.position;

        // Each frame adds a random offset in [-factor, factor] on top of the current position, so
        // the camera wanders; z stays at the start value, and the exact start position is restored
        // afterwards.
        while (duration > 0)
        {
            duration -= Time.deltaTime;
            camera.position = new Vector3(camera.position.x + UnityEngine.Random.Range(-factor, factor), camera.position.y + UnityEngine.Random.Range(-factor, factor), originPos.z);
            yield return null;
        }

        camera.position = new Vector3(originPos.x,originPos.y, originPos.z); //원래 위치로
    }

    public static bool IsAttackState(eState state){
        // MoveEnd counts as an attack state here.
        if(state == eState.Attack4){
            return true;
        }
        else if(state == eState.Attack){
            return true;
        }
        else if(state == eState.MoveEnd){
            return true;
        }
        return false;
    }

    public static bool IsMoveState(eState state){
        if(state == eState.Run){
            return true;
        }
        else if(state == eState.Move){
            return true;
        }
        return false;
    }

    /// <summary>
    /// Ground height used where markers are placed on the floor.
    /// </summary>
    public static float GROUND_POS_Y = -1.533f;

    public static void OnColliderAttack(UnitEntity unitEntity, Vector2 collSize, Vector3 pos){

        var obj = MNObjectPool.instance.PopFromPool("ColliderAttack");
        obj.transform.localScale = new Vector3(1,1,1);
        obj.transform.position = pos;
        obj.GetComponent<ColliderAttack>().Attack(unitEntity, collSize);
    }

    public static void FxEndPos(Vector2 pos, float time, float size = 0.7f)
    {
        var obj = MNObjectPool.instance.PopFromPool("EndPos");
        obj.transform.localScale = new Vector3(1,1,1);
        obj.transform.position = pos;
        obj.GetComponent<EndPos>().Init(time, size);
    }

    public static void StartFX(Vector3 pos, string fxName = "", float scale = 1, int direction = 1)
    {
        // An empty name spawns nothing, so callers can pass the default.
        if(fxName.Length == 0){
            return;
        }
        var obj = MNObjectPool.instance.PopFromPool(fxName);
        obj.transform.position = pos;
        // direction -1 mirrors the object on x, e.g. scale 2 gives (-2, 2, 2).
        obj.transform.localScale = new Vector3(scale * direction, scale, scale);
        obj.SetActive(true);
    }

    /// <summary>
    /// Targets that are dead, dashing or already in hitList are skipped; hitList lets a caller stop
    /// one attack from hitting the same target twice.
    /// </summary>
    public static void Attack(AttackRangeColl attackCollider, HitInfo hitInfo, 
        Action onRemoveObj = null, Action onKillObj = null, List<UnitEntity> hitList = null, Action onHitEffect = null){

        // 성공 판정
        for(int i = 0; i < attackCollider.GetTargetList().Count; ++i){
            var targetEntity = attackCollider.GetTargetList()[i];
            if (targetEntity.IsDeath()){
                continue;
            }
            if(targetEntity.IsDash()){
                continue;
            }

            if(hitList != null){
                if(hitList.Contains(targetEntity)){
                    continue;
                }
            }
            
            // A successful hit with a kill callback runs it once and does not add the target to
            // hitList; any other outcome, including a failed BeHit or a success with onKillObj
            // null, adds the target when hitList is given.
            if(targetEntity.BeHit(hitInfo) && onKillObj != null){
                onKillObj.Invoke();
                onKillObj = null;
            }
            else{
                if(hitList != null){
                    
                    // Loop projectiles take the target back out of hitList after 0.5 s so they can
                    // hit it again on a later pass.
                    if(hitInfo._projectileType == eProjectileType.Loop){
                        var seq = DOTween.Sequence();
                        seq.InsertCallback(0.5f, () => 
                        {
                            if(targetEntity != null){
                                if(hitList.Contains(targetEntity)){
                                    hitList.Remove(targetEntity);
                                }
                            }
                        });
                    }
                    hitList.Add(targetEntity);
                }
            }


            // Both callbacks fire after the first target that gets this far and are then nulled,
            // so they run at most once per call.
            if(onRemoveObj != null){
                onRemoveObj.Invoke();
                onRemoveObj = null;
            }

            if(onHitEffect != null){
                onHitEffect.Invoke();
                onHitEffect = null;
            }

        }
    }

}
