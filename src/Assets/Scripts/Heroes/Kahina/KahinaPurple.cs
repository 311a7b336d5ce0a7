/*
 * Damages every living hero on the target's side. The amount is fixed before the animation starts.
 * The calls are chained through callbacks: the special animation runs, then DisplayDamageEffect
 * spawns effects and applies damage, and then EndsAttack runs.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class KahinaPurple : Kahina
{ 
    protected override void ExecuteFirstSpecial(bool attackPlayer, Hero hero)
    {
        // With Power 100, SpecialPoints 2 and a multiplier of 1, the damage is ceil(0.075 * 100 *
        // 2) = 15.
        var damage = Mathf.Ceil(0.075f * Power * SpecialPoints * GetHealthMultiplier());
        // The 20% bonus applies only when the passed-in target is already dead.
        if (IsAbove75() && hero.Health <= 0) damage = Mathf.Ceil(damage * 1.2f);
        // Past the 100 threshold, four times the damage is split among the living heroes. For
        // example, 15 * 4 / 3 = 20 each.
        if (IsAbove100()) { var heroesToDamage = hero.GetComponentInParent<HeroManager>().Getheroes().Count(h => h.Health > 0); damage = Mathf.Ceil(damage * 4 / heroesToDamage); }
        StartCoroutine(AnimateSpecial(() => //Animation
        {
            StartCoroutine(DisplayDamageEffect(hero.GetComponentInParent<HeroManager>().Getheroes(), damage, () =>
            {
                StartCoroutine(EndsAttack());
            }));
        }));
    }
    //Attack throwing
    private IEnumerator DisplayDamageEffect(Hero[] heroes, float damage, Action callBack)
    {
        var effects = new List<GameObject>();
        foreach (var hero in heroes.Where(h => h.Health > 0))
        {
            var effect = PrefabManager.Instantiate("Prefabs/Heroes/KahinaEffect");
            effect.GetComponent<SpriteRenderer>().color = AttackColor.Value;
            effect.transform.parent = hero.transform;
            effect.transform.localPosition = Vector3.zero;
            effects.Add(effect);
        }
        // Damage lands after 30% of effectDuration. The callback fires before the remaining 70%,
        // so the attack ends while the effects are still visible, and the effects are destroyed
        // afterwards.
        yield return new WaitForSeconds(effectDuration * 0.3f);
        // The filter runs again, so a hero who died during the wait is not damaged.
        foreach (var hero in heroes.Where(h => h.Health > 0))
        {
            hero.Damage(damage);
        }
        callBack.Invoke();
        yield return new WaitForSeconds(effectDuration * 0.7f);
        foreach (var effect in effects)
        {
            Destroy(effect);
        }
    }
    //Attack color
    protected override Color? AttackColor
    {
        get
        {
            return CustomColorUtility.Parse("992BDEFF");
        }
    }
    //Portrait
    protected override Color? HeroColor
    {
        get
        {
            return CustomColorUtility.Parse("992BDEFF");
        }
    }
}
