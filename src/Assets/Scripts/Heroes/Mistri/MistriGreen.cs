/*
 * Sends power-granting drones to SpecialPoints living allies chosen at random. Each drone is
 * backed by a "MistriGreenDrone" proc that consumes a charge per callback. When the trigger fires,
 * it adds power in proportion to the charges used. At level 75+, a fully drained drone also grants
 * one special point. Spawning happens inside the animation callback, and the attack ends right
 * after the drones are launched.
 */
using System;
using UnityEngine;
using System.Linq;

public class MistriGreen : Mistri
{
    protected override void ExecuteFirstSpecial(bool attackPlayer, Hero hero)
    {
        // Power 100 gives an amount of 30. The value is taken before the animation.
        var amount = Mathf.Ceil(Power * 0.30f);
        StartCoroutine(AnimateSpecial(() =>
        {
            // Sorting on random keys gives a random subset of up to SpecialPoints living allies.
            foreach (var ally in GetComponentInParent<HeroManager>().Getheroes().Where(h => h.Health > 0).OrderBy(h => GameManager.Random.Next()).Take(SpecialPoints)) //Random targets
            {
                var side = ally.transform.position.x / Mathf.Abs(ally.transform.position.x); //Cristal side to adjust the drone position if on the right side
                var offset = new Vector3(0.95f * side, -0.4f, -0.1f); //Drone position
                // Finds the ally's previous green drone before the new one arrives, so the old
                // drone can be resolved in the callback.
                var oldDrone = ally.GetComponentsInChildren<MistriDrone>().SingleOrDefault(d => d.name == "MistriGreenDrone");
                CreateDrone(
                    ally.transform.position + offset,
                    "MistriGreenDrone",
                    GetModifiedCharges(10),
                    drone =>
                    {
                        // At level 100, with an active green proc, the old drone is fully drained,
                        // so it counts as not early and gives the full fraction. Otherwise its
                        // trigger runs with whatever charges are left.
                        if (GetEarlyTriggerEnabled())
                        {
                            if (ally.cristalProcs.Any(p => p.Name == "MistriGreenDrone"))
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
                            Name = "MistriGreenDrone",
                            Duration = 3,
                            CallBack = h => //replace
                            {
                                drone?.ConsumeCharge();
                            },
                            Removed = h =>
                            {
                                // Removing the proc destroys the drone without granting any power.
                                drone?.gameObject?.DestroySelf();

                            }
                        };
                        ally.cristalProcs.Add(proc);

                        //Rest
                        drone.transform.parent = ally.transform;
                        drone.trigger = () =>
                        {
                            // Power is not rounded. For example, with 8 max and 2 left, the
                            // trigger is early: 30 * 1 * 0.75 = 22.5. With 0 left at level 30 and
                            // Duration 3: 30 * 1.3 = 39.
                            ally.AddPower(amount * GetDurationMultiplier(proc.Duration, drone.charges > 0) * (1 - drone.charges / drone.maxCharges)); //Increment power
                            // Only a fully drained drone grants the extra special point, and only
                            // at level 75+.
                            if (GetAdditionnalEffectEnabled() && drone.charges <= 0)
                            {
                                ally.AddSpecialPoints(1);
                            }
                            drone.gameObject.DestroySelf();
                            ally.cristalProcs.Remove(proc);
                        };
                    }
                );
            }
            // Runs right after the drones are created, not when their move callbacks fire.
            StartCoroutine(EndsAttack());
        }
        ));
    }
    //Attack color
    protected override Color? AttackColor
    {
        get
        {
            return CustomColorUtility.Parse("00FF00FF");
        }
    }
    //Portrait
    protected override Color? HeroColor
    {
        get
        {
            return CustomColorUtility.Parse("00FF00FF");
        }
    }

}
