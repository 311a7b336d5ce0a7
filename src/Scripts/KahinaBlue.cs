/*
 * Implements the blue priestess special, which heals the next and previous heroes in her line. One
 * special point heals one chosen ally and two heal both; living allies are healed, and from level
 * 75 dead ones are revived as well. From level 100, healing beyond an ally's missing health
 * collects in overHeal and is applied to the priestess herself. The attack ends only after the
 * longest resurrection time among revived allies.
 */
using System.Collections;
using UnityEngine;

public class KahinaBlue : Kahina
{
    protected override Color? AttackColor {get{return CustomColorUtility.Parse("0080FFFF");}}
    protected override Color? HeroColor {get{return CustomColorUtility.Parse("0080FFFF");}}

    float overHeal;
    float rezWaitTime;

    protected override void ExecuteFirstSpecial(bool attackPlayer, Hero hero)
    {
        overHeal = 0;
        rezWaitTime = 0;
        Hero firstAlly = GetComponentInParent<HeroManager>().GetNextHero(Line);
        Hero secondAlly = GetComponentInParent<HeroManager>().GetPreviousHero(Line);
              
        // With one point a single target is chosen. From level 75 it is the ally missing more
        // health, keeping the next ally on a tie; below that, it is the previous ally when the
        // next one is dead, or when the previous one is alive and missing more health.
        if (SpecialPoints == 1)
        {
            if (IsAbove75()) // Prétresse ascendante:  même en étant niveau 75, la prétresse doit priotiser les combattants sans pv, ensuite elle regardera celui avec le plus de points de vie à rendre
            {
                if (firstAlly.MaxHealth - firstAlly.Health < secondAlly.MaxHealth - secondAlly.Health)
                {
                    firstAlly = secondAlly;
                }
            } else {
                if (firstAlly.Health == 0 || (secondAlly.Health > 0 && firstAlly.MaxHealth - firstAlly.Health < secondAlly.MaxHealth - secondAlly.Health))
                {
                    firstAlly = secondAlly;
                }
            }
        }
        StartCoroutine(AnimateSpecial(() =>
        {
            var noneHealed = true;

            if (firstAlly.Health > 0 || IsAbove75())
            {
                noneHealed = false;
                StartCoroutine(DisplayHealingEffect(firstAlly, () => 
                {
                    // The end is started here only when the second ally will not be healed, so
                    // that it follows the last heal.
                    if(SpecialPoints < 2 || (secondAlly.Health <= 0 && !IsAbove75()))
                    {
                        StartCoroutine(CustomEndsAttack());
                    }
                }));
            }
            if (SpecialPoints > 1)
            {
                if (secondAlly.Health > 0 || IsAbove75())
                {
                    noneHealed = false;
                    StartCoroutine(DisplayHealingEffect(secondAlly, () => StartCoroutine(CustomEndsAttack())));
                }
            }
            if (noneHealed)//if no ally needs healing
            {
                StartCoroutine(CustomEndsAttack());
            }
        }));

    }

    IEnumerator CustomEndsAttack()
    {
        if (overHeal > 0)
        {
            Heal(overHeal, true);
        }
        yield return (new WaitForSeconds(rezWaitTime));
        StartCoroutine(EndsAttack());
    }

    IEnumerator DisplayHealingEffect(Hero hero, System.Action callBack)
    {
        
        // The heal is ceil(0.3 × Power × multiplier), at least 1: Power 20 and multiplier 1.3 give
        // 8. At level 100, an ally missing 5 receives 5, and the remaining 3 goes to overHeal.
        float amount = Mathf.Ceil(0.3f * Power * GetHealthMultiplier());
        amount = Mathf.Max(1, amount);
        if (amount > hero.MaxHealth - hero.Health && IsAbove100())
        {
            overHeal += amount - hero.MaxHealth + hero.Health;
            amount = hero.MaxHealth - hero.Health;
        }
        if (hero.Health == 0)
        {
            rezWaitTime = Mathf.Max(rezWaitTime, hero.RezDuration);
        }
        // callBack runs right after the heal, so the wait that follows does not delay the end of
        // the attack.
        hero.Heal(amount, true);
        callBack();
        yield return new WaitForSeconds(effectDuration * .7f);
    }
}
