/*
 * Heals or revives the heroes on either side of this one and gives them a shield. Each chosen ally
 * runs DisplayHealingEffect, whose callback leads to CustomEndsAttack. CustomEndsAttack waits
 * rezWaitTime, the longest revive animation among the targets, before calling EndsAttack. With a
 * single SpecialPoint, only the ally with more missing health is treated.
 */
using System.Collections;
using Unity;
using UnityEngine;

public class NamuBlue : Namu
{
    /// <summary>
    /// Reset for each special and raised to the longest RezDuration among revived targets.
    /// </summary>
    float rezWaitTime;
    protected override Color? AttackColor => CustomColorUtility.Parse("0080FFFF");
    protected override Color? HeroColor => CustomColorUtility.Parse("0080FFFF");
    
    protected override void ExecuteFirstSpecial(bool attackPlayer, Hero hero)
    {
        rezWaitTime = 0;
        var firstAlly = GetComponentInParent<HeroManager>().GetNextHero(Line);
        var secondAlly = GetComponentInParent<HeroManager>().GetPreviousHero(Line);
        // With one point, secondAlly is taken if firstAlly is dead and the hero is below level 75,
        // or if firstAlly is missing less health. For example, 80/100 against 50/100 picks
        // secondAlly, which is missing 50 instead of 20.
        if (SpecialPoints == 1 && ((firstAlly.Health == 0 && !IsAbove75()) || firstAlly.MaxHealth - firstAlly.Health < secondAlly.MaxHealth - secondAlly.Health))
        {
            firstAlly = secondAlly;
        }

        StartCoroutine(AnimateSpecial(() =>
        {
            bool noneHealed = true;
            if (firstAlly.Health > 0 || IsAbove75())
            {
                noneHealed = false;
                StartCoroutine(DisplayHealingEffect(firstAlly, () =>
                {
                    // Mirrors the secondAlly test below: when a second heal will run, that heal's
                    // callback ends the attack instead.
                    if (SpecialPoints < 2 || (secondAlly.Health <= 0 && !IsAbove75()))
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
                    StartCoroutine(DisplayHealingEffect(secondAlly, () =>
                    {
                        StartCoroutine(CustomEndsAttack());
                    }));
                }
            }
            // With no target treated, the attack still has to end here.
            if (noneHealed)
            {
                StartCoroutine(CustomEndsAttack());
            }
        }));
    }
    IEnumerator CustomEndsAttack()
    {
        yield return new WaitForSeconds(rezWaitTime);
        StartCoroutine(EndsAttack());
    }
    IEnumerator DisplayHealingEffect(Hero hero, System.Action callBack)
    {
        var healing = PrefabManager.Instantiate("Prefabs/Heroes/TtalgiNamuSpecial");
        healing.transform.parent = hero.transform;
        healing.transform.localPosition = Vector3.zero;
        yield return new WaitForSeconds(healingDuration * 0.3f);
        // A dead target is revived with 1 health, and the wait before EndsAttack grows to cover
        // its RezDuration.
        if (hero.Health <= 0)
        {
            rezWaitTime = Mathf.Max(rezWaitTime, hero.RezDuration);
            hero.Heal(1);
        }
        else if (hero.shieldDuration > 0 && IsAbove75())
        {
            // shieldDuration is read before it is reset below, so this bonus reaches only level
            // 75+ targets that are already shielded; Power 50 gives 15.
            float amount = Mathf.Ceil(0.3f * Power);
            hero.Heal(amount);
        }
        // The GetMultiplier override returns 0, 1 or 2, so shieldDuration becomes 2, 3 or 4.
        hero.shieldDuration = Mathf.FloorToInt(2 + GetMultiplier());
        // Called before the remaining 70% of healingDuration, so the attack can end while the
        // effect is still showing.
        callBack();
        yield return new WaitForSeconds(healingDuration * 0.7f);
        UnityEngine.Object.Destroy(healing);
        // The name check keeps a single bubble per hero across repeated specials.
        if (hero.transform.Find("NamuBlueShield") == null)
        {
            var bubble = PrefabManager.Instantiate("Prefabs/Effects/HeroBubble");
            bubble.name = "NamuBlueShield";
            bubble.transform.parent = hero.transform;
            bubble.transform.localPosition = Vector3.zero;
        }
    }

    protected override float GetMultiplier()
    {
        // Returns a bonus that DisplayHealingEffect adds to 2, not a factor.
        if (Level >= 50 && _turns > 6)
        {
            return 2;
        }
        if (Level >= 25 && _turns > 3)
        {
            return 1;
        }
        return 0;
    }
}
