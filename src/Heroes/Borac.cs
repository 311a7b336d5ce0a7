/*
 * Shared base for the Borac hero variants: it fixes their death and rez timing, sound keys and
 * attack placement, and gives subclasses helpers for their specials. AnimateSpecial plays the
 * special sound and animation, waits, then runs the effect the subclass passes in. FailedAttack
 * builds an attack that explodes without reaching a target. GetMultiplier and the level checks
 * read Level so that each variant can scale its special by level tier.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public abstract class Borac : Hero
{
    protected override float DeathDuration { get { return 1.375f; } }
    public override float RezDuration { get { return 0.84f; } }
    protected override string AttackSound { get { return "war att"; } }
    protected override string DamagedSound { get { return "war degats"; } }
    protected override string DeathSound { get { return "war mort"; } }
    protected override string RezSound { get { return "rez"; } }
    protected override string SpecialSound { get { return "war special"; } }

    protected override GameObject InstantiateAttack(Vector3 position)
    {
        GameObject attackGO = PrefabManager.Instantiate<GameObject>("Prefabs/Heroes/Borac Attack");
        attackGO.transform.position = position;
        // The prefab needs a child named Energy with a SpriteRenderer; AttackColor is nullable, so
        // a null value throws at this cast.
        attackGO.transform.Find("Energy").gameObject.GetComponent<SpriteRenderer>().color = (Color)AttackColor;
        return attackGO;
    }

    protected override void Start()
    {
        base.Start();
        // These are set after base.Start, so they replace any values base.Start gives these
        // fields.
        initialAttackPosition = new Vector2(-8.31f, 1.95f);
        attackDuration = 1f;
        attackPrepDuration = 0.77f;
    }
    protected IEnumerator AnimateSpecial(System.Action callback)
    {
        SoundEffectsManager.Current().Play(SpecialSound);
        animators.ForEach(a => a.SetTrigger("Special"));
        // The callback waits a fixed 1.7 seconds after the trigger, so the effect lands well after
        // the animation starts.
        yield return new WaitForSeconds(1.7f);
        callback();
    }
    public override void FailedAttack(Hero hero, System.Action callback = null)
    {
        StartCoroutine(AttackCoroutine(() =>
        {
            GameObject attackGO = InstantiateAttack(transform.position);
            // With no animator, the attack stays unparented at the hero's position; otherwise it
            // is attached at the preset offset and turned to match the first animator.
            if (animators?.Any() == true)
            {
                attackGO.transform.parent = transform;
                attackGO.transform.localPosition = initialAttackPosition;
                attackGO.transform.rotation = animators.First().transform.rotation;
            }
            DestroyWithExplosion(attackGO, true, 0.6f);
            callback?.Invoke();
        }));
    }
    /// <summary>
    /// Example: at level 60, not attacking the player and with the target dead, this gives 1.5;
    /// with the target alive it falls through to 1.3. Attacking the player always gives 1.
    /// </summary>
    protected virtual float GetMultiplier(bool attackPlayer, bool heroAlive)
    {
        if(Level >= 50 && !attackPlayer && !heroAlive)
        {
            return 1.5f;
        }
        if (Level >= 25 && !attackPlayer)
        {
            return 1.3f;
        }
        return 1;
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
