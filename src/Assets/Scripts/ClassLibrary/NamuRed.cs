/*
 * Always damages the target's player rather than the hero, after an explosion placed at its
 * Dragon. At level 75 and above it also drains 30 of that player's power.
 */
using System;
using System.Collections;
using UnityEngine;

public class NamuRed : Namu
{
    protected override Color? AttackColor => CustomColorUtility.Parse("FF0000FF");
    protected override Color? HeroColor => CustomColorUtility.Parse("FF0000FF");
    
    public float damageDuration = default;

    protected override void ExecuteFirstSpecial(bool attackPlayer, Hero hero)
    {
        StartCoroutine(AnimateSpecial(() =>
        {
            StartCoroutine(DisplayDamageEffect(hero, () =>
            {
                StartCoroutine(EndsAttack());
            }));
        }));
    }
    private IEnumerator DisplayDamageEffect(Hero hero, Action callBack)
    {
        var player = hero.GetComponentInParent<Player>();
        var damage = PrefabManager.Instantiate("Prefabs/Effects/Explosion6");
        // The explosion sits at the player's Dragon child and is destroyed after 0.533 s; the
        // damage follows 0.2 s later.
        damage.transform.position = player.transform.Find("Dragon").position;
        UnityEngine.Object.Destroy(damage, 0.533f);
        yield return new WaitForSeconds(0.2f);
        // Power 50, SpecialPoints 2 and multiplier 1 give Mathf.Ceil(10) = 10.
        player.Damage(Mathf.Ceil(0.1f * SpecialPoints * Power * GetMultiplier()));
        if (IsAbove75())
        {
            player.AddPower(-30);
        }
        callBack();
    }
}
