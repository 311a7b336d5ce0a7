/*
 * Shared base for the priestess heroes: it sets their sounds, death and resurrection timings and
 * attack timing. It also gives subclasses a special animation helper, a heal multiplier based on
 * level and health, and level checks at 75 and 100.
 */
using System.Collections;
using UnityEngine;

public abstract class Kahina : Hero
{
    protected float effectDuration = 1.7f;

    protected override float DeathDuration { get { return 1.375f; } }
    public override float RezDuration{get{return 0.84f;}}
    protected override string AttackSound {get{return "pretresse att";}}
    protected override string DamagedSound {get{return "pretresse degats";}}
    protected override string DeathSound {get{return "pretresse mort";}}
    protected override string RezSound {get{return "rez";}}
    protected override string SpecialSound {get{return "pretresse special";}}

    protected override GameObject InstantiateAttack(Vector3 position)
    {
        var attackGO = PrefabManager.Instantiate<GameObject>("Prefabs/Heroes/Kahina Attack");
        attackGO.transform.position = position;
        attackGO.GetComponent<SpriteRenderer>().color = AttackColor.Value;
        return attackGO;
    }
    protected override void Start()
    {
        base.Start();
        // These are set after base.Start, so the fixed attack timings replace the values the
        // object came with.
        initialAttackPosition = new Vector2(-4.96725f, -1.460044f);
        attackDuration = 1.1f;
        attackPrepDuration = 0.42f;
    }
    protected IEnumerator AnimateSpecial(System.Action callback)
    {
        SoundEffectsManager.Current().Play(SpecialSound);

        // Unlike the base attack, the Special trigger goes to every animator, including inactive
        // ones, and callback runs one second later.
        animators.ForEach(a =>
        {
            a.SetTrigger("Special");
        });

        yield return new WaitForSeconds(1);
        callback();
    }

    protected virtual float GetHealthMultiplier()
    {
        // Level 50+ at 90% health or more gives 1.5, level 25+ at 50% or more gives 1.3, and
        // anything else gives 1: level 60 at 60% health gets 1.3.
        if (Level >= 50 && Health >= 0.9f * MaxHealth)
        {
            return 1.5f;
        }
        else if (Level >= 25 && Health >= 0.5f * MaxHealth)
        {
            return 1.3f;
        }
        return 1f;
    }

    protected bool IsAbove75()
    {
        return Level >= 75;
    }

    protected bool IsAbove100()
    {
        return Level >= 100;
    }
}
