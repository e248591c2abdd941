/*
 * Enemy attack that fires a spread of projectiles at the target. For each shot it builds a
 * HitInfo, places an EndPos marker on the ground at the landing x and launches a pooled projectile
 * from _tsAttackPos.
 */
using UnityEngine;

public class DeathHunter : UnitEnemy
{
    [SerializeField] private string _projectileName = default;
    [SerializeField] private eProjectileType _projectileType = default;

    public override void Attack()
    {
        PlayAttackSound();
        // Three shots by default, two with skin "02". Shot 0 lands on the aim point, shot 1 two
        // units left of it and shot 2 two units right.
        float distance = 2f;
        int bulletNum = 3;
        if (_spine.initialSkinName == "02")
        {
            bulletNum = 2;
        }
        else if (_spine.initialSkinName == "03")
        {
            bulletNum = 3;
        }

        for (int i = 0; i < bulletNum; i++)
        {
            HitInfo hitInfo = new HitInfo();
            hitInfo._damage = GetDamage();
            hitInfo._hitType = eHitType.Projectile;
            hitInfo._fontSize = 30;
            hitInfo._fontColor = Color.white;
            hitInfo._unitEntity = this;
            hitInfo._projectileType = _projectileType;
            hitInfo._startPos = _tsAttackPos.position;
            hitInfo._projectileScale = 0.4f;
            float multi = 0f;
            if (i == 0)
            {
                multi = 0f;
            }
            else if (i == 1)
            {
                multi -= distance;
            }
            else if (i == 2)
            {
                multi += distance;
            }
            // If the target has crossed to the other side of this unit from _tempTargetPos, the
            // stored _tempTargetPos x is used; otherwise the target's current x. Landing y is
            // GROUND_POS_Y - 0.19. When _tempTargetPos.x equals this unit's x, neither branch sets
            // _endPos.
            if (_tempTargetPos.x > GetPosition().x)
            {
                if (_targetEntity.GetPosition().x < GetPosition().x)
                {
                    hitInfo._endPos = new Vector3(_tempTargetPos.x + multi, Util.GROUND_POS_Y - 0.19f, _tempTargetPos.z);
                }
                else
                {
                    hitInfo._endPos = new Vector3(_targetEntity.GetPosition().x + multi, Util.GROUND_POS_Y - 0.19f, _targetEntity.GetPosition().z);
                }
            }
            else if (_tempTargetPos.x < GetPosition().x)
            {
                if (_targetEntity.GetPosition().x > GetPosition().x)
                {
                    hitInfo._endPos = new Vector3(_tempTargetPos.x + multi, Util.GROUND_POS_Y - 0.19f, _tempTargetPos.z);
                }
                else
                {
                    hitInfo._endPos = new Vector3(_targetEntity.GetPosition().x + multi, Util.GROUND_POS_Y - 0.19f, _targetEntity.GetPosition().z);
                }
            }

            // The marker sits at ground level at the landing x, showing where the shot will hit.
            GameObject goEndPos = MNObjectPool.instance.PopFromPool("EndPos");
            goEndPos.transform.localScale = new Vector3(1f, 1f, 1f);
            goEndPos.transform.position = new Vector2(hitInfo._endPos.x, Util.GROUND_POS_Y);
            goEndPos.GetComponent<EndPos>().Init(1f, 0.7f);

            GameObject goProjectile = MNObjectPool.instance.PopFromPool(_projectileName);
            goProjectile.transform.localScale = new Vector3(1f, 1f, 1f);
            goProjectile.transform.position = _tsAttackPos.position;
            goProjectile.GetComponent<Projectile>().Init(this, hitInfo);
        }
    }
}
