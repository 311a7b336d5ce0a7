/*
 * Deploys charge-based drones onto allies and fires them at enemies. After the special animation,
 * up to SpecialPoints living allies are picked at random. Each one gets a drone beside it and a
 * Duration 3 Proc in its cristalProcs whose CallBack spends one drone charge. A drone already on
 * that ally is fired or drained first. When a drone's trigger runs, it launches a projectile at
 * the enemy in the ally's Line, or at another target if that enemy is dead, then removes itself
 * and its proc.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using UnityEngine;

public class MistriPurple : Mistri
{
    protected override Color? AttackColor => CustomColorUtility.Parse("992BDEFF");
    protected override Color? HeroColor => CustomColorUtility.Parse("992BDEFF");

    protected override void ExecuteFirstSpecial(bool attackPlayer, Hero hero)
    {
        // Base damage per drone, fixed when the special starts: Power 50 gives Mathf.Ceil(15) =
        // 15, before the charge and duration scaling applied on impact.
        float amount = Mathf.Ceil(Power * 0.3f);
        StartCoroutine(AnimateSpecial(() =>
        {
            // The random order comes from GameManager.Random, and Take caps the count, so with
            // fewer living allies than SpecialPoints every living ally gets a drone.
            var allies = GetComponentInParent<HeroManager>().Getheroes().Where(h => h.Health > 0).OrderBy(h => GameManager.Random.Next()).Take(SpecialPoints);
            foreach (var ally in allies)
            {
                // sens is the sign of the ally's x, +1 or -1, so the -0.6 offset moves the drone
                // toward x = 0 on either side of the board.
                float sens = ally.transform.position.x / Mathf.Abs(ally.transform.position.x);
                Vector3 delta = new Vector3(-0.6f * sens, -0.2f, -0.1f);
                // Looked up before CreateDrone, so the new drone is not mistaken for the old one;
                // SingleOrDefault throws if an ally carries two drones with this name.
                var oldDrone = ally.GetComponentsInChildren<MistriDrone>().SingleOrDefault(d => d.name == "MistriPurpleDrone");
                CreateDrone(ally.transform.position + delta, "MistriPurpleDrone", GetModifiedCharges(10), (MistriDrone drone) =>
                {

                    // The name check runs before the new proc is added, so it sees only the old
                    // drone's proc. With early trigger, an old drone whose proc is still listed is
                    // drained with ConsumeAllCharges; otherwise its trigger fires at once.
                    if (GetEarlyTriggerEnabled())
                    {
                        if (ally.cristalProcs.Any(p => p.Name == "MistriPurpleDrone"))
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
                        Name = "MistriPurpleDrone",
                        Duration = 3,
                        CallBack = (Hero h) =>
                        {
                            drone?.ConsumeCharge();
                        },
                        Removed = (Hero h) =>
                        {
                            drone?.gameObject?.DestroySelf();
                        }
                    };
                    ally.cristalProcs.Add(proc);
                    drone.transform.parent = ally.transform;
                    drone.trigger = () =>
                    {
                        // The target is the enemy at the same Line index as the ally, in the
                        // attacked hero's HeroManager.
                        Hero enemy = hero.GetComponentInParent<HeroManager>().Heroes[ally.Line];
                        GameObject droneAttack = PrefabManager.Instantiate("Prefabs/Heroes/MistriDroneAttack");
                        droneAttack.GetComponentInChildren<SpriteRenderer>().color = AttackColor.Value;
                        droneAttack.transform.position = drone.transform.position;
                        if (enemy.Health > 0)
                        {
                            droneAttack.GetComponent<MoveManager>().Move(enemy.transform.position, () =>
                            {
                                // Evaluated on arrival, so proc.Duration and drone.charges are
                                // read at that moment. The factor 1 - charges / maxCharges is 0
                                // for a full drone and 1 for an emptied one.
                                enemy.Damage(Mathf.Ceil(amount * GetDurationMultiplier(proc.Duration, drone.charges > 0) * (1 - drone.charges / drone.maxCharges)));
                                enemy.DestroyWithExplosion(droneAttack, GetExplosionName());
                            });
                        }
                        else
                        {
                            // The lane enemy is dead: with the additional effect, the shot aims
                            // dragonX past its slot and hits the enemy Player; otherwise it picks
                            // a random living enemy, or the dead one if none is alive.
                            if (GetAdditionnalEffectEnabled())
                            {
                                Player enemyPlayer = enemy.GetComponentInParent<Player>();
                                droneAttack.GetComponent<MoveManager>().Move(enemy.transform.position + enemyPlayer.dragonX * Vector3.right, () =>
                                {
                                    enemyPlayer.Damage(Mathf.Ceil(amount * GetDurationMultiplier(proc.Duration, drone.charges > 0) * (1 - drone.charges / drone.maxCharges)));
                                    enemy.DestroyWithExplosion(droneAttack, GetExplosionName());
                                });
                            }
                            else
                            {
                                Hero otherEnemy = hero.GetComponentInParent<HeroManager>().Heroes
                                    .Where(h => h.Health > 0)
                                    .OrderBy(h => GameManager.Random.Next()).FirstOrDefault() ?? enemy;
                                droneAttack.GetComponent<MoveManager>().Move(otherEnemy.transform.position, () =>
                                {
                                    otherEnemy.Damage(Mathf.Ceil(amount * GetDurationMultiplier(proc.Duration, drone.charges > 0) * (1 - drone.charges / drone.maxCharges)));
                                    otherEnemy.DestroyWithExplosion(droneAttack, GetExplosionName());
                                });
                            }
                        }
                        // Runs as soon as the projectile is launched, before the Move callback
                        // lands; the proc leaves the ally's list at the same time.
                        drone.gameObject.DestroySelf();
                        ally.cristalProcs.Remove(proc);
                    };
                });
            }
            // Started right after the drones are set up, so the turn ends without waiting for any
            // drone to fire.
            StartCoroutine(EndsAttack());
        }));
    }
}
