/*
 * Holds one side's match state: health, dragon power, actions, timed procs and an input state
 * machine. Update polls the state every frame and switches any non-Busy state to Busy before its
 * handler runs. Each handler must therefore set the next state itself, or leave it Busy until an
 * asynchronous callback (cristal or hero swap, power, turn start) sets Ready. StartNewTurn grants
 * actions and expires procs; Initialize builds heroes and cristals and sets health; Damage, Heal
 * and AddPower clamp their values and refresh the life bar or power icon. UI pieces are found
 * under the Static Canvas by this object's name plus a suffix.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This class contains all methods that are different between AI and human player
/// </summary>
public class Player : MonoBehaviour
{
    /// <summary>
    /// None and Waiting share Busy's value, so any check for Busy also matches them.
    /// </summary>
    public enum STATE
    {
        Busy,
        Ready,
        MovingCristal,
        MovingHero,
        None = Busy, Waiting = Busy
    }

    public STATE state;
    public int actionsLeft;
    public float currentHealth;
    public int maxHealth;
    public float currentPower;
    public int maxPower;
    private Timer _timer;
    public string cameraAnimatorTrigger;
    public float dragonX;
    public BarManager lifeManager;
    public Transform powerIcon;
    public DragonPower dragonPower;
    public ProcList<Player> procs;
    /// <summary>
    /// When positive at turn start, it is reset to 0 and the timer gets a temporary maximum of 15.
    /// </summary>
    public int isPressured;
    public string displayName;
    private CristalManager _cristalManager;
    private HeroManager _heroManager;
    public Guid? NetworkId;
    protected TimerAlerter _timeAlerter; 
    private GameManager _gameManager;
    public Timer timer
    {
        get
        {
            if (_timer == null)
            {
                // Found by name on first use, then cached.
                _timer = GameObject.Find("Static Canvas").GetComponentInChildren<Timer>();
            }
            return _timer;
        }
    }
    /// <summary>
    /// True while any proc named NamuYellowShield is active; Damage consumes it.
    /// </summary>
    public bool isShielded { get { return procs.Any(p => p.Name == "NamuYellowShield"); } }
    public CristalManager cristalManager
    {
        get
        {
            if (_cristalManager == null)
            {
                _cristalManager = GetComponentInChildren<CristalManager>();
            }
            return _cristalManager;
        }
    }

    public HeroManager heroManager
    {
        get
        {
            if (_heroManager == null)
            {

                _heroManager = GetComponentInChildren<HeroManager>();
            }
            return _heroManager;
        }
    }

    public bool HasItem { get; set; }

    private int _centerHash = Animator.StringToHash("Center");
    private int _damagedHash = Animator.StringToHash("Damaged");

    void Awake()
    {
        _timeAlerter = GetComponentInChildren<TimerAlerter>();
        _gameManager = GetComponentInParent<GameManager>();
    }

    protected virtual void Start()
    {
        procs = new ProcList<Player>();
        state = STATE.Busy;
    }

    protected virtual void Update()
    {
        // The alert shows whenever fewer than 10 seconds remain, even while Busy.
        _timeAlerter.IsActive = timer.currentTimeLeft < 10;
        if (state == STATE.Busy) return;

        var oldState = state;
        // Set before dispatch so the handler runs once per state; a handler that starts an action
        // leaves it Busy until a callback sets Ready.
        state = STATE.Busy;

        switch (oldState)
        {
            case STATE.Ready:
                StartMoving();
                break;
            case STATE.MovingCristal:
                MovingCristals();
                break;
            case STATE.MovingHero:
                MovingHeroes();
                break;
        }
    }

    public void RemoveDrone()
    {
        var drone = transform.Find("YellowDrone");
        if (drone != null)
        {
            Destroy(drone.gameObject);
        }
    }

    public virtual void StartNewTurn(int actions)
    {
        state = STATE.Busy;
        // Bonus actions count for this turn only and are then zeroed.
        actionsLeft = actions + BonusActions;
        timer.actionLeft = actionsLeft;
        BonusActions = 0;
        UpdatePowerIcon();
        // Each proc loses one turn; expired procs get their Removed callback here and are dropped
        // in a separate pass after the loop.
        foreach (var proc in procs)
        {
            proc.Duration -= 1;
            if (proc.Duration <= 0)
            {
                proc.Removed?.Invoke(this);
            }
        }
        procs.RemoveAll(p => p.Duration <= 0);
        cristalManager.GetComponent<Animator>().SetTrigger(cameraAnimatorTrigger);
        Camera.main.GetComponent<Animator>().SetTrigger(cameraAnimatorTrigger);
        // After a delay of 1, holes on the board are filled, and input reopens only when the fill
        // completes.
        this.ExecuteAfter(() => {
            cristalManager.FillHoles(() => {
                state = STATE.Ready;
            });
            if(isPressured > 0)
            {
                isPressured = 0;
                timer.SetTempMaxTime(15);
            }
        }, 1);
    }

    public virtual void Initialize()
    {
        // initialize the heroes
        var heroes = PlayerInfo.PlayerData.TeamHeroes.Select(h => h.Clone()).ToArray();        

        // Outside arcade mode every hero is forced to level 100; arcade mode keeps the saved
        // levels.
        if (!ArcadeLevelManager.isArcadeMode)
        {
            foreach (var hero in heroes)
            {
                hero.Level = 100;
            }
        }

        AttachDragonPower(PlayerInfo.PlayerData.SelectedDragonPower);
        AttachDragonColor(PlayerInfo.PlayerData.SelectedDragonColor);

        if (AIManager.UseItems)
            AttachItem(PlayerInfo.PlayerData.SelectedItem?.PrefabName);

        heroManager.InitializeHeroes(ref heroes);

        // initialize cristals here
        cristalManager.InitializeCristals(heroes);

        // Health is twice the truncated average MaxLife and starts at three quarters of that,
        // floored. Example: MaxLife values 100, 120, 140 and 161 average 130.25, which truncates
        // to 130, so maxHealth is 260 and currentHealth is 195.
        lifeManager.maxValue = maxHealth = 2 * (int)heroes.Average(h => h.MaxLife);
        currentHealth = Mathf.Floor(maxHealth * 3 / 4f);
        lifeManager.value = currentHealth;
        UpdatePowerIcon();
    }

    protected virtual void AttachDragonPower(DragonPowerData dpd)
    {
        // Expects a Static Canvas child named after this player's GameObject plus Power.
        var powerImage = GameObject.Find("Static Canvas").transform.Find(name + "Power").GetComponent<PowerImageManager>();
        powerImage.SwitchImage(dpd.PrefabName);
        // Clearing the listeners first keeps a repeated attach from wiring TriggerPower twice.
        powerImage.GetComponentInChildren<Button>().onClick.RemoveAllListeners();
        powerImage.GetComponentInChildren<Button>().onClick.AddListener(TriggerPower);
        DragonPower.AttachPower(dpd, this);
        // The power's cost is the amount TriggerPower needs before it fires.
        maxPower = dpd.Cost;
        // UpdatePowerIcon reads powerIcon, so the power must be attached before UpdatePowerIcon is
        // called.
        powerIcon = powerImage.transform;
    }

    
    protected virtual void AttachDragonColor(DragonColorData dcd)
    {
        var meshes = transform.Find("Dragon")?.GetComponentsInChildren<MeshColorParent>();
        if (meshes != null)
        {
            for (int i = 0; i < meshes.Length; i++)
            {
                Color color;
                // Color i goes to mesh i, so dcd.Colors needs at least as many entries as there
                // are meshes; a string that fails to parse leaves that mesh unchanged.
                if (ColorUtility.TryParseHtmlString(dcd.Colors[i], out color))
                {
                    meshes[i].color = color;
                }
            }
        }
    }
    
    protected virtual void AttachItem(string itemName)
    {
        // A null name means no item: HasItem is left as it was and no slot is shown.
        if (itemName != null)
        {
            HasItem = true;
            var itemSlot = GameObject.Find("Static Canvas").transform.Find(name + "Item");
            // The item's component type and its prefab under Prefabs/Items share the same name.
            _item = gameObject.AddComponent(Type.GetType(itemName)) as PlayerItem;
            itemSlot.gameObject.SetActive(true);
            _item.Image = PrefabManager.Instantiate<GameObject>("Prefabs/Items/" + itemName, itemSlot);
        }
    }

    public void ResetScreen(Action callBack)
    {
        Camera.main.GetComponent<Animator>().SetTrigger(_centerHash);
        cristalManager.GetComponent<Animator>().SetTrigger(cameraAnimatorTrigger);
        this.ExecuteAfter(callBack, 1);
    }

    public void Damage(float amount)
    {
        // A shield absorbs the whole hit and is then removed, so the floating text shows -0.
        if (isShielded)
        {
            amount = 0;
            procs.RemoveAll(p => p.Name == "NamuYellowShield", this);
        }
        else
        {
            SoundEffectsManager.Current().Play("dragon degats");
            transform.Find("Dragon")?.GetComponentInChildren<Animator>()?.SetTrigger(_damagedHash);
        }
        // Health never drops below 0.
        currentHealth = Math.Max(currentHealth - amount, 0);
        var dtext = PrefabManager.Instantiate<GameObject>("Prefabs/Heroes/DamageText");
        // During play the text sits beside the player at dragonX; otherwise it appears 4 units
        // above the Dragon child.
        if (_gameManager.GameState == GameManager.GAME_STATE.Playing)
            dtext.transform.position = transform.position + dragonX * Vector3.right;
        else
            dtext.transform.position = transform.Find("Dragon").position + 4 * Vector3.up;
        foreach (var tm in dtext.GetComponentsInChildren<TextMesh>())
        {
            tm.text = "-" + amount;
        }
        dtext.GetComponent<MoveManager>().Move(dtext.transform.position + (1.5f * Vector3.down), () => Destroy(dtext));
        lifeManager.value = currentHealth;
    }

    public void Heal(float amount, bool displayEffect = false)
    {
        // Clamped to the missing health. Example: with maxHealth 260, currentHealth 250 and a heal
        // of 30, the heal becomes 10 and shows as +10.
        amount = Math.Min(maxHealth - currentHealth, amount);
        currentHealth += amount;
        // currentHealth changes at once, but the life bar updates only when this callback runs,
        // 0.2 seconds later when displayEffect is set.
        Action callback = () =>
        {
            var plus = PrefabManager.Instantiate<GameObject>("Prefabs/Heroes/HealText");
            if (_gameManager.GameState == GameManager.GAME_STATE.Playing)
                plus.transform.position = transform.position + dragonX * Vector3.right;
            else
                plus.transform.position = transform.Find("Dragon").position + 4 * Vector3.up;
            foreach (var tm in plus.GetComponentsInChildren<TextMesh>())
            {
                tm.text = "+" + amount;
            }
            plus.GetComponent<MoveManager>().Move(plus.transform.position + (1.5f * Vector3.up), () => Destroy(plus));
            lifeManager.value = currentHealth;
        };
        if (displayEffect)
        {
            StartCoroutine(DisplayHealingEffect(callback));
        }
        else
        {
            callback();
        }
    }

    public void AddPower(float amount)
    {
        // Clamped between 0 and maxPower.
        currentPower = Math.Max(0, Math.Min(currentPower + amount, maxPower));
        UpdatePowerIcon();
    }

    public void UpdatePowerIcon()
    {
        var ratio = currentPower / maxPower;
        foreach (var image in powerIcon.Find("Icon").GetComponentsInChildren<Image>())
            image.fillAmount = ratio;
        // The frame turns white only at exactly full power; otherwise it is half-transparent
        // black.
        if (ratio == 1)
            powerIcon.Find("Frame").GetComponent<Image>().color = Color.white;
        else
            powerIcon.Find("Frame").GetComponent<Image>().color = new Color(0, 0, 0, .5f);
    }

    public void ConsumeAction()
    {
        // Each spent action adds 15 to the timer.
        timer.Add(15);
        // actionsLeft itself is decremented without a floor; only the value shown on the timer
        // stops at 0.
        timer.actionLeft = Math.Max(0, --actionsLeft);
    }

    public virtual void ShowRemainingActions()
    {
        state = STATE.Ready;
    }

    public void GiveDragonPower(float power)
    {
        AddPower(power);
    }

    public void SetName(string name)
    {
        displayName = name;
        GameObject.Find("Static Canvas").transform.Find(gameObject.name + "Name").GetComponent<Text>().text = name;
    }

    public virtual void TriggerPower()
    {
        // Fires only at full power during Ready; setting Busy blocks input until the power's
        // callback restores Ready.
        if (currentPower >= maxPower && state == STATE.Ready)
        {                         
            state = STATE.Busy;
            PowerAction();
        }
    }

    public virtual void UseItem()
    {
        if (_item == null)
            return;
        _item.TryTriggerEffect();
    }

    protected virtual void PowerAction()
    {
        // The timer is paused for the whole power animation and resumed in the callback.
        timer.Pause(true);
        currentPower = 0;
        UpdatePowerIcon();
        dragonPower.TriggerPower(() =>
        {
            state = STATE.Ready;
            timer.Pause(false);
        });
    }

    protected virtual void StartMoving()
    {
        var position = InputManager.GetButtonDownPosition();
        // Cristals are tested before heroes; if neither is hit, the state goes back to Ready and
        // the next frame polls again.
        if (cristalManager.IsFirstCristalSelected(position))
        {
            state = STATE.MovingCristal;
        }
        else if (heroManager.IsFirstHeroSelected(position))
        {
            state = STATE.MovingHero;
        }
        else
        {
            state = STATE.Ready;
        }
    }

    protected void MovingCristals()
    {
        var position = InputManager.GetMovingPosition();
        // A position means the pointer is still held, so the target is updated and moving
        // continues; no position means the pointer was released.
        if (position.HasValue)
        {
            cristalManager.SelectTargetCristal(position.Value);
            state = STATE.MovingCristal;
        }
        else
        {
            if (actionsLeft > 0)
            {
                // The state stays Busy after this call; nothing in this method sets it back.
                cristalManager.SwitchCristalsAndCheckMatches();
            }
            else
            {
                // With no actions left, the drag ends without a swap.
                state = STATE.Ready;
            }
        }
    }

    protected void MovingHeroes()
    {
        var position = InputManager.GetMovingPosition();
        if (position.HasValue)
        {
            heroManager.SelectTargetHero(position.Value);
            state = STATE.MovingHero;
        }
        else
        {
            if (actionsLeft > 0)
            {
                // The state stays Busy; HeroManager sets Ready through ShowRemainingActions or
                // CancelHeroSwitch.
                heroManager.TrySwitchHeroes();
            }
            else
            {
                state = STATE.Ready;
            }
        }
    }

    private System.Collections.IEnumerator DisplayHealingEffect(Action callback)
    {
        var effect = PrefabManager.Instantiate<GameObject>("Prefabs/Effects/DragonHeal");
        effect.transform.parent = transform.Find("Dragon");
        effect.transform.localPosition = Vector3.zero;
        // The effect lasts 1.067 seconds, while the callback fires after 0.2 seconds.
        Destroy(effect, 1.067f);
        yield return new WaitForSeconds(.2f);
        callback();
    }
    #region PlayerItems
    protected PlayerItem _item;
    /// <summary>
    /// Extra actions added by the next StartNewTurn, which then resets this to 0.
    /// </summary>
    public int BonusActions;
    #endregion
}
