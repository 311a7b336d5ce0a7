/*
 * Shield items protect a living hero of the user, chosen at random for White and as the first of
 * the matching type for Blue, Red and Green. A bubble prefab named "NamuBlueShield" is attached
 * under the hero only when none exists. shieldDuration grows by one per use, so repeated uses
 * lengthen one bubble rather than stacking more.
 */
using System.Linq;
using UnityEngine;

public class WhiteShieldItem : PlayerItem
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
            //Ajout du shield
            if (hero.transform.Find("NamuBlueShield") == null)
            {
                var shield = PrefabManager.Instantiate<GameObject>("Prefabs/Effects/HeroBubble");
                shield.name = "NamuBlueShield";
                shield.transform.parent = hero.transform;
                // A zero local position centres the bubble on the hero.
                shield.transform.localPosition = Vector3.zero;
            }
            // Returning true lets PlayerItem consume the item, and with no living hero false keeps
            // it.
            hero.shieldDuration += 1;
            return true;
        }

        return false;
    }
}

public class BlueShieldItem : WhiteShieldItem
{
    protected override GameManager.TYPE Type
    {
        get { return GameManager.TYPE.Blue; }
    }
}

public class RedShieldItem : WhiteShieldItem
{
    protected override GameManager.TYPE Type
    {
        get { return GameManager.TYPE.Red; }
    }
}

public class GreenShieldItem : WhiteShieldItem
{
    protected override GameManager.TYPE Type
    {
        get { return GameManager.TYPE.Green; }
    }
}
