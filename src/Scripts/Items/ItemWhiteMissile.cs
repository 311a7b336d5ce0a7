/*
 * Missile items strike a living hero of the inactive player. The White base picks one at random,
 * and each colour subclass takes the first living hero of its type. The item image is turned
 * toward the target, given a flame trail and moved there. On arrival the hero loses 30% of its max
 * health, rounded, and the image explodes before ConsumeItem runs.
 */
using System.Linq;
using UnityEngine;

public class WhiteMissileItem : PlayerItem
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
            hero = GameManager.InactivePlayer.GetComponentInChildren<HeroManager>().Heroes
                .OrderBy(h => GameManager.Random.Next())
                .FirstOrDefault(h => h.Health > 0);
        }
        else
        {
            hero = GameManager.InactivePlayer.GetComponentInChildren<HeroManager>().Heroes.FirstOrDefault(h => h.Type == Type && h.Health > 0);
        }

        if (hero != null)
        {
            // Atan2 of the offset gives the angle from the image to the hero, so an offset of (1,
            // 1) turns the image to 45 degrees.
            Vector3 difference = hero.transform.position - Image.transform.position;
            float rotationZ = Mathf.Atan2(difference.y, difference.x) * Mathf.Rad2Deg;
            Image.transform.rotation = Quaternion.AngleAxis(rotationZ, Vector3.forward);

            var trail = PrefabManager.Instantiate<GameObject>("Prefabs/Items/Flammes Missile", Image.transform);
            trail.transform.SetAsFirstSibling();

            Player.HasItem = false; // the item is spent once the missile flies
            var move = Image.AddComponent<MoveManager>();
            move.Move(hero.transform.position, () =>
            {
                hero.Damage(Mathf.Round(hero.MaxHealth * 0.3f));
                hero.DestroyWithExplosion(Image, false);
                ConsumeItem();
            }, 1/20f);
        }

        // This returns false in every case, so TryTriggerEffect never consumes the item itself.
        // Consumption waits for the move callback, and when there is no target nothing happens and
        // the item stays.
        return false;
    }
}

public class RedMissileItem : WhiteMissileItem
{
    protected override GameManager.TYPE Type
    {
        get { return GameManager.TYPE.Red; }
    }
}

public class BlueMissileItem : WhiteMissileItem
{
    protected override GameManager.TYPE Type
    {
        get { return GameManager.TYPE.Blue; }
    }
}

public class PurpleMissileItem : WhiteMissileItem
{
    protected override GameManager.TYPE Type
    {
        get { return GameManager.TYPE.Purple; }
    }
}

public class GreenMissileItem : WhiteMissileItem
{
    protected override GameManager.TYPE Type
    {
        get { return GameManager.TYPE.Green; }
    }
}

public class YellowMissileItem : WhiteMissileItem
{
    protected override GameManager.TYPE Type
    {
        get { return GameManager.TYPE.Yellow; }
    }
}
