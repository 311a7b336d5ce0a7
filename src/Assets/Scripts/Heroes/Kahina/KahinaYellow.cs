using UnityEngine;

public class KahinaYellow : Kahina
{ 
    private float overHeal = 0f;
    protected override void ExecuteFirstSpecial(bool attackPlayer, Hero hero)
    {
        // Reset on each cast so overheal from an earlier special is not applied again.
        this.overHeal = 0;
        StartCoroutine(AnimateSpecial(() => //Animation
        {
            DisplayHealingEffect();
            CustomEndsAttack();
        }));
    }
    private void CustomEndsAttack() //Custom ends attack that manges overHeal (it becomes a shield fos allies)
    {
        // Runs after the dragon heal, so the stored overheal is already known.
        if (overHeal > 0) Heal(overHeal, false); //If overheal (amount of healing above max health), there is a shield
        StartCoroutine(EndsAttack());
    }
    private void DisplayHealingEffect()
    {
        var heal = Mathf.Ceil((SpecialPoints > 1 ? 0.5f : 0.3f) * Power * GetHealthMultiplier());
        var player = this.GetComponentInParent<Player>();
        if (heal > player.maxHealth - player.currentHealth && IsAbove100()) //Store overheal iin variable, it will be converted into a shield for allies
        {
            // Only the part above the missing health is stored. A heal of 50 with 20 missing
            // stores 30 and heals 20.
            overHeal += heal - player.maxHealth + player.currentHealth;
            heal = player.maxHealth - player.currentHealth;
        }
        if (IsAbove75()) player.AddPower(30); //Add power to dragon
        player.Heal(heal, true); //Heal player dragon
    }
    //Attack color
    protected override Color? AttackColor
    {
        get
        {
            return CustomColorUtility.Parse("FFFF00FF");
        }
    }
    //Portrait
    protected override Color? HeroColor
    {
        get
        {
            return CustomColorUtility.Parse("FFFF00FF");
        }
    }

}
