/*
 * A projectile that deals its hit only on a physical collision, not through the base attack path.
 */
using UnityEngine;

public class WyvernProjectile : Projectile
{

    public override void RemoveObject()
    {
        base.RemoveObject();
    }

    protected override void Attack()
    {
    }

    void OnCollisionEnter2D(Collision2D other)
    {
        // Removal and the hit effect run before the base attack is applied.
        RemoveObject();
        HitEffect();
        base.Attack();

    }

    void OnCollisionExit2D(Collision2D other)
    {
    }

}
