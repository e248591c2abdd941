using UnityEngine;

/// <summary>
/// A boss's fan of five shots, spread like BossDragon's, landing at a given height.
/// </summary>
public class MultiShot1 : MonoBehaviour
{
    public UnitBoss _boss;

    public void Attack(float posY)
    {
        // Aims at the remembered target position when the live target has crossed to the other
        // side of the boss since the attack began, otherwise at the live target.
        Vector3 bossPos = _boss.GetPosition();
        Vector3 targetPos = _boss._targetEntity.GetPosition();
        Vector3 aimPos = targetPos;
        if ((_boss._tempTargetPos.x > bossPos.x && targetPos.x < bossPos.x)
            || (_boss._tempTargetPos.x < bossPos.x && targetPos.x > bossPos.x))
        {
            aimPos = _boss._tempTargetPos;
        }

        float offset_gap = 2.5f;
        // Offsets -2.5, 0, 2.5, 5 and 7.5 from the aim point.
        for (int i = 0, j = -1; i < 5; j++, i++)
        {
            HitInfo hitInfo = new HitInfo();
            hitInfo._damage = _boss.GetDamage();
            hitInfo._hitType = eHitType.Projectile;
            hitInfo._fontSize = 30;
            hitInfo._fontColor = Color.white;
            hitInfo._unitEntity = _boss;
            hitInfo._projectileType = _boss._projectileType;
            hitInfo._projectileScale = 0.5f;
            hitInfo._startPos = _boss._tsAttackPos.position;
            hitInfo._endPos = new Vector3(aimPos.x + offset_gap * j, posY, aimPos.z);

            GameObject ob1 = MNObjectPool.instance.PopFromPool(_boss._projectileName);
            ob1.transform.localScale = new Vector3(1f, 1f, 1f);
            ob1.transform.position = _boss._tsAttackPos.position;
            Projectile projectile = ob1.GetComponent<Projectile>();
            projectile.Init(_boss, hitInfo);

            // The warning lasts as long as the arc's flight: distance times the projectile's speed.
            float durationTime = Vector2.Distance(hitInfo._startPos, hitInfo._endPos);
            Util.FxEndPos(new Vector2(hitInfo._endPos.x, Util.GROUND_POS_Y), durationTime * projectile._moveSpeed, 1f);
        }
    }
}
