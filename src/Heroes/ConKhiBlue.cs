/*
 * Blue Con Khi's special puts a healing proc on the target hero after the animation and attaches a
 * visual child named ConKhiBlueHeal to itself. The proc heals for ceil(0.1 × SpecialPoints ×
 * Power) and has a Duration of 3 plus a level bonus. From level 25, overflow healing is split
 * among the nearest allies. Below level 100, a new cast first removes existing heal procs instead
 * of stacking.
 */
using System.Linq;
using UnityEngine;

public class ConKhiBlue : ConKhi
{
    protected override Color? AttackColor { get { return CustomColorUtility.Parse("0080FFFF"); } }
    protected override Color? HeroColor { get { return CustomColorUtility.Parse("0080FFFF"); } }
    protected override void ExecuteFirstSpecial(bool attackPlayer, Hero hero)
    {
        StartCoroutine(AnimateSpecial(() =>
        {
            if (!IsAbove100())
            {
                //Remove an ally heal
                heroProcs.RemoveAll(p => p.Name == "ConKhiBlueHeal", this);
            }

            GameObject healGO = PrefabManager.Instantiate<GameObject>("Prefabs/Heroes/ConKhiPoison");
            healGO.name = "ConKhiBlueHeal";
            healGO.GetComponentInChildren<SpriteRenderer>().color = (Color)AttackColor;
            healGO.transform.parent = transform;
            healGO.transform.localPosition = Vector3.zero;
            // Example: SpecialPoints 2 and Power 123 give ceil(24.6) = 25.
            float healing = Mathf.Ceil(0.1f * SpecialPoints * Power);

            heroProcs.Add(new Proc<Hero>
            {
                CallBack = (Hero h) =>
                {
                    // diff is taken before Heal from this hero's Health and MaxHealth. Example: 90
                    // of 100 with healing 25 gives 15, so each of two neighbours gets ceil(7.5) =
                    // 8.
                    float diff = Health + healing - MaxHealth;
                    h.Heal(healing, true);
                    if (IsAbove25() && diff > 0)
                    {
                        Hero[] neighbors = GetNearAllies();
                        foreach (Hero neighbor in neighbors)
                        {
                            neighbor.Heal(Mathf.Ceil(diff / neighbors.Length), true);
                        }
                    }
                },
                Debuff = healing,
                Removed = (Hero p) =>
                {
                    // The visual is destroyed only once the hero holds no ConKhiBlueHeal proc with
                    // Duration left.
                    if (!p.heroProcs.Any(x => x.Name == "ConKhiBlueHeal" && x.Duration > 0))
                    {
                        transform.Find("ConKhiBlueHeal")?.gameObject?.DestroySelf();
                    }
                },
                Name = "ConKhiBlueHeal",
                Duration = 3 + GetAdditionalDuration()
            });
            StartCoroutine(EndsAttack());
        }));
    }
    private Hero[] GetNearAllies()
    {
        Hero[] heroes = GetComponentInParent<HeroManager>().Getheroes();
        switch (Line)
        {
            case 0:
                return new Hero[] { heroes[1] };
            case 3:
                return new Hero[] { heroes[2] };
            default:
                return new Hero[] { heroes[Line - 1], heroes[Line + 1] };
        }
    }
    /// <summary>
    /// This replaces the base tiers with 1 from level 50 and 2 from level 75.
    /// </summary>
    protected override int GetAdditionalDuration()
    {
        if (Level >= 75)
        {
            return 2;
        }
        if (Level >= 50)
        {
            return 1;
        }
        return 0;
    }
}
