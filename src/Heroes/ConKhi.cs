/*
 * Base for the Con Khi hero variants: fixed timings, sound keys and attack placement, plus an
 * AnimateSpecial that plays the special sound and animation and runs the caller's effect after 0.8
 * seconds. GetAdditionalDuration and the level checks let subclasses lengthen effects and unlock
 * features by Level.
 */
using System.Collections;
using UnityEngine;

public abstract class ConKhi : Hero
{
    protected override float DeathDuration { get { return 1.5f; } }
    public override float RezDuration { get { return 1.125f; } }
    protected override string AttackSound { get { return "singe att"; } }
    protected override string DamagedSound { get { return "singe degats"; } }
    protected override string DeathSound { get { return "singe mort"; } }
    protected override string RezSound { get { return "singe rez"; } }
    protected override string SpecialSound { get { return "singe special"; } }
    protected override GameObject InstantiateAttack(Vector3 position)
    {
        GameObject attackGO = PrefabManager.Instantiate<GameObject>("Prefabs/Heroes/Con Khi Attack");
        attackGO.transform.position = position;
        // AttackColor is nullable, so a null value throws at this cast.
        attackGO.GetComponent<SpriteRenderer>().color = (Color)AttackColor;
        return attackGO;
    }

    protected override void Start()
    {
        base.Start();
        // These are set after base.Start, so they replace any values base.Start gives these
        // fields.
        initialAttackPosition = new Vector2(-3.96f, -0.36f);
        attackDuration = 1.52f;
    }
    protected IEnumerator AnimateSpecial(System.Action callback)
    {
        SoundEffectsManager.Current().Play(SpecialSound);
        animators.ForEach(a => a.SetTrigger("Special"));
        yield return new WaitForSeconds(0.8f);
        callback();
    }
    /// <summary>
    /// Example: level 30 adds 1, and level 50 or more adds 2.
    /// </summary>
    protected virtual int GetAdditionalDuration()
    {
        if(Level >= 50)
        {
            return 2;
        }
        if (Level >= 25)
        {
            return 1;
        }
        return 0;
    }
    protected bool IsAbove25()
    {
        return Level >= 25;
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
