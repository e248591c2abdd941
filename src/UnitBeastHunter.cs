/*
 * Enemy whose attack builds a projectile HitInfo from its damage and configured type. It then pops
 * the named projectile from the pool, places it at the attack point at unit scale and initializes
 * it without a target.
 */
using DG.Tweening;
using UnityEngine;

public class UnitBeastHunter : UnitEnemy
{
    [SerializeField]
    private string _projectileName;
    [SerializeField]
    private eProjectileType _projectileType;

    public override void Attack()
    {
        HitInfo hitInfo = new HitInfo();
        hitInfo._damage = GetDamage();
        hitInfo._hitType = eHitType.Projectile;
        hitInfo._fontSize = 30;
        hitInfo._fontColor = Color.white;
        hitInfo._unitEntity = this;
        hitInfo._projectileType = _projectileType;

        GameObject go = MNObjectPool.instance.PopFromPool(_projectileName);
        go.transform.localScale = new Vector3(1, 1, 1);
        go.transform.position = _tsAttackPos.position;
        go.GetComponent<Projectile>().Init(this, hitInfo);
    }
}
