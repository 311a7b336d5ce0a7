/*
 * Yellow Borac's special heals its own player after the animation. Healing past max health is
 * tracked in overHeal, which ResetPower adds to rawPower from level 100, and from level 75 the
 * player also gains 30 power.
 */
using UnityEngine;

public class BoracYellow : Borac
{
    public float healingDuration;
    private float overHeal;
    protected override Color? AttackColor { get { return CustomColorUtility.Parse("FFFF00FF"); } }
    protected override Color? HeroColor { get { return CustomColorUtility.Parse("FFFF00FF"); } }
    public override void ResetPower()
    {
        base.ResetPower();
        if (IsAbove100())
        {
            if(overHeal > 0)
            {
                rawPower += overHeal;
                overHeal = 0;
                _hasChanged = true;
            }
        }
    }
    protected override void ExecuteFirstSpecial(bool attackPlayer, Hero hero)
    {
        // This is cleared at each cast, so only the latest special's excess carries over.
        overHeal = 0;
        StartCoroutine(AnimateSpecial(() =>
        {
            DisplayHealingEffect(attackPlayer, hero);
            StartCoroutine(EndsAttack());
        }));
    }
    private void DisplayHealingEffect(bool attackPlayer, Hero hero)
    {
        float x = GetComponentInParent<Player>().dragonX;
        Vector3 position = new Vector3(x, 0, 0);
        float healing = Mathf.Ceil((SpecialPoints > 1 ? 0.5f : 0.3f) * Power * GetMultiplier(attackPlayer, hero.Health > 0));

        Player player = GetComponentInParent<Player>();
        // Example: with max 100, current 80 and healing 47, overHeal grows by 27.
        if(healing > player.maxHealth - player.currentHealth)
        {
            overHeal += healing - player.maxHealth + player.currentHealth;
        }
        if (IsAbove75())
        {
            GetComponentInParent<Player>().AddPower(30);
        }
        player.Heal(healing, true);
    }
}
