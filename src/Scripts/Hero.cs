/*
 * Drives one combat unit: it holds health, power and special points, shows them on screen, and
 * plays attack, damage, heal, death and resurrection sequences through its child animators and
 * timed coroutines. Power grows through AddPower, is boosted by special points and capped by
 * MaxPower, and ResetPower clears it and ages the timed procs each round. An attack runs
 * AttackCoroutine and applies damage to the target hero or its player after an animation delay. It
 * then goes through TryLaunchSpecial, where subclasses may run a special, and finishes by raising
 * OnAttackOver. State changes set _hasChanged so OnGUI redraws the power text, life bar and
 * effects once, and Start must run first because it caches the children the other methods use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Hero : MonoBehaviour
{
    /// <summary>
    /// Animator parameter names are hashed once per instance, so triggers and bools are set by
    /// integer id instead of by string.
    /// </summary>
    int _deadHash = Animator.StringToHash("Dead");
    int _damagedHash = Animator.StringToHash("Damaged");
    int _attackHash = Animator.StringToHash("Attack");
    int _successHash = Animator.StringToHash("Success");
    int _failedHash = Animator.StringToHash("Failed");
    int _dragonHash = Animator.StringToHash("Dragon");


    public int MaxHealth,Line, Level, SpecialPoints;
    public float Health;
    public float SpecialMultiplier = .5f;
    public GameManager.TYPE Type;
    public string HeroClass;
    /// <summary>
    /// A shield is active while the remaining turn count is positive; Damage and ResetPower both
    /// consume it.
    /// </summary>
    public bool IsShielded { get { return shieldDuration > 0; } }
    public int Power
    {
        get
        {
            // Scales rawPower by one plus half a point per special point (with the default
            // SpecialMultiplier), rounds up, then clamps to 0..MaxPower. Example: rawPower 10 with
            // 2 special points gives ceil(10 × 2) = 20, capped if MaxPower is lower; with 1 point
            // it gives 15.
            return (int)Math.Max(0d, Math.Min(MaxPower, Math.Ceiling(rawPower * (1f + SpecialPoints * SpecialMultiplier))));
        }
    }
    public Hero AttackTarget;
    public GameObject attackPrefab, specialPrefab;
    public BarManager lifeManager;
    public int[] NewTalents;
    public ProcList<Hero> cristalProcs = new ProcList<Hero>();
    public ProcList<Hero> heroProcs = new ProcList<Hero>();


    /// <summary>
    /// Raised when the attack sequence, including any special, has finished; the sender is this
    /// hero and the event args are null.
    /// </summary>
    public event EventHandler OnAttackOver;



    public Vector3 initialAttackPosition;

    public float LastDamage, rawPower, NormalMultiplier, MaxPower, MaxPowerBonus;
    public int shieldDuration;
    MoveManager moveManager;
    public TextMesh powerTextMesh;
    /// <summary>
    /// AttackCoroutine waits tempAttackPrepDuration, not attackPrepDuration, before the attack
    /// animation; attackDuration is the wait between the Attack trigger and the hit callback.
    /// </summary>
    public float attackPrepDuration, tempAttackPrepDuration, attackDuration;
    protected virtual float DeathDuration { get { return 1.5f; } }
    public float attackXPosition, specialDuration;
    public List<Animator> animators;
    /// <summary>
    /// Dirty flag read and cleared by OnGUI; it must be set after any change that affects the
    /// displayed power, health or effects.
    /// </summary>
    protected bool _hasChanged;
    protected virtual Color? AttackColor { get { return null; } }
    protected virtual Color? HeroColor { get { return null; } }
    public GameObject maxPowerEffect;
    GameObject healEffect;
    public bool CanLaunchSpecial = true;
    public virtual float RezDuration {get{return 0;}}
    protected Player _player;
    GameObject _ghost;
    Coroutine _ghostCoroutine;

    Animator _attackAnimator;
    SpriteRenderer _explosionSR;
    GameObject _switchAudio;

    protected virtual string AttackSound { get { return null; } }
    protected virtual string DamagedSound { get { return null; } }
    protected virtual string DeathSound { get { return null; } }
    protected virtual string RezSound { get { return null; } }
    protected virtual string SpecialSound { get { return null; } }

    protected virtual void Start()
    {
        // Caches the components and child objects the rest of the class relies on; "Power" and
        // "Character" must exist, while the children looked up with ?. may be absent and then stay
        // null.
        moveManager = GetComponent<MoveManager>();
        lifeManager = transform.GetComponentInChildren<BarManager>();
        lifeManager.maxValue = MaxHealth;
        lifeManager.value = Health;
        animators = GetComponentsInChildren<Animator>(true).ToList();
        powerTextMesh = transform.Find("Power").GetComponentInChildren<TextMesh>();
        _attackAnimator = transform.Find("Attack")?.GetComponent<Animator>();
        maxPowerEffect = transform.Find("HeroMaxEffect")?.gameObject;
        healEffect = transform.Find("HeroHealEffect")?.gameObject;
        _player = GetComponentInParent<Player>();
        _ghost = transform.Find("Character").Find("ghost")?.gameObject;
        _switchAudio = transform.Find("SwitchAudio")?.gameObject;

        // With a hero color, sprites under Character and Power whose parent name contains "gris"
        // are tinted, as is the max-power effect, which must then exist; the projectile gets
        // AttackColor only when both colors are set.
        if (HeroColor != null)
        {
            maxPowerEffect.GetComponentInChildren<SpriteRenderer>().color = HeroColor.Value;
            foreach (SpriteRenderer sr in transform.Find("Character").GetComponentsInChildren<SpriteRenderer>(true))
            {
                if (sr.transform.parent.name.Contains("gris"))
                {
                    sr.color = HeroColor.Value;
                }
            }

            foreach (SpriteRenderer sr in transform.Find("Power").GetComponentsInChildren<SpriteRenderer>(true))
            {
                if (sr.transform.parent.name.Contains("gris"))
                {
                    sr.color = HeroColor.Value;
                }
            }
            var projectileRenderer = GameObjectExtensions.FindChildRecursively(transform, "Projectile")?.GetComponentInChildren<SpriteRenderer>();
            if (projectileRenderer != null)
            {
                if (AttackColor != null)
                {
                    projectileRenderer.color = AttackColor.Value;
                }
            }
        }

        // Enables the single explosion child that matches this hero's type and keeps its renderer,
        // so attacks can clear its sprite afterwards.
        if (_attackAnimator != null)
        {
            var explosion = _attackAnimator.transform.Find("Parent").Find("Explosions").Find(GetExplosionName()).gameObject;
            explosion.SetActive(true);
            _explosionSR = explosion.GetComponentInChildren<SpriteRenderer>();
        }
        RotateElements();

        // Forces the first OnGUI pass to draw the initial values.
        _hasChanged = true;
    }

    void OnGUI()
    {
        // Redraws only when something changed; the power text and life bar are hidden while the
        // hero is dead.
        if (_hasChanged)
        {
            _hasChanged = false;
            powerTextMesh.text = Globals.GetValueString(Power, false);
            powerTextMesh.transform.parent.gameObject.SetActive(Health > 0);
            lifeManager.value = Health;
            lifeManager.gameObject.SetActive(Health > 0);
            lifeManager.value = Health;
            

            if (maxPowerEffect != null)
            {
                // The max-power effect shows once the clamped Power has reached MaxPower.
                maxPowerEffect.SetActive((Power >= MaxPower));
            }
            // The power text color follows the special point count: 1 is yellow, 2 is red, and any
            // other count is white.
            switch (SpecialPoints)
            {
                case 1:
                    powerTextMesh.color = Color.yellow;
                    break;
                case 2:
                    powerTextMesh.color = Color.red;
                    break;
                default:
                    powerTextMesh.color = Color.white;
                    break;
            }
        }
    }
    public virtual void ResetPower()
    {
        // Special points are cleared before Power is read, so the carried-over value uses rawPower
        // with no special boost: with talent 3, rawPower 40 and MaxPower 100 leave ceil(40) × 0.15
        // = 6.
        SpecialPoints = 0;
        if (NewTalents[3] > 0)
        {
            rawPower = Power * 0.15f;

        }
        else
        {
            rawPower = 0;
        }

        // Every hero and cristal proc loses one turn, and those that reach exactly zero are
        // removed.
        foreach (Proc<Hero> proc in cristalProcs.Union(heroProcs))
        {
            proc.Duration--;
        }
        heroProcs.RemoveAll((p) => p.Duration == 0,this);
        cristalProcs.RemoveAll((p) => p.Duration == 0,this);

        // The shield counter drops each round, and the shield object is destroyed on the round the
        // counter reaches zero.
        shieldDuration--;
        if (shieldDuration == 0)
        {
           Destroy( transform.Find("NamuBlueShield").gameObject);
        }
        // A temporary max-power bonus lasts one round and is taken back here.
        if (MaxPowerBonus>0)
        {
            MaxPower -= MaxPowerBonus;
            MaxPowerBonus = 0;
        }
        _hasChanged = true;
    }
    public void AddSpecialPoints(int points)
    {
        // Special points only rise and are capped at 2: with 1 point, a call with 3 gives 2, and a
        // call with a value not above the current count changes nothing.
        if (SpecialPoints < points)
        {
            SpecialPoints = Math.Min(points, 2);
        }
        _hasChanged = true;
    }
    public void AddPower(float power, float health = 0, float damage = 0)
    {
        SoundEffectsManager.Current().Play("bouboules absobtion");
        // A positive damage argument replaces healing, so the talent heal is skipped on a damaging
        // absorption.
        rawPower += power;
        if (damage > 0)
        {
            Damage(Mathf.Ceil(damage));
        }
        else if (Health > 0)
        {
            // Heals 1% of MaxHealth per level of talent 1 plus the extra health, rounded:
            // MaxHealth 200, talent level 2 and health 3 heal round(4 + 3) = 7. Dead heroes are
            // not healed here.
            if (NewTalents[1] > 0 || health > 0)
            {
                    Heal(Mathf.Round(MaxHealth * .01f * NewTalents[1] + health),false);
            }
        }
        // Each cristal proc callback runs after the power and health changes, with this hero as
        // its argument; null entries and null callbacks are skipped.
        for (int i = 0; i < cristalProcs.Count; i++)
        {
            var cristalProc = cristalProcs[i];
            cristalProc?.CallBack?.Invoke(this);
            
        }
        _hasChanged = true;
    }
    public virtual void Damage(float amount)
    {
        // A dead hero takes no further damage.
        if (Health <= 0)
        {
            return;
        }
        // An active shield absorbs the whole hit and is used up; the floating text then shows
        // zero.
        if (IsShielded)
        {
            Destroy(transform.Find("NamuBlueShield").gameObject);

            shieldDuration = 0;
            amount = 0;

        }
        // A floating damage text drifts one unit down and is destroyed when its move completes.
        var damageTextGO = PrefabManager.Instantiate<GameObject>("Prefabs/Heroes/DamageText");
        damageTextGO.transform.position = transform.position;
        foreach (var txt in damageTextGO.GetComponentsInChildren<TextMesh>())
        {
            txt.text = "-" + amount;
        }
        Vector3 end = transform.position + Vector3.down;
        damageTextGO.GetComponent<MoveManager>().Move(end, () =>
        {
            Destroy(damageTextGO);
        }, null, false);

        // LastDamage keeps the full hit even when it exceeds the remaining health;
        // DestroyWithExplosion sizes its effect from this value.
        LastDamage = amount;
        Health = Math.Max(Health - amount, 0);
        if (Health > 0)
        {
            SoundEffectsManager.Current().Play(DamagedSound);
            animators?.Where(a => a.gameObject.activeSelf)?.ToList().ForEach(a => a.SetTrigger(_damagedHash));

        }
        else
        {
            // On death, talent 6 gives the owning player an extra action, and power and special
            // points drop to zero.
            if (NewTalents[6] > 0)
            {
                _player.BonusActions++;
            }
            rawPower = 0;
            SpecialPoints = 0;
            SoundEffectsManager.Current().Play(DeathSound);
            animators?.Where(a => a.gameObject.activeSelf)?.ToList().ForEach(a => a.SetBool(_deadHash, true));

            // The ghost appears after the death animation; Heal stops this coroutine if the hero
            // is revived before then.
            _ghostCoroutine = StartCoroutine(DisplayGhost());
            // After the death animation, all cristal procs are dropped, and the only hero procs
            // kept are MistriBlueDrone procs whose Debuff is nonzero.
            this.ExecuteAfter(() => {
                heroProcs.RemoveAll(x => x.Name != "MistriBlueDrone" || x.Debuff==0,this);
                cristalProcs.RemoveAll(x => true, this);
            }, DeathDuration);
        }
        _hasChanged = true;
    }

    IEnumerator DisplayGhost()
    {
        yield return new WaitForSeconds(DeathDuration);
        SoundEffectsManager.Current().Play("fantome apparition");

        _ghost?.SetActive(true);
    }

    public virtual void Heal(float amount, bool displayHealingEffect = false)
    {
        // The ConKhiPurplePoison2 proc halves healing before the cap to missing health is applied.
        var poisonProc = heroProcs.FirstOrDefault(p => p.Name == "ConKhiPurplePoison2");
        if (poisonProc != null)
        {
            amount = amount * 0.5f;
        }

        amount = Math.Min(MaxHealth - Health, amount);

        // A MistriPurpleDrone Debuff reshapes the heal. If it is negative, a heal below 1.3 ×
        // |Debuff| turns into damage of 30% of the heal and uses up part of the Debuff: Debuff −10
        // and heal 8 deal round(2.4) = 2 and leave Debuff −2, while a heal of 20 becomes 20 − 13 =
        // 7 and the drone is removed. If it is positive, the Debuff absorbs healing: Debuff 5 and
        // heal 3 leave Debuff 2 and heal 0, while a heal of 8 becomes 3 and the drone is removed.
        var drone = heroProcs.FirstOrDefault(p => p.Name == "MistriPurpleDrone");
        if (drone!=null)
        {
            if (drone.Debuff<0)
            {
                if (amount < -1.3f*drone.Debuff)
                {
                    Damage(Mathf.Round(0.3f*amount));
                    drone.Debuff += amount;
                    return;
                }
                else
                {
                    amount += 1.3f* drone.Debuff;
                    drone.Debuff = 0;
                    heroProcs.RemoveAll(p=> p==drone,this);

                }
            }
            else
            {
                if (amount<drone.Debuff)
                {
                    drone.Debuff -= amount;
                    amount = 0;
                }
                else
                {
                    amount -= drone.Debuff;
                    drone.Debuff = 0;
                    heroProcs.RemoveAll(p => p == drone, this);
                }
            }
        }

        amount = Mathf.Round(amount);

        if (displayHealingEffect)
        {
            StartCoroutine(DisplayHealingEffect());
        }


        // A floating heal text rises one unit and is destroyed when its move completes; it is
        // shown even for a zero heal.
        var healTextGO = PrefabManager.Instantiate<GameObject>("Prefabs/Heroes/HealText");
        healTextGO.transform.position = transform.position;
        foreach (var txt in healTextGO.GetComponentsInChildren<TextMesh>())
        {
            txt.text = "+" + amount;
        }
        Vector3 end = transform.position + Vector3.up;
        healTextGO.GetComponent<MoveManager>().Move(end, () =>
        {
            Destroy(healTextGO);
        }, null, false);

        // Health at or below zero before the heal marks a resurrection, which plays RezSound. Any
        // heal that leaves Health positive stops a pending ghost, clears the Dead flag and hides
        // the ghost after 0.9 seconds.
        bool resurrect = Health <= 0;
        Health += amount;
        if (Health > 0)
        {
            if (_ghostCoroutine != null)
            {
                StopCoroutine(_ghostCoroutine);
            }
            if (resurrect)
            {
                SoundEffectsManager.Current().Play(RezSound);
            }
            animators?.Where(a => a.gameObject.activeSelf)?.ToList().ForEach(a => a.SetBool(_deadHash, false));
            StartCoroutine(HideGhost());
        }
        _hasChanged = true;
    }

    IEnumerator DisplayHealingEffect()
    {
        // Shows the heal effect for 1.067 seconds and needs the HeroHealEffect child found in
        // Start.
        healEffect.SetActive(true);
        yield return new WaitForSeconds(1.067f);
        healEffect.SetActive(false);
    }

    IEnumerator HideGhost()
    {
        yield return new WaitForSeconds(0.9f);
        _ghost?.SetActive(false);
    }
    public void Switch(Hero hero, Action nextAction = null)
    {
        // Moves this hero to the other hero's position and runs nextAction when the move finishes;
        // the switch sound object stays active until Unselect.
        _switchAudio?.SetActive(true);
        moveManager.Move(hero.transform.position, nextAction, null, false);
    }
    public virtual void FailedAttack(Hero hero, Action callback = null)
    {
        // After the shared attack lead-in, plays the failed hit on the attack animator, runs
        // callback one second later and clears the explosion sprite after three seconds. The
        // target takes no damage, and OnAttackOver is not raised on this path.
        StartCoroutine(AttackCoroutine(() => {
            _attackAnimator.SetTrigger(_failedHash);
            if(callback != null)
            {
                this.ExecuteAfter(callback, 1);
            }
            this.ExecuteAfter(() => _explosionSR.sprite = null, 3);


        }));
    }
    public virtual void Attack(Hero hero, bool attackPlayer = false)
    {
        // Talent 5 adds 10% before rounding, and against another hero that hero's Power is
        // subtracted: Power 20 with the talent gives 22, and a target of Power 15 leaves 7. The
        // result can be zero or negative when the target is stronger.
        double multiplier = NewTalents[5] > 0 ? 1.1 : 1;
        int damage = (int)Math.Round(this.Power * multiplier);
      
        if (!attackPlayer)
        {
            damage -= hero.Power;
        }
        Attack(damage, hero, attackPlayer);
    }
    protected virtual void Attack(float amount, Hero hero, bool attackPlayer)
    {
        // At the start of the sequence, the damage is recorded in the last game's history under
        // this hero's type, but only for heroes of the GameManager's first player.
        if (_player != null && _player == GetComponentInParent<GameManager>().
            Player1)
        {
            GameHistory.LastGame.DamageDone[(int)Type] += amount;
        }
        // A player hit plays the dragon animation and waits 0.95 s before applying damage, while a
        // hero hit waits 0.67 s. Damage goes to the target's player or to the target hero, and
        // only after that does the special or the end of the attack follow.
        StartCoroutine(AttackCoroutine(() =>
        {
            float delay;
            if (attackPlayer)
            {
                _attackAnimator.SetTrigger(_dragonHash);
                delay = .95f;
            }
            else
            {
                _attackAnimator.SetTrigger(_successHash);
                delay = .67f;
            }
            this.ExecuteAfter(() =>
            {
                if (attackPlayer)
                {
                    hero._player.Damage(amount);
                }
                else
                {
                    hero.Damage(amount);
                }
                TryLaunchSpecial(attackPlayer, hero);
            }, delay);
            this.ExecuteAfter(() => _explosionSR.sprite = null, 3);
        }));
        
    }
    protected virtual IEnumerator AttackCoroutine(Action callBack)
    {
        // The order is: wait for the prep time, play the sound, fire Attack on every active
        // animator, wait attackDuration, then run the callback that resolves the hit.
        yield return new WaitForSeconds(tempAttackPrepDuration);
        SoundEffectsManager.Current().Play(AttackSound);
        foreach (var animator in animators)
        {
            if (animator.gameObject.activeSelf)
            {
                animator.SetTrigger(_attackHash);
            }
        }


        yield return (new WaitForSeconds(attackDuration));

        callBack();
    }
    public void Select()
    {
        SoundEffectsManager.Current().Play("perso selection");
        // Selection scales the hero and its ghost up by 1.2, and Unselect divides by the same
        // factor, so calls must be paired to keep the original size.
        transform.localScale *= 1.2f;
        if (_ghost != null) _ghost.transform.localScale *= 1.2f;
    }
    public void Unselect()
    {
        _switchAudio?.SetActive(false);
        transform.localScale /= 1.2f;
        if (_ghost != null) _ghost.transform.localScale /= 1.2f;
    }
    protected void TryLaunchSpecial(bool attackPlayer, Hero hero)
    {
        // A special runs only when the hero has special points and CanLaunchSpecial is set;
        // otherwise the attack ends after EndsAttack's delay.
        if (SpecialPoints > 0 && CanLaunchSpecial)
        {
            ExecuteFirstSpecial(attackPlayer, hero);
        }else
        {
            StartCoroutine(EndsAttack());
        }
    }
    protected virtual void ExecuteFirstSpecial(bool attackPlayer, Hero hero)
    {
        // Heroes without a special simply finish the attack.
        StartCoroutine(EndsAttack());
    }
    protected IEnumerator EndsAttack()
    {
        yield return (new WaitForSeconds(0.75f));
        OnAttackOver?.Invoke(this, null);
    }

    public void RotateElements()
    {
        // The quaternion's y component is zero when the hero is not turned about y, which gives
        // +1, and nonzero otherwise, which gives −1; every descendant's local z is then forced to
        // that sign. Text meshes get the hero's own local rotation, which for a 180° turn about y
        // cancels out so the text is not mirrored.
        float zAxis = transform.localRotation.y==0 ? 1 : -1;
        RotateElements(gameObject, zAxis);
        powerTextMesh.transform.localRotation = transform.localRotation;
        foreach (var txtMesh in lifeManager.textMeshes)
        {
            txtMesh.transform.localRotation = transform.localRotation;
        }
    }

    protected void RotateElements(GameObject go, float zAxis)
    {
        // GetComponentInChildren<Transform> returns go's own transform, and enumerating a
        // Transform visits its direct children, so the recursion walks the whole hierarchy below
        // go.
        foreach (Transform trans in go.GetComponentInChildren<Transform>())
        {
            trans.localPosition = new Vector3(trans.localPosition.x, trans.localPosition.y, zAxis * Mathf.Abs(trans.localPosition.z));
            RotateElements(trans.gameObject, zAxis);
        }
    }
    protected virtual GameObject InstantiateAttack(Vector3 position)
    {
        return Instantiate(attackPrefab, position,Quaternion.identity);
    }
    

    protected string GetExplosionName()
    {
        // Maps the hero type to an explosion name that is used both for the child under the attack
        // animator and for the effect prefab path; any other type gets Explosion1.
        switch(Type)
        {
            case GameManager.TYPE.Purple:
                return "Explosion5";
            case GameManager.TYPE.Yellow:
                return "Explosion4";
            case GameManager.TYPE.Green:
                return "Explosion3";
            case GameManager.TYPE.Blue:
                return "Explosion2";
            default:
                return "Explosion1";

        }
    }

    public void DestroyWithExplosion(GameObject source, bool destroySource = true, float? size = null)
    {
        DestroyWithExplosion(source, GetExplosionName(), destroySource, size);

    }
    public void DestroyWithExplosion(GameObject source, string explosionName, bool destroySource = true, float? size = null)
    {
        // Without an explicit size, the effect scales with the last hit relative to MaxHealth:
        // above two thirds gives 1, above one third gives 0.75, and anything lower gives 0.5.
        // Example: LastDamage 40 and MaxHealth 90 give 0.44, so the size is 0.75.
        if (size == null)
        {
            var ratio = LastDamage / MaxHealth;
            if (ratio > 0.666f)
            {
                size = 1;
            }
            else if (ratio > 0.333f)
            {
                size = .75f;
            }
            else
                size = .5f;
        }
        DestroyWithExplosionCoroutine(source ,size.Value, explosionName, destroySource);
    }

    public void DestroyWithExplosionCoroutine(GameObject source, float size, string explosionName, bool destroySource)
    {
        var explosion = PrefabManager.Instantiate<GameObject>($"Prefabs/Effects/{explosionName}");
        // The explosion uses the source's x and z but this hero's height, and it is destroyed
        // after 0.533 s; the source is destroyed at once when requested.
        explosion.transform.position = new Vector3(source.transform.position.x, transform.position.y, source.transform.position.z);
        explosion.transform.localScale = size * Vector3.one;
        if (destroySource)
        {
            Destroy(source);
        }
        Destroy(explosion, 0.533f);
    }
}
