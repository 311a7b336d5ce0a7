/*
 * After the special animation, damages the target hero or, when attacking the player or when the
 * target is dead, that hero's player. Each branch plays its own effect, applies the damage and
 * then calls EndsAttack. The hero hit uses twice the player hit's factor.
 */
using System;
using System.Collections;
using UnityEngine;

public class NamuPurple : Namu
{
    protected override Color? AttackColor => CustomColorUtility.Parse("992BDEFF");
    protected override Color? HeroColor => CustomColorUtility.Parse("992BDEFF");
    
    protected override void ExecuteFirstSpecial(bool attackPlayer, Hero hero)
    {
        StartCoroutine(AnimateSpecial(() =>
        {
            // A dead target sends the damage to its player instead.
            if (attackPlayer || hero.Health <= 0)
            {
                StartCoroutine(DisplayPlayerDamageEffect(hero, () =>
                {
                    StartCoroutine(EndsAttack());
                }));
            }
            else
            {
                StartCoroutine(DisplayDamageEffect(hero, () =>
                {
                    StartCoroutine(EndsAttack());
                }));
            }
        }));
    }
    private IEnumerator DisplayDamageEffect(Hero hero, Action callBack)
    {
        var effect = PrefabManager.Instantiate("Prefabs/Heroes/TtalgiNamuSpecial");
        effect.transform.parent = hero.transform;
        effect.transform.localPosition = Vector3.zero;
        // Damage and explosion land at 30% of healingDuration.
        yield return new WaitForSeconds(healingDuration * 0.3f);
        hero.DestroyWithExplosion(effect, GetExplosionName());
        // Power 50, SpecialPoints 2 and multiplier 1.5 give Mathf.Ceil(0.2 * 2 * 50 * 1.5) = 30.
        hero.Damage(Mathf.Ceil(0.2f * SpecialPoints * Power * GetMultiplier()));
        callBack();
    }

    private IEnumerator DisplayPlayerDamageEffect(Hero hero, Action callBack)
    {
        var player = hero.GetComponentInParent<Player>();
        var damage = PrefabManager.Instantiate("Prefabs/Effects/Explosion6");
        damage.transform.position = player.transform.Find("Dragon").position;
        // The explosion object is removed after 0.533 s, separately from this coroutine.
        UnityEngine.Object.Destroy(damage, 0.533f);
        yield return new WaitForSeconds(0.2f);
        // Half the hero factor, so the same inputs give 15.
        player.Damage(Mathf.Ceil(0.1f * SpecialPoints * Power * GetMultiplier()));
        callBack();
    }
}
