/*
 * PO potions raise the max power of a living hero of the user, chosen at random for White and as
 * the first of the matching type for each colour. They also show the hero's max-power effect for
 * 1.5 seconds. Returning true lets PlayerItem consume the item, and with no living hero it is
 * kept.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public class WhitePOPotionItem : PlayerItem
{
    protected virtual GameManager.TYPE Type
    {
        get { return GameManager.TYPE.None; }
    }

    protected override bool TriggerEffect()
    {
        Hero hero;

        if (Type == GameManager.TYPE.None)
        {
            hero = Player.GetComponentInChildren<HeroManager>().Heroes
                .OrderBy(h => GameManager.Random.Next())
                .FirstOrDefault(h => h.Health > 0);
        }
        else
        {
            hero = Player.GetComponentInChildren<HeroManager>().Heroes.FirstOrDefault(h => h.Type == Type && h.Health > 0);
        }

        if (hero != null)
        {
            hero.maxPowerEffect.SetActive(true);
            // This adds 30% rounded, so a MaxPower of 100 becomes 130. Each use compounds on the
            // current value, so 130 then gains 39.
            hero.MaxPower += Mathf.Round(hero.MaxPower*0.3f);
            StartCoroutine(EndMaxPowerEffectAfter(1.5f, hero));
            return true;
        }

        return false;
    }

    /// <summary>
    /// The coroutine runs on this item's GameObject, so the effect is switched off only if that
    /// object stays active for the whole wait.
    /// </summary>
    private IEnumerator EndMaxPowerEffectAfter(float seconds, Hero hero)
    {
        yield return new WaitForSeconds(seconds);        
        hero.maxPowerEffect.SetActive(false);
    }
}

public class RedPOPotionItem : WhitePOPotionItem
{
    protected override GameManager.TYPE Type
    {
        get { return GameManager.TYPE.Red; }
    }
}

public class BluePOPotionItem : WhitePOPotionItem
{
    protected override GameManager.TYPE Type
    {
        get { return GameManager.TYPE.Blue; }
    }
}

public class PurplePOPotionItem : WhitePOPotionItem
{
    protected override GameManager.TYPE Type
    {
        get { return GameManager.TYPE.Purple; }
    }
}

public class GreenPOPotionItem : WhitePOPotionItem
{
    protected override GameManager.TYPE Type
    {
        get { return GameManager.TYPE.Green; }
    }
}

public class YellowPOPotionItem : WhitePOPotionItem
{
    protected override GameManager.TYPE Type
    {
        get { return GameManager.TYPE.Yellow; }
    }
}
