/*
 * Damages the target hero's player instead of the hero itself. An explosion is shown at the
 * player's "Dragon" child, and damage lands 0.2s in. Past the 75 and 100 thresholds, the attack
 * also lowers the enemy's power by 30 and heals this hero for part of the damage dealt. The attack
 * ends through the callback.
 */
using System;
using UnityEngine;
using System.Collections;

public class KahinaRed : Kahina
{
    protected override void ExecuteFirstSpecial(bool attackPlayer, Hero hero)
    {
        StartCoroutine(AnimateSpecial(() => //Animation
        {
            StartCoroutine(DisplayDamageEffect(hero, () =>
            {
                StartCoroutine(EndsAttack());
            }));
        }));
    }
    //Attack throwing
    private IEnumerator DisplayDamageEffect(Hero hero, Action callBack)
    {
        var player = hero.GetComponentInParent<Player>();
        var damage = PrefabManager.Instantiate("Prefabs/Effects/Explosion6");
        // The explosion is placed at the world position of the "Dragon" child and removed after
        // 0.533s, whether or not the coroutine has finished.
        damage.transform.position = player.transform.Find("Dragon").position;
        Destroy(damage, 0.533f);
        yield return new WaitForSeconds(0.2f);
        // With Power 100 and multiplier 1, the amount is 50 when SpecialPoints is above 1,
        // otherwise 30.
        var amount = Mathf.Ceil((SpecialPoints > 1 ? 0.5f : 0.3f) * Power * GetHealthMultiplier());
        player.Damage(amount);
        if (IsAbove75()) player.AddPower(-30); //Reduce enemy power
        // For example, 50 damage heals ceil(15) = 15.
        if (IsAbove100()) Heal(Mathf.Ceil(0.3f * amount), true); //Heal 30% of damage
        callBack.Invoke();
    }
    //Attack color
    protected override Color? AttackColor
    {
        get
        {
            return CustomColorUtility.Parse("FF0000FF");
        }
    }
    //Portrait
    protected override Color? HeroColor
    {
        get
        {
            return CustomColorUtility.Parse("FF0000FF");
        }
    }

}
