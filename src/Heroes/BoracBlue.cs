/*
 * Blue Borac's special heals every living ally in random order, and from level 75 it also revives
 * up to SpecialPoints dead ones. Healing beyond missing health adds up in overHeal, which
 * ResetPower moves into rawPower from level 100.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BoracBlue : Borac
{
    public float healingDuration;
    private float rezWaitTime;
    private float overHeal;
    protected override Color? AttackColor { get { return CustomColorUtility.Parse("0080FFFF"); } }
    protected override Color? HeroColor { get { return CustomColorUtility.Parse("0080FFFF"); } }
    public override void ResetPower()
    {
        base.ResetPower();
        if (IsAbove100())
        {
            if (overHeal > 0)
            {
                rawPower += overHeal;
                overHeal = 0;
                _hasChanged = true;
            }
        }
    }
    protected override void ExecuteFirstSpecial(bool attackPlayer, Hero hero)
    {
        StartCoroutine(AnimateSpecial(() =>
        {
            // Example: Power 200 and multiplier 1.3 give ceil(19.5) = 20 per hero.
            float healing = Mathf.Ceil(0.075f * Power * GetMultiplier(attackPlayer, hero.Health > 0));
            int rezCount = 0;
            foreach(Hero h in GetComponentInParent<HeroManager>().Getheroes().OrderBy(h => GameManager.Random.Next()))
            {
                if(h.Health > 0 || (IsAbove75() && rezCount < SpecialPoints))
                {
                    // Only dead heroes count toward the revive cap, and the cap is checked before
                    // this increment.
                    rezCount += h.Health > 0 ? 0 : 1;
                    // Example: a hero at 90 of 100 health healed for 20 adds 10; the result is
                    // clamped so it never goes negative.
                    overHeal += Mathf.Max(0, healing - (h.MaxHealth - h.Health));
                    DisplayHealingEffect(h, healing);
                }
            }
            StartCoroutine(CustomEndsAttack(rezCount > 0));
        }));
    }
    /// <summary>
    /// When someone was revived, it waits half of healingDuration plus the longest RezDuration it
    /// recorded before ending the turn.
    /// </summary>
    private IEnumerator CustomEndsAttack(bool hasRez)
    {
        if (hasRez)
        {
            yield return new WaitForSeconds(0.5f * healingDuration);
            yield return new WaitForSeconds(rezWaitTime);
        }
        StartCoroutine(EndsAttack());
    }
    private void DisplayHealingEffect(Hero hero, float amount)
    {
        // This is checked before Heal, so the rez time comes only from heroes that are still dead
        // at this point.
        if(hero.Health == 0)
        {
            rezWaitTime = Mathf.Max(rezWaitTime, hero.RezDuration);
        }
        hero.Heal(amount, true);
    }
}
