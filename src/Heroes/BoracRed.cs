/*
 * Red Borac's special damages the target hero's player directly after the animation and shows an
 * explosion at that player's Dragon child. It also stores 15% of leftover power after attacks for
 * ResetPower from level 75, and from level 100 its attacks on the player deal 25% more.
 */
using UnityEngine;

public class BoracRed : Borac
{
    private float _storedEnergy;
    protected override Color? AttackColor { get { return CustomColorUtility.Parse("FF0000FF"); } }
    protected override Color? HeroColor { get { return CustomColorUtility.Parse("FF0000FF"); } }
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
        // The stored energy uses the amount before the level-100 boost.
        _storedEnergy = (Power - amount) * 0.15f;
        if(attackPlayer && IsAbove100())
        {
            // Example: 30 becomes ceil(37.5) = 38.
            amount = Mathf.Ceil(amount * 1.25f);
        }
        base.Attack(amount, hero, attackPlayer);
    }
    public override void FailedAttack(Hero hero, System.Action callback = null)
    {
        _storedEnergy = Power * 0.15f;
        base.FailedAttack(hero, callback);
    }
    protected override void ExecuteFirstSpecial(bool attackPlayer, Hero hero)
    {
        // Damage is computed before the animation, using Power at cast time. Example:
        // SpecialPoints 1, Power 120 and multiplier 1.3 give ceil(46.8) = 47.
        float damage = Mathf.Ceil((SpecialPoints > 1 ? 0.5f : 0.3f) * Power * GetMultiplier(attackPlayer, hero.Health > 0));
        Player enemyDragon = hero.GetComponentInParent<Player>();
        StartCoroutine(AnimateSpecial(() =>
        {
            enemyDragon.Damage(damage);
            GameObject explosion = PrefabManager.Instantiate<GameObject>("Prefabs/Effects/Explosion6");
            explosion.transform.position = enemyDragon.transform.Find("Dragon").position;
            // The explosion object is removed after 0.533 seconds.
            Destroy(explosion, 0.0533f * 10);
            StartCoroutine(EndsAttack());
        }));
    }
}
