/*
 * Green Borac stores 15% of leftover power after each attack, or 15% of Power after a failed one,
 * and ResetPower gives it back to rawPower from level 75. Its special shows a message chosen by
 * whether the owning player object is named Player1. After the animation, it picks random crystals
 * from the target player's grid, sets their power to zero and attaches inactive flame effects. Its
 * multiplier rises only when attacking the player, the reverse of the base.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BoracGreen : Borac
{
    private float _storedEnergy;
    protected override Color? AttackColor { get { return CustomColorUtility.Parse("00FF00FF"); } }
    protected override Color? HeroColor { get { return CustomColorUtility.Parse("00FF00FF"); } }
    public override void ResetPower()
    {
        base.ResetPower();
        if (IsAbove75())
        {
            if(_storedEnergy > 0)
            {
                rawPower += _storedEnergy;
                _storedEnergy = 0;
                _hasChanged = true;
            }
        }
    }
    protected override void Attack(float amount, Hero hero, bool attackPlayer)
    {
        // Example: Power 100 and an attack of 60 store 6; this overwrites the stored value instead
        // of adding to it.
        _storedEnergy = (Power - amount) * 0.15f;
        base.Attack(amount, hero, attackPlayer);
    }
    public override void FailedAttack(Hero hero, System.Action callback = null)
    {
        _storedEnergy = Power * 0.15f;
        base.FailedAttack(hero, callback);
    }
    protected override void ExecuteFirstSpecial(bool attackPlayer, Hero hero)
    {
        int cristalCount = 0;

        if (_player.name == "Player1")
        {
            GreenEffectAlert.Current().SetText(Translator.Get("[BoracGreenEffect]"));
        }
        else
        {
            GreenEffectAlert.Current().SetText(Translator.Get("[BoracGreenEffectMe]"));
        }

        StartCoroutine(AnimateSpecial(() =>
        {
            List<Cristal> cristals = new List<Cristal>();
            Cristal cristal;
            // The grid belongs to the target hero's player, not this hero's; null cells are
            // skipped.
            Cristal[,] cristalsLevels = hero.GetComponentInParent<Player>().GetComponentInChildren<CristalManager>().cristals;
            int width = cristalsLevels.GetLength(0);
            int height = cristalsLevels.GetLength(1);

            for (int i = 0; i < width; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    cristal = cristalsLevels[i, j];
                    if(cristal != null)
                    {
                        cristals.Add(cristal);
                    }
                }
            }

            // Random order followed by Take gives a random subset with no repeats; if there are
            // fewer crystals than the count, all of them are used.
            cristals = cristals.OrderBy(c => GameManager.Random.Next()).ToList();

            // Example: SpecialPoints 2 at level 30 when attacking the player gives ceil(6 × 1.5) =
            // 9 crystals.
            cristalCount = Mathf.CeilToInt((SpecialPoints > 1 ? 6 : 4) * GetMultiplier(attackPlayer, hero.Health > 0));
            foreach(Cristal c in cristals.Take(cristalCount))
            {
                // Level 100 sets a fire duration of 1; below that it is 0.
                c.boracGreenFireDuration = IsAbove100() ? 1 : 0;
                c.power = 0;
                GameObject cristalFireGO = PrefabManager.Instantiate<GameObject>("Prefabs/Effects/CristalFlames");
                Animator animator = cristalFireGO.GetComponentInChildren<Animator>();
                AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
                // Each flame starts its current animation state at a random normalized time, so
                // the flames don't move in sync.
                animator.Play(info.fullPathHash, -1, Random.value);
                cristalFireGO.name = "BoracGreenFire";
                cristalFireGO.transform.parent = c.transform.GetChild(0);
                cristalFireGO.transform.localPosition = Vector3.zero;
                // Flames go under the crystal's first child and start inactive.
                cristalFireGO.SetActive(false);
            }
            StartCoroutine(EndsAttack());
        }));
    }
    /// <summary>
    /// Example: at level 50 or more, attacking the player with the target dead gives 2. Not
    /// attacking the player always gives 1.
    /// </summary>
    protected override float GetMultiplier(bool attackPlayer, bool heroAlive)
    {
        if(Level >= 50 && attackPlayer && !heroAlive)
        {
            return 2;
        }
        if (Level >= 25 && attackPlayer)
        {
            return 1.5f;
        }
        return 1;
    }
}
