/*
 * PM potions feed power to a living hero of the user. White picks one at random, and each colour
 * takes the first living hero of its type. Returning true straight away lets PlayerItem consume
 * the item while coroutines on this component play out the effect over the following frames.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public class WhitePMPotionItem : PlayerItem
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
            Animate(hero);
            return true;
        }

        return false;
    }

    private void Animate(Hero hero)
    {
        // Twenty coroutines each wait a random delay of up to 1.2 seconds, so the energy arrives
        // in scattered bursts.
        for (int i = 0; i < 20; i++)
        {
            StartCoroutine(AnimationCoroutine(hero, 1.2f*Random.value));
        }
    }

    IEnumerator AnimationCoroutine(Hero hero, float seconds)
    {
        yield return new WaitForSeconds(seconds);
        // Each coroutine spawns five half-scale energy cristals within 3 units of the hero, tinted
        // with the hero's type colour, which makes 100 in all.
        for (int j = 0; j < 5; j++)
        {
            var offset = 3 * Random.insideUnitCircle;
            var pos3D = new Vector3(offset.x, offset.y);
            var energy = PrefabManager.Instantiate<GameObject>("Prefabs/GameCristals/CristalEnergy", hero.transform.position + pos3D, Quaternion.identity).GetComponent<GravityManager>();
            energy.transform.localScale *= 0.5f;
            energy.GetComponentInChildren<SpriteRenderer>().color = CristalManager.GetEnergyColor(hero.Type);
            energy.MoveTo(hero.gameObject, () =>
            {
                // Each arrival adds 0.3% of MaxPower as read at that moment. If all 100 arrive the
                // total is about 30%, for example 30 for a MaxPower of 100.
                hero.AddPower(hero.MaxPower*0.003f);
            });
        }
    }
}

public class RedPMPotionItem : WhitePMPotionItem
{
    protected override GameManager.TYPE Type
    {
        get { return GameManager.TYPE.Red; }
    }
}

public class BluePMPotionItem : WhitePMPotionItem
{
    protected override GameManager.TYPE Type
    {
        get { return GameManager.TYPE.Blue; }
    }
}

public class PurplePMPotionItem : WhitePMPotionItem
{
    protected override GameManager.TYPE Type
    {
        get { return GameManager.TYPE.Purple; }
    }
}

public class GreenPMPotionItem : WhitePMPotionItem
{
    protected override GameManager.TYPE Type
    {
        get { return GameManager.TYPE.Green; }
    }
}

public class YellowPMPotionItem : WhitePMPotionItem
{
    protected override GameManager.TYPE Type
    {
        get { return GameManager.TYPE.Yellow; }
    }
}
