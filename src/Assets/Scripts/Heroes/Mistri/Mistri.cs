/*
 * Holds what all Mistri heroes share: timings, sound names, the attack prefab, the timing of the
 * special animation, and drone creation. Subclasses run AnimateSpecial and spawn drones inside its
 * callback. Each drone's callback fires only after its movement completes. The level checks at 25,
 * 50, 75 and 100 give the thresholds that subclasses use to scale charges and effects.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public abstract class Mistri : Hero
{
    protected override float DeathDuration { get { return 1.625f; } }

    public override float RezDuration { get { return 1.25f; } }

    protected override string AttackSound { get { return "ingé att"; } }

    protected override string DamagedSound { get { return "ingé degats"; } }

    protected override string DeathSound { get { return "ingé mort"; } }

    protected override string RezSound { get { return "rez"; } }

    protected override string SpecialSound { get { return "ingé crea drone"; } }

    protected override GameObject InstantiateAttack(Vector3 position)
    {
        var attack = PrefabManager.Instantiate("Prefabs/Heroes/MistriAttack");
        attack.transform.position = position;
        attack.GetComponentInChildren<SpriteRenderer>().color = AttackColor.Value;
        return attack;
    }

    protected override void Start()
    {
        // Base setup runs first, and then the attack position and timings are overwritten for this
        // hero type.
        base.Start();
        this.initialAttackPosition = new Vector2(-3.84f, 0.71f);
        this.attackPrepDuration = 0.9f;
        this.attackDuration = 0.67f;
    }
    /// <summary>
    /// Fires "Special" on every animator. The sound plays 1.3s later, and the callback runs 0.9s
    /// after that, about 2.2s in total.
    /// </summary>
    protected IEnumerator AnimateSpecial(Action callback)
    {
        animators.ForEach(a => a.SetTrigger("Special"));
        yield return new WaitForSeconds(1.3f);
        SoundEffectsManager.Current().Play(SpecialSound);
        yield return new WaitForSeconds(0.9f);
        callback.Invoke();
    }
    /// <summary>
    /// Returns the wrapped coroutine without starting it, so the caller must pass the result to
    /// StartCoroutine before the drone is created.
    /// </summary>
    protected IEnumerator AnimateSpecial(Vector3 targetPosition, string droneName, Action<GameObject> callback)
    {
        return AnimateSpecial(() =>
        {
            this.CreateDrone(targetPosition, droneName, callback);
        });
    }
    /// <summary>
    /// The drone stays parented to the hero at a fixed local offset while MoveManager moves it. The
    /// callback receives the GameObject on arrival.
    /// </summary>
    protected virtual void CreateDrone(Vector3 targetPosition, string droneName, Action<GameObject> callback)
    {
        var drone = PrefabManager.Instantiate("Prefabs/Heroes/MistriDrone", this.transform.position, Quaternion.identity);
        drone.GetComponentInChildren<SpriteRenderer>().color = AttackColor.Value;
        drone.name = droneName;
        drone.transform.parent = this.transform;
        drone.transform.localPosition = new Vector3(-2.42f, 0.69f, 0);
        drone.GetComponent<MoveManager>().Move(targetPosition, () =>
            {
                callback.Invoke(drone);
            }
        );
    }
    /// <summary>
    /// The drone is positioned through the hero's transform and then unparented, so it keeps that
    /// world position and moves on its own. Charges are set before the move begins, and the
    /// callback receives the MistriDrone component.
    /// </summary>
    protected void CreateDrone(Vector3 targetPosition, string droneName, int initialCharges, Action<MistriDrone> callback)
    {
        var drone = PrefabManager.Instantiate("Prefabs/Heroes/NewMistriDrone", this.transform.position, Quaternion.identity);
        drone.GetComponentInChildren<SpriteRenderer>().color = AttackColor.Value;
        drone.name = droneName;
        drone.transform.parent = this.transform;
        drone.transform.localPosition = new Vector3(-2.42f, 0.69f, 0);
        drone.transform.parent = null;
        var droneScript = drone.GetComponent<MistriDrone>();
        droneScript.SetCharges(initialCharges);
        drone.GetComponent<DroneMoveManager>().Move(targetPosition, () =>
            {
                callback.Invoke(droneScript);
            }
        );
    }
    /// <summary>
    /// Returns 1.3 only when the level is 25+, the duration is above 1, and the trigger is not
    /// early. For example, level 30 with Duration 3 and a non-early trigger gives 1.3.
    /// </summary>
    protected float GetDurationMultiplier(int duration, bool earlyProc)
    {
        if (Level < 25 || duration <= 1 || earlyProc)
        {
            return 1;
        }
        return 1.3f;
    }
    protected int GetModifiedCharges(int charges)
    {
        // At level 50+, charges drop by 20% and round down, so 10 becomes 8.
        if (Level >= 50)
        {
            return Mathf.FloorToInt(charges * 0.8f);
        }
        return charges;
    }
    protected bool GetAdditionnalEffectEnabled()
    {
        return Level >= 75;
    }
    protected bool GetEarlyTriggerEnabled()
    {
        return Level >= 100;
    }

}
