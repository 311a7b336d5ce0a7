/*
 * Sends healing drones to the SpecialPoints living allies with the lowest health, breaking ties at
 * random. Each drone carries charges and is backed by a "MistriBlueDrone" proc in the ally's
 * cristalProcs. Each proc callback consumes one charge. When the drone's trigger fires, it heals
 * the ally in proportion to the charges used, then destroys the drone and removes the proc. The
 * attack ends without waiting for the drones to arrive.
 */
using System;
using UnityEngine;
using System.Linq;

public class MistriBlue : Mistri
{
    protected override void ExecuteFirstSpecial(bool attackPlayer, Hero hero)
    {
        // The amount is fixed before the animation from the current Power. For example, Power 100
        // gives 30.
        var amount = Mathf.Ceil(Power * 0.30f);
        StartCoroutine(AnimateSpecial(() =>
        {
            foreach (var ally in GetComponentInParent<HeroManager>().Getheroes().Where(h => h.Health > 0).OrderBy(h => h.Health).ThenBy(h => GameManager.Random.Next()).Take(SpecialPoints))
            {
                // side is +1 or -1 from the ally's x sign, which flips the drone's offset to the
                // correct side.
                var side = ally.transform.position.x / Mathf.Abs(ally.transform.position.x); //Cristal side to adjust the drone position if on the right side
                var offset = new Vector3(0.95f * side, 0.2f, -0.1f); //Drone position
                // Finds any earlier blue drone on this ally. The lookup happens before the new
                // drone is created and attached.
                var oldDrone = ally.GetComponentsInChildren<MistriDrone>().SingleOrDefault(d => d.name == "MistriBlueDrone");
                CreateDrone(
                    ally.transform.position + offset,
                    "MistriBlueDrone",
                    GetModifiedCharges(10),
                    drone =>
                    {
                        drone.transform.parent = ally.transform;
                        // At level 100, if the ally still has a blue proc, the old drone's charges
                        // are all consumed. Its trigger then runs with 0 charges, so it counts as
                        // not early and gives the full fraction. Otherwise the old trigger runs
                        // directly with the charges it has left.
                        if (GetEarlyTriggerEnabled())
                        {
                            if (ally.cristalProcs.Any(p => p.Name == "MistriBlueDrone"))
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
                        //Attach proc to hero to replace drone in case of movement
                        var proc = new Proc<Hero>
                        {
                            Name = "MistriBlueDrone",
                            Duration = 3,
                            CallBack = h => //replace
                            {
                                drone?.ConsumeCharge();
                            },
                            Removed = h =>
                            {
                                // When the proc is removed, a drone that has used at least one
                                // charge still fires its trigger. An unused drone is just
                                // destroyed.
                                if (drone != null && drone.charges < drone.maxCharges) //If drone still has charges, trigger it before removing
                                {
                                    drone.trigger.Invoke();
                                }
                                else
                                {
                                    drone?.gameObject?.DestroySelf();
                                }
                            }
                        };
                        ally.cristalProcs.Add(proc);

                        drone.trigger = () =>
                        {
                            // A dead ally is healed only at level 75+.
                            if (ally.Health > 0 || GetAdditionnalEffectEnabled()) 
                            {
                                // charges and maxCharges are floats, so the fraction is exact. For
                                // example, with 8 max and 4 left, the trigger counts as early: 30
                                // * 1 * (1 - 0.5) = 15. With 0 left at level 30: 30 * 1.3 * 1 =
                                // 39.
                                ally.Heal(Mathf.Ceil(amount * GetDurationMultiplier(proc.Duration, drone.charges > 0) * (1 - drone.charges / drone.maxCharges)), true); 
                            }
                            drone.gameObject.DestroySelf();
                            ally.cristalProcs.Remove(proc);
                        };
                    }
                );
            }
            StartCoroutine(EndsAttack());
        }
        ));
    }
    //Attack color
    protected override Color? AttackColor
    {
        get
        {
            return CustomColorUtility.Parse("0080FFFF");
        }
    }
    //Portrait
    protected override Color? HeroColor
    {
        get
        {
            return CustomColorUtility.Parse("0080FFFF");
        }
    }

}
