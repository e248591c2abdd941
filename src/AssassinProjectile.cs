/*
 * Removes the projectile through the base class unless the battle's test-spear flag is on, in
 * which case only guided projectiles are removed.
 */
using UnityEngine;

public class AssassinProjectile : Projectile
{
    public override void Init(UnitEntity unitEntity, HitInfo hitInfo, UnitEntity targetUnitEntity = null)
    {
        base.Init(unitEntity, hitInfo, targetUnitEntity);
    }

    public override void RemoveObject()
    {
        if (!MNBattle.instance._testSpear || _projectileType == eProjectileType.Guide)
        {
            base.RemoveObject();
        }
    }
}
