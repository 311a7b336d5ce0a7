/*
 * Places one charge-based drone on the player's side that, when fired, heals its own player. Each
 * ally gets a Duration 200 Proc in cristalProcs that spends a drone charge. A Duration 3 Player
 * Proc owns the drone: its Removed hook strips those hero procs and destroys the drone. An earlier
 * drone with the same name is fired or drained first. With the additional effect, firing also adds
 * power, and both amounts grow with the charges spent.
 */
using System.Linq;
using UnityEngine;

public class MistriYellow : Mistri
{
    protected override Color? AttackColor => CustomColorUtility.Parse("FFFF00FF");
    protected override Color? HeroColor => CustomColorUtility.Parse("FFFF00FF");
    
    protected override void ExecuteFirstSpecial(bool attackPlayer, Hero hero)
    {
        // Power 40 and SpecialPoints 1 give Mathf.Ceil(14) = 14 before scaling.
        float amount = Mathf.Ceil(Power * 0.35f * SpecialPoints);
        StartCoroutine(AnimateSpecial(() =>
        {
            float sens = GetComponentInParent<Player>().dragonX;
            Vector3 delta = new Vector3(sens * 0.8f, 3.3f, 0.01f);
            var player = GetComponentInParent<Player>();
            var oldDrone = player.GetComponentsInChildren<MistriDrone>().SingleOrDefault(d => d.name == "MistriYellowDrone");
            CreateDrone(delta, "MistriYellowDrone", GetModifiedCharges(25), (MistriDrone drone) =>
            {
                drone.transform.parent = player.transform;
                if (GetEarlyTriggerEnabled())
                {
                    // Runs before playerProc is added, so only a previous drone's proc is seen:
                    // the old drone is drained if its proc is listed, otherwise fired now.
                    if (player.procs.Any(p => p.Name == "MistriYellowDrone"))
                    {
                        oldDrone?.ConsumeAllCharges();
                    }
                    else
                    {
                        oldDrone?.trigger?.Invoke();
                    }
                }
                else
                {
                    oldDrone?.trigger?.Invoke();
                }
                Proc<Hero> proc = new Proc<Hero>
                {
                    Name = "MistriYellowDrone",
                    Duration = 200,
                    CallBack = (Hero h) =>
                    {
                        drone?.ConsumeCharge();
                    }
                };
                Proc<Player> playerProc = new Proc<Player>
                {
                    Name = "MistriYellowDrone",
                    Duration = 3,
                    Removed = (Player p) =>
                    {
                        foreach (var theHero in GetComponentInParent<HeroManager>().Getheroes())
                        {
                            theHero.cristalProcs.Remove(proc);
                        }
                        if (drone != null && drone.gameObject != null) { UnityEngine.Object.Destroy(drone.gameObject); }
                    }
                };
                player.procs.Add(playerProc);
                drone.trigger = () =>
                {
                    // Heals at once with no projectile; the factor 1 - charges / maxCharges is 1
                    // for a spent drone and 0 for a full one.
                    player.Heal(Mathf.Ceil(amount * GetDurationMultiplier(playerProc.Duration, drone.charges > 0) * (1 - drone.charges / drone.maxCharges)));
                    if (GetAdditionnalEffectEnabled())
                    {
                        // A fully spent drone grants Mathf.Ceil(50) = 50 power.
                        player.AddPower(Mathf.Ceil(50 * (1 - drone.charges / drone.maxCharges)));
                    }
                    drone.gameObject.DestroySelf();
                    // Removing the proc by name means a later early-trigger check no longer finds
                    // this drone's proc.
                    GetComponentInParent<Player>().procs.RemoveAll(p => p.Name == "MistriYellowDrone");
                };
                foreach (Hero ally in GetComponentInParent<HeroManager>().Getheroes())
                {
                    ally.cristalProcs.Add(proc);
                }
            });
            StartCoroutine(EndsAttack());
        }));
    }
}
