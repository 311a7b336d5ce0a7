/*
 * Manages a four-slot team of hero objects under this object, indexed by each hero's Line.
 * InitializeHeroes replaces placeholder children with heroes built from HeroData, and
 * GiveHeroesPower sends matched-cristal energy to heroes of the matching type. The selection
 * methods drive a hero swap: Player calls IsFirstHeroSelected, then SelectTargetHero while the
 * pointer moves, then TrySwitchHeroes on release. startHero and endHero hold the pending swap
 * between these calls, and EndSwitchHeroes clears them once the animation finishes. The hero and
 * transform arrays are cached and rebuilt from the children when needed.
 */
using System;
using System.Linq;
using UnityEngine;

public class HeroManager : MonoBehaviour
{
    /// <summary>
    /// Copies of the HeroData used to build each slot, filled by InitializeHeroes.
    /// </summary>
    public HeroData[] teamData;
    /// <summary>
    /// While true, TrySwitchHeroes swaps without spending an action; ResetHeroesPower sets it back
    /// to false.
    /// </summary>
    public bool isUnderUbiquity;

    private Transform[] _heroesTransforms;
    protected Hero[] _heroes;
    private CristalManager _cristalManager;
    private Player _player;
    public Hero[] Heroes
    {
        get
        {
            return _heroes;
        }
    }

    /// <summary>
    /// Hero picked first in a swap gesture; set by SelectFirstHero and cleared on cancel or after
    /// the swap.
    /// </summary>
    protected Hero startHero;
    /// <summary>
    /// Current swap target under the pointer, or null when the pointer is over no valid hero.
    /// </summary>
    protected Hero endHero;

    public CristalManager cristalManager
    {
        get
        {
            if (_cristalManager == null)
            {
                // Looked up from the owning Player's children rather than from this object's
                // children.
                _cristalManager = player.GetComponentInChildren<CristalManager>();
            }
            return _cristalManager;
        }
    }

    public Player player
    {
        get
        {
            if (_player == null)
            {
                _player = GetComponentInParent<Player>();
            }
            return _player;
        }
    }

    protected virtual void Start()
    {
    }

    public Transform[] GetheroesTransforms()
    {
        // Rebuilds when any cached transform was destroyed, because Unity's overloaded equality
        // makes destroyed objects compare equal to null; InitializeHeroes destroys placeholders
        // and writes the new transforms back into this array.
        if (_heroesTransforms == null || !_heroesTransforms.All(t => t != null))
        {
            _heroesTransforms = new Transform[4];
            foreach (var hero in GetComponentsInChildren<Hero>())
            {
                // Line is used as the slot index, so every child hero needs a Line from 0 to 3,
                // and no two heroes may share one.
                _heroesTransforms[hero.Line] = hero.transform;
            }
        }
        return _heroesTransforms;
    }

    public Hero[] Getheroes()
    {
        if (_heroes == null)
        {
            RebindHeroes();
        }
        return _heroes;
    }

    public void RebindHeroes()
    {
        // Always four slots; a slot with no matching hero child stays null.
        _heroes = new Hero[4];
        foreach (var hero in GetComponentsInChildren<Hero>())
        {
            _heroes[hero.Line] = hero;
        }
    }

    public virtual void InitializeHeroes(ref HeroData[] selectedHeroes)
    {
        if (selectedHeroes != null)
        {
            var transforms = GetheroesTransforms();
            var heroes = Getheroes();

            teamData = new HeroData[4];

            // Entry i of selectedHeroes becomes slot i, so at most four entries fit.
            for (int i = 0; i < selectedHeroes.Length; i++)
            {
                // Loads the prefab by hero name, then adds the hero behaviour type named by
                // PrefabName through reflection; GetComponent<Hero> finds that component, so the
                // named type must derive from Hero.
                var g = PrefabManager.Instantiate<GameObject>("Prefabs/Heroes/" + selectedHeroes[i].Name);
                g.AddComponent(Type.GetType(selectedHeroes[i].PrefabName));
                var heroObj = g.GetComponent<Hero>();
                heroObj.MaxHealth = selectedHeroes[i].MaxLife;
                // Null starting values fall back to full health, zero power and zero special
                // points.
                heroObj.Health = selectedHeroes[i].StartingHealth ?? heroObj.MaxHealth;
                heroObj.MaxPower = selectedHeroes[i].MaxPower;
                heroObj.rawPower = selectedHeroes[i].StartingPower ?? 0;
                heroObj.SpecialPoints = selectedHeroes[i].StartingSpecial ?? 0;
                heroObj.NormalMultiplier = selectedHeroes[i].Power;
                heroObj.NewTalents = selectedHeroes[i].NewTalents;
                heroObj.Level = selectedHeroes[i].Level;
                heroObj.transform.parent = gameObject.transform;
                // Takes the placeholder's position and rotation before the placeholder is
                // destroyed.
                heroObj.transform.position = transforms[i].position;
                heroObj.transform.localRotation = transforms[i].localRotation;
                heroObj.Type = GetTypeFromCristalPrefab(selectedHeroes[i].CristalPrefabName);
                heroObj.Line = i;
                Destroy(transforms[i].gameObject);
                // Writing into the arrays returned above updates the cached _heroes and
                // _heroesTransforms directly.
                heroes[i] = heroObj;
                transforms[i] = heroObj.transform;
                teamData[i] = selectedHeroes[i].Clone();
            }
        }
    }

    private GameManager.TYPE GetTypeFromCristalPrefab(string cristalPrefabName)
    {
        // Unknown or null names fall through to Green, the same as GreenCristal.
        switch (cristalPrefabName)
        {
            case "PurpleCristal":
                return GameManager.TYPE.Purple;
            case "YellowCristal":
                return GameManager.TYPE.Yellow;
            case "BlueCristal":
                return GameManager.TYPE.Blue;
            case "RedCristal":
                return GameManager.TYPE.Red;
            case "GreenCristal":
            default:
                return GameManager.TYPE.Green;
        }
    }

    public void ResetHeroesPower()
    {
        isUnderUbiquity = false;
        for (int i = 0; i < Getheroes().Length; i++)
        {
            Getheroes()[i].ResetPower();
        }
    }

    public void GiveHeroesPower(GameManager.TYPE type, float power, int weight, GravityManager cristalEnergy, float health, float damage)
    {
        bool foundHero = false;
        foreach (var hero in Getheroes())
        {
            // A hero qualifies when its type matches and it is alive, or when it is dead but
            // carries a MistriBlueDrone proc with a positive Debuff.
            if (hero.Type == type && !(hero.Health <= 0 && !hero.cristalProcs.Any(p => p.Name == "MistriBlueDrone" && p.Debuff > 0)))
            {
                foundHero = true;
                // Each qualifying hero gets its own energy flight, and the power is applied only
                // when that flight's callback runs.
                cristalEnergy.MoveTo(hero.gameObject, () =>
                {
                    if (damage > 0)
                    {
                        var explosion = PrefabManager.Instantiate<GameObject>("Prefabs/Effects/Explosion3");
                        explosion.transform.position = hero.transform.position;
                        Destroy(explosion, 0.533f);
                    }

                    hero.AddPower(power, health, damage);
                    if (hero.Type == type)
                    {
                        // Special points grow with match size: weight 3 gives 0 and weight 5 gives
                        // 2.
                        hero.AddSpecialPoints(weight - 3);
                    }
                });
            }
        }
        // When no hero of the type can take the energy, one random living hero receives the power
        // but no special points.
        if (!foundHero)
        {
            var randomHero = GetRandomAliveHero();
            cristalEnergy.MoveTo(randomHero.gameObject, () =>
            {
                if (damage > 0)
                {
                    var explosion = PrefabManager.Instantiate<GameObject>("Prefabs/Effects/Explosion3");
                    explosion.transform.position = randomHero.transform.position;
                    Destroy(explosion, 0.533f);
                }

                randomHero.AddPower(power, health, damage);
            });
        }
    }

    public Hero GetNextHero(int i)
    {
        // Returns the next slot; for the last slot it returns the one before, so with four heroes
        // i=3 gives slot 2.
        if (i < Getheroes().Length - 1)
        {
            return Getheroes()[i + 1];
        }
        else
        {
            return Getheroes()[i - 1];
        }
    }

    public Hero GetPreviousHero(int i)
    {
        // With four slots, i=0 gives slot 2, i=3 gives slot 1, and i=1 or i=2 give i-1.
        if (i == 0)
        {
            return Getheroes()[2];
        }
        else if (i == Getheroes().Length - 1)
        {
            return Getheroes()[i - 2];
        }
        else
        {
            return Getheroes()[i - 1];
        }
    }

    private Hero GetRandomAliveHero()
    {
        // Only heroes with positive Health are candidates.
        var heroes = Getheroes().Where(h => h.Health > 0).ToList();
        return heroes[GameManager.Random.Next(0, heroes.Count)];
    }

    public bool IsFirstHeroSelected(Vector3? position)
    {
        // Selection needs an action left and a pointer position; a raycast with a zero direction
        // returns the collider under that world point.
        if (player.actionsLeft > 0 && position != null)
        {
            var hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(position.Value), Vector2.zero);
            if (hit.collider != null)
            {
                var parentHero = hit.collider.gameObject.GetComponentInParent<Hero>();
                // Rejects heroes that belong to another HeroManager, such as the opposing team.
                if (parentHero != null && parentHero.GetComponentInParent<HeroManager>() == this)
                {
                    return SelectFirstHero(parentHero);
                }
            }
        }

        return false;
    }

    public virtual bool SelectFirstHero(int i)
    {
        return SelectFirstHero(Getheroes()[i]);
    }

    protected virtual bool SelectFirstHero(Hero hero)
    {
        startHero = hero;
        startHero.Select();
        return true;
    }

    public void SelectTargetHero(Vector3 position)
    {
        var hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(position), Vector2.zero);
        if (hit.collider != null)
        {
            var potentialNewEndHero = hit.collider.gameObject.GetComponentInParent<Hero>();
            if (potentialNewEndHero != null && potentialNewEndHero != startHero && potentialNewEndHero.GetComponentInParent<HeroManager>() == this)
            {
                // Moving onto a different hero drops the old target before selecting the new one;
                // staying on the same target does nothing.
                if (endHero != null && potentialNewEndHero != endHero)
                {
                    endHero.Unselect();
                    endHero = null;
                }
                if (potentialNewEndHero != endHero)
                {
                    SelectTargetHero(potentialNewEndHero);
                }
                return;
            }
        }
        // A pointer over empty space or an invalid hero clears the target, so releasing there
        // cancels the swap.
        if (endHero != null)
        {
            endHero.Unselect();
            endHero = null;
        }
    }

    public virtual void SelectTargetHero(int i)
    {
        SelectTargetHero(Getheroes()[i]);
    }

    protected virtual void SelectTargetHero(Hero hero)
    {
        endHero = hero;
        endHero.Select();
    }

    public void TrySwitchHeroes()
    {
        if (endHero != null)
        {
            if (!isUnderUbiquity)
            {
                // Spends an action, which also adds time to the timer, unless the team is under
                // ubiquity.
                player.ConsumeAction();
            }
            SwitchHeroes();
        }
        else
        {
            // With no target, the start hero is released and the player returns to Ready
            // immediately.
            CancelHeroSwitch();
        }
    }

    protected virtual void CancelHeroSwitch()
    {
        startHero.Unselect();
        startHero = null;
        player.state = Player.STATE.Ready;
    }

    protected virtual void SwitchHeroes()
    {
        // Both heroes animate toward each other; only the second call carries the completion
        // callback, so EndSwitchHeroes runs once.
        startHero.Switch(endHero, null);
        endHero.Switch(startHero, EndSwitchHeroes);
    }

    private void EndSwitchHeroes()
    {
        var startLine = startHero.Line;
        Getheroes()[startLine] = endHero;
        Getheroes()[endHero.Line] = startHero;
        startHero.Line = endHero.Line;
        endHero.Line = startLine;
        startHero.Unselect();
        endHero.Unselect();
        startHero = null;
        endHero = null;
        // Sets the player back to Ready; the player's state stays Busy for the whole swap
        // animation.
        player.ShowRemainingActions();
    }
}
