/*
 * Yellow Namu hero whose first special chains three coroutines: the special animation, then a
 * heal-and-shield effect, then the end of the attack, each started from the previous one's
 * callback. The effect spawns a visual at the player's dragonX. It heals and grants power only
 * when the player is shielded and IsAbove75 holds. It also adds a NamuYellowShield proc, with a
 * bubble attached under the player's Dragon child that the proc's Removed handler destroys.
 */
using System;
using System.Collections;
using UnityEngine;

public class NamuYellow : Namu
{
    protected override Color? AttackColor => CustomColorUtility.Parse("FFFF00FF");
    protected override Color? HeroColor => CustomColorUtility.Parse("FFFF00FF");

    protected override void ExecuteFirstSpecial(bool attackPlayer, Hero hero)
    {
        StartCoroutine(
            AnimateSpecial(
               callback: () =>
               {
                   StartCoroutine(
                       DisplayHealingEffect(
                           callBack: () =>
                           {
                               StartCoroutine(EndsAttack());
                           }));
               }));
    }

    private IEnumerator DisplayHealingEffect(Action callBack)
    {
        var dragonX = GetComponentInParent<Player>().dragonX;

        var dragon = new Vector3(dragonX, 0, 0);
        var healing = PrefabManager.Instantiate<GameObject>("Prefabs/Heroes/TtalgiNamuSpecial");
        healing.transform.position = dragon;
        Destroy(healing, healingDuration);

        // Waits 30% of healingDuration, so the heal lands partway through the visual that is
        // destroyed after the full healingDuration.
        yield return new WaitForSeconds(healingDuration * 0.3f);

        // The heal is half of Power with more than one special point and 30% otherwise, rounded
        // up: Power 45 with 2 points gives ceil(22.5) = 23.
        var amount = Mathf.Ceil((SpecialPoints > 1 ? 0.5f : 0.3f) * Power);

        var player = GetComponentInParent<Player>();

        if (player.isShielded && IsAbove75())
        {
            player.Heal(amount);
            player.AddPower(50);
        }

        // Only one shield proc is added. If one is already present, no bubble is created and the
        // existing proc's duration is left unchanged.
        var proc = player.procs.Find(p => p.Name == "NamuYellowShield");

        if (proc == null)
        {
            var dragonTransform = player.transform.Find("Dragon");
            var healingEffect = PrefabManager.Instantiate<GameObject>("Prefabs/Effects/DragonBubble");
            healingEffect.name = "NamuYellowShield";
            healingEffect.transform.parent = dragonTransform;
            healingEffect.transform.localPosition = Vector3.zero;
            healingEffect.transform.localRotation = Quaternion.identity;

            // The duration grows with special points and the multiplier: 2 points at multiplier 1
            // gives 1 + 2 + 1 = 4.
            proc = new Proc<Player>()
            {
                Name = "NamuYellowShield",
                Removed = p =>
                {
                    var playerDragon = p.transform.Find("Dragon");
                    if (playerDragon == null)
                    {
                        return;
                    }

                    var shield = playerDragon.Find("NamuYellowShield");
                    if (shield == null)
                    {
                        return;
                    }

                    var shieldEffect = shield.gameObject;
                    if (shieldEffect == null)
                    {
                        return;
                    }

                    shieldEffect.DestroySelf();
                },
                Duration = 1 + SpecialPoints + Mathf.CeilToInt(GetMultiplier())
            };

            player.procs.Add(proc);
        }

        callBack();
    }

    /// <summary>
    /// Returns 2 at level 50 or more after more than 6 turns, 1 at level 25 or more after more than
    /// 3 turns, and 0 otherwise.
    /// </summary>
    protected override float GetMultiplier()
    {
        if (Level >= 50 && _turns > 6)
        {
            return 2;
        }

        if (Level >= 25 && _turns > 3)
        {
            return 1;
        }

        return 0;
    }
}
