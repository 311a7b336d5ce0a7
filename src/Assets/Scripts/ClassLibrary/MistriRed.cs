/*
 * Places one charge-based drone on the player's side and later fires it at the enemy player. Every
 * ally hero gets a Duration 200 Proc in cristalProcs that spends a drone charge. A Duration 3 Proc
 * on the Player owns the drone: its Removed hook strips the hero procs from all allies and
 * destroys the drone. An earlier drone with the same name is fired or drained first, and the
 * damage on firing grows with the number of charges spent.
 */
using System.Linq;
using UnityEngine;

public class MistriRed : Mistri
{
    protected override Color? AttackColor => CustomColorUtility.Parse("FF0000FF");
    protected override Color? HeroColor => CustomColorUtility.Parse("FF0000FF");
    

    protected override void ExecuteFirstSpecial(bool attackPlayer, Hero hero)
    {
        // Scales with SpecialPoints: Power 40 and SpecialPoints 2 give Mathf.Ceil(40 * 0.35 * 2) =
        // 28.
        float amount = Mathf.Ceil(Power * 0.35f * SpecialPoints);
        StartCoroutine(AnimateSpecial(() =>
        {
            float sens = GetComponentInParent<Player>().dragonX;
            Vector3 delta = new Vector3(sens * 0.56f, 3.3f, 0.01f);
            var player = GetComponentInParent<Player>();
            // Searched among the player's children before the new drone exists; SingleOrDefault
            // throws if two drones share this name.
            var oldDrone = player.GetComponentsInChildren<MistriDrone>().SingleOrDefault(d => d.name == "MistriRedDrone");

            CreateDrone(delta, "MistriRedDrone", GetModifiedCharges(25), (MistriDrone drone) =>
            {
                drone.transform.parent = player.transform;
                if (GetEarlyTriggerEnabled())
                {
                    // Checked before playerProc is added, so only an earlier drone's player proc
                    // counts here.
                    if (player.procs.Any(p => p.Name == "MistriRedDrone"))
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
                    Name = "MistriRedDrone",
                    Duration = 200,
                    CallBack = (Hero h) =>
                    {
                        if (drone != null)
                        {
                            drone.ConsumeCharge();
                        }
                    },
                };
                Proc<Player> playerProc = new Proc<Player>
                {
                    Name = "MistriRedDrone",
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
                    // Unity's null comparison also matches a destroyed drone, so a trigger that
                    // runs late does nothing.
                    if (drone == null) return;
                        Player enemyPlayer = hero.GetComponentInParent<Player>();
                    GameObject droneAttack = PrefabManager.Instantiate("Prefabs/Heroes/MistriDroneAttack");
                    droneAttack.GetComponentInChildren<SpriteRenderer>().color = AttackColor.Value;
                    droneAttack.transform.position = drone.transform.position;
                    droneAttack.GetComponent<MoveManager>().Move(hero.GetComponentInParent<Player>().dragonX * Vector3.right, () =>
                    {
                        // The full amount applies when every charge is spent, because 1 - charges
                        // / maxCharges is then 1; a full drone deals 0.
                        enemyPlayer.Damage(Mathf.Ceil(amount * GetDurationMultiplier(playerProc.Duration, drone.charges > 0) * (1 - drone.charges / drone.maxCharges)));
                        hero.DestroyWithExplosion(droneAttack, GetExplosionName());
                        if (GetAdditionnalEffectEnabled())
                        {
                            // Drains enemy power on impact: a fully spent drone gives
                            // Mathf.Ceil(-50) = -50.
                            enemyPlayer.AddPower(Mathf.Ceil(-50 * (1 - drone.charges / drone.maxCharges)));
                        }
                    });
                    drone.gameObject.DestroySelf();
                    // Clears the player proc by the same name that the early-trigger check looks
                    // for.
                    GetComponentInParent<Player>().procs.RemoveAll(p => p.Name == "MistriRedDrone");
                };
                // No Health filter here, so every hero that Getheroes returns can spend the shared
                // drone's charges.
                foreach (Hero ally in GetComponentInParent<HeroManager>().Getheroes())
                {
                    ally.cristalProcs.Add(proc);
                }
            });
            StartCoroutine(EndsAttack());
        }));
    }
}
