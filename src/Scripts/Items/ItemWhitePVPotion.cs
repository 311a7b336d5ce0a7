/*
 * PV potions heal a living hero of the user, chosen at random for White and as the first living
 * hero of the matching type for each colour subclass. Returning true lets PlayerItem consume the
 * item, and when no hero qualifies the method returns false and the item is kept.
 */
using System.Linq;
using UnityEngine;

public class WhitePVPotionItem : PlayerItem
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
            // The heal is 30% of max health, rounded. A MaxHealth of 250 gives Round(75) = 75, and
            // 45 gives Round(13.5) = 14, since Mathf.Round takes the even integer on a half.
            hero.Heal(Mathf.Round(hero.MaxHealth * 0.3f), true);
            return true;
        }

        return false;
    }
}

public class RedPVPotionItem : WhitePVPotionItem
{
    protected override GameManager.TYPE Type
    {
        get { return GameManager.TYPE.Red; }
    }
}

public class BluePVPotionItem : WhitePVPotionItem
{
    protected override GameManager.TYPE Type
    {
        get { return GameManager.TYPE.Blue; }
    }
}

public class PurplePVPotionItem : WhitePVPotionItem
{
    protected override GameManager.TYPE Type
    {
        get { return GameManager.TYPE.Purple; }
    }
}

public class GreenPVPotionItem : WhitePVPotionItem
{
    protected override GameManager.TYPE Type
    {
        get { return GameManager.TYPE.Green; }
    }
}

public class YellowPVPotionItem : WhitePVPotionItem
{
    protected override GameManager.TYPE Type
    {
        get { return GameManager.TYPE.Yellow; }
    }
}
