/*
 * Purple Borac's special launches a projectile that bounces along the enemy line.
 * MakeAttackRebound finds the next living enemy, flies a rebound prefab to it and damages it on
 * arrival. It then recurses from that enemy's line until no enemy is found or the bounce limit is
 * reached, and then ends the attack. _up is the search direction: GetEnemy tries it first and
 * flips it when that side has no living hero, so the chain can turn back. Like Green and Red, it
 * stores 15% of leftover power for ResetPower from level 75.
 */
using UnityEngine;

public class BoracPurple : Borac
{
    public GameObject reboundPrefab;
    private float _storedEnergy;
    private bool _up = true;
    protected override Color? AttackColor { get { return CustomColorUtility.Parse("992BDEFF"); } }
    protected override Color? HeroColor { get { return CustomColorUtility.Parse("992BDEFF"); } }
    public override void ResetPower()
    {
        base.ResetPower();
        if (IsAbove75())
        {
            if (_storedEnergy > 0)
            {
                rawPower += _storedEnergy;
                _storedEnergy = 0;
                _hasChanged = true;
            }
        }
    }
    protected override void Attack(float amount, Hero hero, bool attackPlayer)
    {
        _storedEnergy = (Power - amount) * 0.15f;
        base.Attack(amount, hero, attackPlayer);
    }
    public override void FailedAttack(Hero hero, System.Action callback = null)
    {
        _storedEnergy = Power * 0.15f;
        base.FailedAttack(hero, callback);
    }
    protected override void ExecuteFirstSpecial(bool attackPlayer, Hero hero)
    {
        // This is reset so every special starts by searching toward higher lines.
        _up = true;
        // Example: Power 120 and multiplier 1.3 give ceil(46.8) = 47 per hit.
        int damage = Mathf.CeilToInt(0.3f * Power * GetMultiplier(attackPlayer, hero.Health > 0));
        GameObject attackGO = transform.Find("Attack").Find("Parent").gameObject;
        // The search starts from this hero's own Line. The first previous attack is the hero's own
        // attack child, and it is not destroyed.
        MakeAttackRebound(0, damage, Line, hero.GetComponentInParent<HeroManager>().Getheroes(), attackGO, false);
    }

    private void MakeAttackRebound(int previousRebounds, float damage, int previousEnemyLine, Hero[] enemyTeam, GameObject previousAttack, bool destroyWithExplosion)
    {
        Hero enemy = GetEnemy(previousEnemyLine, enemyTeam, out int line);
        // The limit is SpecialPoints bounces, plus one from level 100; below level 100,
        // SpecialPoints 2 hits at most two enemies.
        int maxRebound = SpecialPoints + (IsAbove100() ? 1 : 0);
        if (enemy == null || previousRebounds >= maxRebound)
        {
            // Even here, the explosion below still runs for the projectile that just arrived.
            StartCoroutine(EndsAttack());
        } else
        {
            //Create rebound attack
            Vector3 displacement = previousAttack.transform.position;
            // Only the first projectile is moved sideways by attackXPosition, left or right
            // depending on whether the hero's rotation y is zero.
            if(previousRebounds == 0)
            {
                if(transform.rotation.y == 0)
                {
                    displacement += Vector3.left * attackXPosition;
                } else
                {
                    displacement += Vector3.right * attackXPosition;
                }
            } else if(IsAbove100() && previousRebounds == maxRebound - 1)
            {
                damage = Mathf.CeilToInt(damage * 0.5f);
            }
            GameObject specialAttackGO = PrefabManager.Instantiate<GameObject>("Prefabs/Heroes/Borac rebound");
            specialAttackGO.transform.position = displacement;
            specialAttackGO.GetComponent<SpriteRenderer>().color = (Color)AttackColor;
            specialAttackGO.GetComponent<SpriteRenderer>().flipY = _up;
            specialAttackGO.transform.rotation = Quaternion.Euler(0, 0, 2 * Vector3.Angle(Vector3.up, displacement + enemy.transform.position));
            specialAttackGO.GetComponent<MoveManager>().Move(enemy.transform.position, () =>
            {
                // Damage lands only on arrival, and the next bounce starts from the enemy just
                // hit, so MoveManager callbacks drive the chain instead of a loop.
                enemy.Damage(damage);
                MakeAttackRebound(previousRebounds + 1, damage, line, enemyTeam, specialAttackGO, true);
            });
        }
        if (destroyWithExplosion)
        {
            // The previous projectile explodes through the hero at previousEnemyLine; when
            // destroyWithExplosion is true, that value is the line of the enemy just hit.
            enemyTeam[previousEnemyLine].DestroyWithExplosionCoroutine(previousAttack, 1, GetExplosionName(), true);
        }
    }
    private Hero GetEnemy(int previousEnemyLine, Hero[] enemyTeam, out int line)
    {
        Hero hero = GetEnemy(_up, previousEnemyLine, enemyTeam, out line);
        if(hero == null)
        {
            _up = !_up;
            hero = GetEnemy(_up, previousEnemyLine, enemyTeam, out line);
        }
        return hero;
    }
    private Hero GetEnemy(bool up, int previousEnemyLine, Hero[] enemyTeam, out int line)
    {
        if (up)
        {
            for (int i = previousEnemyLine + 1; i < enemyTeam.Length; i++)
            {
                if (enemyTeam[i].Health > 0)
                {
                    line = i;
                    return enemyTeam[i];
                }
            }
        } else
        {
            for (int i = previousEnemyLine - 1; i >= 0; i--)
            {
                if (enemyTeam[i].Health > 0)
                {
                    line = i;
                    return enemyTeam[i];
                }
            }
        }
        // line is -1 only when no hero is returned.
        line = -1;
        return null;
    }
}
