/*
 * Base for the Namu heroes. It sets the attack prefab and timings, counts turns through ResetPower
 * and revives a dead hero of level 100 or more once. It also gives subclasses a special-animation
 * wrapper and multipliers that depend on level and turn count.
 */
using System.Collections;
using UnityEngine;

public class Namu : Hero
{
    /// <summary>
    /// Guards the one-time revive in ResetPower.
    /// </summary>
    private bool _hasBeenResurrected = false;
    protected override float DeathDuration => 3f;

    public float healingDuration = default;
    /// <summary>
    /// Incremented on every ResetPower call and compared in GetMultiplier.
    /// </summary>
    protected int _turns = 0;
    protected override string AttackSound => "arbre att";
    protected override string DamagedSound => "arbre degats";
    protected override string DeathSound => "arbre mort";
    protected override string RezSound => "arbre rez";
    protected override string SpecialSound => "arbre special";
    public override float RezDuration => 1.25f;

    protected override GameObject InstantiateAttack(Vector3 position)
    {
        GameObject attack = PrefabManager.Instantiate("Prefabs/Heroes/Ttalgi Namu Attack");
        attack.transform.position = position;
        attack.GetComponentInChildren<SpriteRenderer>().color = AttackColor.Value;
        return attack;
    }

    protected override void Start()
    {
        base.Start();
        this.initialAttackPosition = new Vector2(-4.60458f, -0.5014889f);
        this.attackDuration = 0.72f;
        this.attackPrepDuration = 0.83f;
    }
    public override void ResetPower()
    {
        _turns++;
        if (Health <= 0 && Level >= 100 && _hasBeenResurrected == false)
        {
            // A heal of 1 brings the hero back; the flag set next stops this from happening a
            // second time.
            Heal(1f, false);
            _hasBeenResurrected = true;
        }
        base.ResetPower();
    }
#pragma warning disable IDE1006 // Styles d'affectation de noms
    protected IEnumerator AnimateSpecial(System.Action callback)
#pragma warning restore IDE1006 // Styles d'affectation de noms
    {
        SoundEffectsManager.Current().Play(SpecialSound);
        animators.ForEach(a => a.SetTrigger("Special"));
        // The callback runs 0.84 s after the Special trigger is set on every animator.
        yield return new WaitForSeconds(0.84f);
        callback();
    }
    protected virtual float GetMultiplier()
    {
        // Tested highest tier first: Level 60 with _turns 7 gives 2, while Level 30 with _turns 7
        // gives 1.5 because its level is below 50.
        if (Level >= 50 && _turns > 6)
        {
            return 2;
        }
        if (Level >= 25 && _turns > 3)
        {
            return 1.5f;
        }
        return 1;
    }
    protected bool IsAbove75()
    {
        // True from level 75 upward, 75 included.
        return Level >= 75;
    }
}
