/*
 * Runs one player's match-three board of cristals: it creates the grid, lets the player pick two
 * neighbouring cristals and swap them, then clears runs of three or more and lets the cristals
 * above fall into the gaps. A swap goes through SwitchCristalsAndCheckMatches, then CheckMatches
 * and TryCollapse, and the last two restart each other for as long as fallen cristals make new
 * runs. Each destroyed cristal passes its power and weight to the hero manager and adds dragon
 * power. FillHoles refills empty cells and counts down the timed effects a cristal can carry.
 * Selection state (startCristal, endCristal) and combo state (comboSpecials, comboChain,
 * dragonPowerMultiplier) are shared across these calls and are reset when a swap begins or a
 * cascade ends.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lives under a Player object and looks up Player, HeroManager and GameManager through the parent
/// chain, so it only works when placed under a Player.
/// </summary>
public class CristalManager : MonoBehaviour
{
    public int rows;
    public int columns;
    public Cristal[] cristalPrefabs;
    public float destructionDuration;
    public float fallDuration;
    public float dragonPowerMultiplier;
    public Action PausedAction;
    public Cheer cheer;

    /// <summary>
    /// Indexed [x, y], with x as the column and y as the row; y = 0 is drawn lowest, and
    /// CollapseAll moves cristals toward it.
    /// </summary>
    public Cristal[,] cristals;
    protected Cristal startCristal;
    protected Cristal endCristal;
    /// <summary>
    /// Maps each cristal type to the largest (weight - 3) seen among its destroyed cristals during
    /// the current cascade; DisplayCombo sums these values.
    /// </summary>
    protected Dictionary<GameManager.TYPE, int> comboSpecials = new Dictionary<GameManager.TYPE, int>();
    /// <summary>
    /// Number of passes in the current cascade that found a match; ResetCombo sets it back to zero.
    /// </summary>
    protected int comboChain;
    private HeroManager _heroManager;
    private Player _player;

    private float rowHeight = 1.2f;
    private float colWidth = 1.2f;

    public HeroManager heroManager
    {
        get
        {
            if (this._heroManager == null)
                this._heroManager = player.GetComponentInChildren<HeroManager>();
            return this._heroManager;
        }
    }

    public Player player
    {
        get
        {
            if (this._player == null)
                this._player = this.GetComponentInParent<Player>();
            return this._player;
        }
    }

    protected virtual void Start()
    {
        // Builds the grid only if InitializeCristals has not already built it.
        if (cristals == null)
        {
            cristals = new Cristal[this.columns, this.rows];
        }
    }

    public virtual bool IsFirstCristalSelected(Vector3? position)
    {
        // No selection is possible once the player has no actions left or no pointer position was
        // given.
        if (this.player.actionsLeft > 0 && position != null)
        {
            // A raycast with a zero direction returns whatever collider sits under the pointer's
            // world point.
            RaycastHit2D hitInfo = Physics2D.Raycast((Vector2)Camera.main.ScreenToWorldPoint(position.Value), Vector2.zero);
            if (hitInfo.collider != null)
            {
                Cristal cristal = hitInfo.collider.gameObject.GetComponent<Cristal>();
                // Checks ownership so that a touch on the other player's board, which has its own
                // manager, is ignored.
                if (cristal != null && cristal.GetComponentInParent<CristalManager>() == this)
                {
                    return this.SelectStartCristal(hitInfo.collider.gameObject.GetComponent<Cristal>());
                }
            }
        }
        return false;
    }

    public bool SelectStartCristal(int x, int y)
    {
        return this.SelectStartCristal(this.cristals[x, y]);
    }

    /// <summary>
    /// A cristal whose isBlocked counter is above zero cannot be selected, so the method returns
    /// false and keeps the previous start cristal.
    /// </summary>
    protected virtual bool SelectStartCristal(Cristal cristal)
    {
        if (cristal.isBlocked <= 0)
        {
            this.startCristal = cristal;
            this.startCristal.Highlight(true);
            SoundEffectsManager.Current().Play("cristal selection");
            return true;
        }
        return false;
    }

    public void SelectEndCristal(int x, int y)
    {
        this.endCristal = this.cristals[x, y];
        this.endCristal.Highlight(true);
    }

    public virtual void InitializeCristals(HeroData[] heroes)
    {
        InitializePrefabs(heroes);
        this.FillHoles();
    }

    /// <summary>
    /// Loads one prefab per hero from the folder of the player's current cristal skin, in the same
    /// order as the heroes. The grid is always replaced with an empty one, even when heroes is
    /// null.
    /// </summary>
    private void InitializePrefabs(HeroData[] heroes)
    {
        if (heroes != null)
        {
            cristalPrefabs = new Cristal[heroes.Length];
            for (int i = 0; i < heroes.Length; i++)
            {
                cristalPrefabs[i] = ((GameObject)Resources.Load($"Prefabs/GameCristals/{PlayerInfo.PlayerData.CristalSkinType}/{heroes[i].CristalPrefabName}")).GetComponent<Cristal>();
            }
        }
        this.cristals = new Cristal[columns, rows];
    }

    /// <summary>
    /// Walks every cell: an empty cell gets a new cristal, and an occupied cell has its timed
    /// effects (green fire, trap, block) advanced by one turn. The callback runs straight away
    /// unless some cristals burn out, in which case BurnCristals runs it later.
    /// </summary>
    public virtual void FillHoles(Action callback = null)
    {
        // InitializePrefabs also replaces the grid with an empty array, so after this every cell
        // counts as empty and is refilled below.
        if (cristalPrefabs.Any(p => p == null))
        {
            InitializePrefabs(heroManager.teamData);
        }

        var burnedCristal = new List<Cristal>();
        for (int x = 0; x < columns; x++)
        {
            for (int y = 0; y < rows; y++)
            {
                var cristal = cristals[x, y];
                if (cristal == null)
                {
                    CreateNewCristal(x, y);
                }
                else
                {
                    if (cristal.boracGreenFireDuration != null)
                    {
                        cristal.transform.FindChildRecursively("BoracGreenFire").gameObject.SetActive(true);
                        // Green fire counts down once per refill. While it lasts, the cristal
                        // becomes TYPE.None and is tinted black, and since CheckMatch never
                        // extends a run with None, the cristal cannot match. When the count
                        // reaches 0, the cristal is queued for burning.
                        if (cristal.boracGreenFireDuration.Value == 0)
                        {
                            burnedCristal.Add(cristal);
                        }
                        else
                        {
                            cristal.boracGreenFireDuration--;
                            cristal.Type = GameManager.TYPE.None;
                            cristal.GetComponentInChildren<SpriteRenderer>().color = Color.black;
                        }
                    }
                    if (cristal.conKhiGreenDuration != null)
                    {
                        var trap = cristal.transform.Find("ConKhiGreenTrap")?.gameObject;
                        trap?.SetActive(true);
                        // The trap counter is decreased first and then checked, so a duration of 1
                        // clears the trap on the next refill.
                        cristal.conKhiGreenDuration--;
                        if (cristal.conKhiGreenDuration.Value <= 0)
                        {
                            cristal.conKhiGreenDuration = null;
                            cristal.conKhiGreenDamage = 0;

                            if (trap != null)
                            {
                                UnityEngine.Object.Destroy(trap);
                            }
                        }
                    }
                    // Blocked cristals count down the same way. When the count reaches zero the
                    // NamuGreenSpecial effect is removed; while it is still above zero the effect
                    // is kept visible.
                    if (cristal.isBlocked > 0)
                    {
                        var specialFx = this.cristals[x, y].transform.Find("NamuGreenSpecial");
                        cristal.isBlocked--;
                        if (cristal.isBlocked == 0)
                        {
                            if (specialFx != null)
                            {
                                GameObject.Destroy(specialFx.gameObject);
                            }
                        }
                        else if (specialFx != null && !specialFx.gameObject.activeSelf)
                        {
                            specialFx.gameObject.SetActive(true);
                        }
                    }
                }
            }
        }

        if (burnedCristal.Any())
        {
            this.StartCoroutine(this.BurnCristals(burnedCristal, callback));
        }
        else
        {
            callback?.Invoke();
        }
    }

    /// <summary>
    /// Waits briefly, destroys the burned cristals, waits for their destruction and fall
    /// animations, and then either checks the moved cristals for new runs or calls the callback.
    /// </summary>
    private IEnumerator BurnCristals(List<Cristal> destroyedCristals, Action callback)
    {
        yield return new WaitForSeconds(0.3f);
        foreach (var cristal in destroyedCristals)
        {
            cristal.transform.FindChildRecursively("BoracGreenFire").gameObject.SetActive(true);
            this.DestroyCristal(cristal.X, cristal.Y);
        }
        yield return new WaitForSeconds(destructionDuration);
        var newRows = new List<int>();
        var newCols = new List<int>();
        this.CollapseAll(newRows, newCols);
        yield return new WaitForSeconds(fallDuration);
        if (newRows.Any() || newCols.Any())
        {
            this.StartCoroutine(this.CheckMatches(newRows.Distinct(), newCols.Distinct()));
        }
        else
        {
            callback?.Invoke();
        }
    }

    /// <summary>
    /// Picks prefab indexes at random, without repeats, until the new cristal leaves no run of
    /// three or more anywhere in its row y or column x. Each rejected cristal is destroyed before
    /// the next one is tried. The check covers the whole row and column, not only runs that touch
    /// the new cell.
    /// </summary>
    protected void CreateNewCristal(int x, int y)
    {
        var indexes = new List<int>();
        for (int i = 0; i < cristalPrefabs.Length; i++)
        {
            indexes.Add(i);
        }
        while (true)
        {
            if (this.cristals[x, y] != null)
            {
                GameObject.Destroy(this.cristals[x, y].gameObject);
            }
            var index = indexes[GameManager.Random.Next(0, indexes.Count)];
            indexes.Remove(index);
            this.CreateNewCristal(x, y, index);
            if (!this.CalculateHorizontalWeight(new int[] { y }) && !this.CalculateVerticalWeight(new int[] { x }))
                break;
        }
    }

    /// <summary>
    /// Places the cristal on a 1.2-unit grid relative to the board centre. For example, with 7
    /// columns, columns / 2 is 3 by integer division, so x = 0 sits at -3.6 and x = 6 sits at 3.6.
    /// </summary>
    protected void CreateNewCristal(int x, int y, int index)
    {
        var cristal = Instantiate<Cristal>(cristalPrefabs[index]).GetComponent<Cristal>();
        cristal.X = x;
        cristal.Y = y;
        cristal.transform.parent = this.gameObject.transform;
        cristal.transform.localPosition = new Vector2(colWidth * (x - columns / 2), rowHeight * (y - rows / 2));
        this.cristals[x, y] = cristal;
        // SingleOrDefault needs at most one hero per cristal type. If no hero matches, the heroes
        // are rebound once and the lookup is tried again before the cristal's power is read.
        var hero = heroManager.Getheroes().SingleOrDefault(h => h.Type == cristal.Type);
        if (hero == null)
        {
            heroManager.RebindHeroes();
            hero = heroManager.Getheroes().SingleOrDefault(h => h.Type == cristal.Type);
        }
        cristal.power = hero.NormalMultiplier;
    }

    /// <summary>
    /// Snaps every cristal back to the position given by its X and Y, using the same formula as
    /// CreateNewCristal.
    /// </summary>
    public void ResetCristalsPosition()
    {
        foreach (var cristal in this.cristals)
        {
            if (cristal != null)
            {
                cristal.transform.localPosition = new Vector2(colWidth * (cristal.X - columns / 2), rowHeight * (cristal.Y - rows / 2));
            }
        }
    }

    /// <summary>
    /// Runs one pass of the cascade: it weights runs in the given rows and columns (or in all of
    /// them when none are given), destroys every weighted cristal, and then collapses. If no match
    /// is found, the cascade ends and the player's timer resumes.
    /// </summary>
    public IEnumerator CheckMatches(IEnumerable<int> rows = null, IEnumerable<int> cols = null)
    {
        if (!enabled)
        {
            // While this component is disabled, the pass is stored in PausedAction with the same
            // rows and columns. The action clears itself before it restarts the pass, so it runs
            // at most once.
            this.PausedAction = () =>
            {
                this.PausedAction = null;
                this.StartCoroutine(CheckMatches(rows, cols));
            };
            yield break;
        }
        // Goes up once per pass. A swap sets it to 0, so the first pass gives 1 dragon power per
        // destroyed cristal, the second gives 2, and so on.
        this.dragonPowerMultiplier++;
        // Weights are cleared before the runs are counted, because AffectWeight adds to whatever
        // weight a cristal already has.
        this.ResetWeight();
        this.CalculateHorizontalWeight(rows);
        this.CalculateVerticalWeight(cols);
        var isMatch = false;
        foreach (var cristal in this.cristals)
        {
            if (cristal != null && cristal.weight > 0)
            {
                isMatch = true;
                this.DestroyCristal(cristal.X, cristal.Y);
                this.AddCombo(cristal);
            }
        }
        if (isMatch)
        {
            this.DisplayCombo();
            yield return new WaitForSeconds(destructionDuration);
            // After the destruction delay, TryCollapse starts another CheckMatches for the
            // cristals that moved, which is how a cascade continues.
            this.StartCoroutine(TryCollapse());
        }
        else
        {
            this.ResetCombo();
            this.player.ShowRemainingActions();
            this.GetComponentInParent<Player>().timer.Pause(false);
            this.ResetCristalsPosition();
        }
    }

    /// <summary>
    /// Drops cristals into the gaps and waits for the fall. The rows and columns of every moved
    /// cristal are checked again; if nothing moved, the combo is reset and the cascade ends.
    /// </summary>
    public IEnumerator TryCollapse()
    {
        var newRows = new List<int>();
        var newCols = new List<int>();
        this.CollapseAll(newRows, newCols);
        yield return new WaitForSeconds(fallDuration);
        if (newRows.Any() || newCols.Any())
        {
            this.StartCoroutine(this.CheckMatches(newRows.Distinct(), newCols.Distinct()));
        }
        else
        {
            this.ResetCombo();
            this.player.ShowRemainingActions();
            this.GetComponentInParent<Player>().timer.Pause(false);
        }
    }

    /// <summary>
    /// Keeps the largest bonus per type. For example, a weight of 5 records 2 unless that type
    /// already holds 2 or more; weights of 3 or less record 0.
    /// </summary>
    private void AddCombo(Cristal c)
    {
        if (!this.comboSpecials.ContainsKey(c.Type))
        {
            this.comboSpecials.Add(c.Type, 0);
        }
        if (c.weight > 3 && c.weight - 3 > this.comboSpecials[c.Type])
        {
            this.comboSpecials[c.Type] = c.weight - 3;
        }
    }

    /// <summary>
    /// Turns the summed bonuses into a rating: 0 gives Combo, 1 gives Good, 2 gives Great, 3 gives
    /// Fantastic, and 4 or more gives Unbelievable. TYPE.None is left out of the sum.
    /// </summary>
    private void DisplayCombo()
    {
        this.comboChain++;
        string rateString;
        var combo = comboSpecials
            .Where(x => x.Key != GameManager.TYPE.None)
            .Sum(d => d.Value);
        if (combo < 1)
        {
            rateString = Translator.Get("[Combo]");
        }
        else if (combo < 2)
        {
            rateString = Translator.Get("[Good]");
        }
        else if (combo < 3)
        {
            rateString = Translator.Get("[Great]");
        }
        else if (combo < 4)
        {
            rateString = Translator.Get("[Fantastic]");
        }
        else
        {
            rateString = Translator.Get("[Unbelievable]");
        }
        // On the first pass the text is only shown for a rating above Combo. From the second pass
        // onward it is always shown with the chain count, for example "Great x3".
        if (this.comboChain < 2)
        {
            if (combo >= 1)
            {
                this.cheer.SetText(rateString);
            }
        }
        else
        {
            this.cheer.SetText(string.Format("{0} x{1}", rateString, this.comboChain));
        }
        // Achievements are granted only outside the tutorial and only on the board of the Player
        // object named "Player1". Each level needs both a minimum rating and a minimum chain
        // length.
        if (AIManager.TutorialLevel == 0 && this.GetComponentInParent<Player>().name == "Player1")
        {
            if (combo >= 2 && this.comboChain >= 2)
            {
                SyncManager.Current().DisplayAchievement("CristalCombo", 1);
            }
            if (combo >= 3 && this.comboChain >= 4)
            {
                SyncManager.Current().DisplayAchievement("CristalCombo", 2);
            }
            if (combo >= 4 && this.comboChain >= 5)
            {
                SyncManager.Current().DisplayAchievement("CristalCombo", 3);
            }
        }
    }

    public void ResetCombo()
    {
        this.comboSpecials = new Dictionary<GameManager.TYPE, int>();
        this.comboChain = 0;
    }

    private void ResetWeight()
    {
        var w = this.cristals.GetLength(0);
        var h = this.cristals.GetLength(1);
        for (int x = 0; x < w; x++)
        {
            for (int y = 0; y < h; y++)
            {
                Cristal cristal;
                if ((cristal = this.cristals[x, y]) != null)
                {
                    cristal.weight = 0;
                }
            }
        }
    }

    /// <summary>
    /// Scans each listed column from y = 0 upward and weights every run of three or more. It
    /// returns true if any run was found, which CreateNewCristal uses to reject a cristal.
    /// </summary>
    private bool CalculateVerticalWeight(IEnumerable<int> cols)
    {
        var changed = false;
        var h = this.cristals.GetLength(1);
        if (cols == null || !cols.Any())
        {
            var allCols = new List<int>();
            for (int x = 0; x < this.cristals.GetLength(0); x++)
            {
                allCols.Add(x);
            }
            cols = allCols;
        }
        var matches = new List<Cristal>();
        foreach (var x in cols)
        {
            matches.Clear();
            for (int y = 0; y < h; y++)
            {
                changed |= CheckMatch(x, y, matches);
            }
            // Flushes the run that reaches the top of the column, because CheckMatch only flushes
            // a run when it hits a gap or a different type.
            changed |= this.AffectWeight(matches);
        }
        return changed;
    }

    /// <summary>
    /// Same scan as CalculateVerticalWeight, but along each listed row from x = 0 to the right; the
    /// last run in the row is flushed after the loop.
    /// </summary>
    private bool CalculateHorizontalWeight(IEnumerable<int> rows)
    {
        var changed = false;
        var w = this.cristals.GetLength(0);
        if (rows == null || !rows.Any())
        {
            var allRows = new List<int>();
            for (int y = 0; y < this.cristals.GetLength(1); y++)
            {
                allRows.Add(y);
            }
            rows = allRows;
        }
        var matches = new List<Cristal>();
        foreach (var y in rows)
        {
            matches.Clear();
            for (int x = 0; x < w; x++)
            {
                changed |= CheckMatch(x, y, matches);
            }
            changed |= this.AffectWeight(matches);
        }
        return changed;
    }

    /// <summary>
    /// Extends the current run when the cell holds the same type as the run's first cristal. A gap
    /// ends the run and leaves the list empty; a different type ends the run and starts a new one.
    /// TYPE.None never extends a run, so it can only form runs of one.
    /// </summary>
    private bool CheckMatch(int x, int y, List<Cristal> matches)
    {
        var changed = false;
        var cur = this.cristals[x, y];
        if (cur == null)
        {
            changed = this.AffectWeight(matches);
            matches.Clear();
        }
        else
        {
            if (!matches.Any() || (cur.Type != GameManager.TYPE.None && cur.Type == matches.First().Type))
            {
                matches.Add(cur);
            }
            else
            {
                changed = this.AffectWeight(matches);
                matches.Clear();
                matches.Add(cur);
            }
        }
        return changed;
    }

    /// <summary>
    /// Each cristal in a run of count three or more gets max(0, weight - 1) + count, plus 1 if any
    /// cristal in the run is upgraded and minus 1 if any is downgraded. For example, a cristal in a
    /// horizontal run of 3 gets weight 3; if it is also in a vertical run of 3, it becomes 2 + 3 =
    /// 5.
    /// </summary>
    private bool AffectWeight(List<Cristal> matchList)
    {
        var changed = false;
        var count = matchList.Count;
        if (count >= 3)
        {
            var hasUpgraded = matchList.Any(c => c.isUpgraded);
            var hasDowngraded = matchList.Any(c => c.isDowngraded);
            changed = true;
            foreach (var item in matchList)
            {
                item.weight = Math.Max(0, item.weight - 1) + count + (hasUpgraded ? 1 : 0) - (hasDowngraded ? 1 : 0);
            }
        }
        return changed;
    }

    /// <summary>
    /// Starts the cristal's destruction animation. A cristal with nonzero power also sends an
    /// energy object to the heroes and gives dragon power. Game statistics are recorded only for
    /// the first player's board.
    /// </summary>
    public void DestroyCristal(int x, int y)
    {
        var cristalGameObject = this.cristals[x, y].gameObject;
        var cristal = cristalGameObject.GetComponent<Cristal>();
        cristal.CustomDestroy(destructionDuration);

        if (cristal.power != 0)
        {
            if (this.GetComponentInParent<Player>() == this.GetComponentInParent<GameManager>().Player1)
            {
                GameHistory.LastGame.CristalBreaks[(int)cristal.Type]++;
                GameHistory.LastGame.DragonPowerGained += this.dragonPowerMultiplier;
            }
            // A cristal that carries a trap reuses the trap's GravityManager as its energy object;
            // other cristals create one from the CristalEnergy prefab at their position.
            var gravityManager = cristalGameObject.transform.Find("ConKhiGreenTrap")?.gameObject?.GetComponent<GravityManager>();
            if (gravityManager == null)
            {
                gravityManager = PrefabManager.Instantiate<GameObject>(
                    $"Prefabs/GameCristals/CristalEnergy",
                    cristalGameObject.transform.position,
                    Quaternion.identity)
                .GetComponent<GravityManager>();
            }
            // The energy object is detached from its parent so that it is no longer a child of the
            // cristal or the trap.
            gravityManager.transform.parent = null;
            gravityManager.GetComponentInChildren<SpriteRenderer>().color = GetEnergyColor(cristal.Type);
            this.GetComponentInParent<Player>().GetComponentInChildren<HeroManager>().GiveHeroesPower(
                cristal.Type,
                cristal.power,
                cristal.weight,
                gravityManager,
                cristal.kahinaGreenHealth,
                cristal.conKhiGreenDamage);
            this.GetComponentInParent<Player>().GiveDragonPower(this.dragonPowerMultiplier);
        }
    }

    public static Color GetEnergyColor(GameManager.TYPE type)
    {
        switch (type)
        {
            case GameManager.TYPE.Blue:
                return Color.blue;
            case GameManager.TYPE.Green:
                return Color.green;
            case GameManager.TYPE.Purple:
                return Color.magenta;
            case GameManager.TYPE.Red:
                return Color.red;
            case GameManager.TYPE.Yellow:
                return Color.yellow;
            default:
                return Color.white;
        }
    }

    /// <summary>
    /// Processes each column from the bottom up, counting empty cells, and moves each cristal down
    /// by the number of gaps below it. For example, with y = 0 and y = 1 empty, the cristal at y =
    /// 2 moves to y = 0 and falls by 2. The top cells are left empty. The optional lists get the
    /// new row and the column of every moved cristal and may contain duplicates.
    /// </summary>
    public void CollapseAll(List<int> rows = null, List<int> cols = null)
    {
        Cristal cristal = null;
        var holes = 0;
        var h = this.cristals.GetLength(1);
        var w = this.cristals.GetLength(0);
        for (int x = 0; x < w; x++)
        {
            holes = 0;
            for (int y = 0; y < h; y++)
            {
                cristal = this.cristals[x, y];

                if (cristal == null)
                {
                    ++holes;
                }
                else
                {
                    if (holes > 0)
                    {
                        this.cristals[x, y] = null;
                        this.cristals[x, y - holes] = cristal;
                        cristal.Y = y - holes;
                        StartCoroutine(cristal.FallFrom(holes));
                        SoundEffectsManager.Current().Play("cristal deplacement");

                        if (rows != null)
                            rows.Add(cristal.Y);
                        if (cols != null)
                            cols.Add(cristal.X);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Called while the player drags from the start cristal. It highlights an adjacent cristal as
    /// the swap target and drops the previous target's highlight. Moving back onto the start
    /// cristal clears the target.
    /// </summary>
    public void SelectTargetCristal(Vector3 position)
    {
        var worldPos = Camera.main.ScreenToWorldPoint(position);
        var hitInfo = Physics2D.Raycast(worldPos, Vector2.zero);
        Cristal cristal = null;
        if (hitInfo.collider != null)
        {
            cristal = hitInfo.collider.gameObject.GetComponent<Cristal>();
            if (cristal != null && cristal.GetComponentInParent<CristalManager>() == this && AreCristalSwitchable(cristal, this.startCristal))
            {
                if (this.endCristal != null && cristal != this.endCristal)
                {
                    this.endCristal.Highlight(false);
                }
                if (cristal != this.endCristal)
                {
                    SoundEffectsManager.Current().Play("cristal selection");
                }
                this.endCristal = cristal;
                this.endCristal.Highlight(true);
            }
        }
        if (cristal == this.startCristal)
        {
            if (this.endCristal != null)
            {
                this.endCristal.Highlight(false);
            }
            this.endCristal = null;
        }
    }

    /// <summary>
    /// The two cristals must differ, neither may be blocked, and they must share a row or a column.
    /// Since one of the two differences is then zero, |dx + dy| == 1 means they are direct
    /// neighbours; for example, (2,3) and (3,3) give |-1| = 1.
    /// </summary>
    public virtual bool AreCristalSwitchable(Cristal cristal1, Cristal cristal2)
    {
        if (cristal1 == null || cristal2 == null || cristal1 == cristal2 || cristal1.isBlocked > 0 || cristal2.isBlocked > 0)
        {
            return false;
        }
        if (cristal1.X != cristal2.X && cristal1.Y != cristal2.Y)
        {
            return false;
        }
        return Math.Abs(cristal1.X - cristal2.X + cristal1.Y - cristal2.Y) == 1;
    }

    /// <summary>
    /// With a target chosen, this locks the player, pauses the timer, resets the dragon power
    /// multiplier and swaps the two cristals. After the animation it uses up an action and checks
    /// the rows and columns of both cells. Without a target, it cancels the selection.
    /// </summary>
    public virtual void SwitchCristalsAndCheckMatches()
    {
        if (this.endCristal != null)
        {
            player.state = Player.STATE.Busy;
            this.GetComponentInParent<Player>().timer.Pause(true);
            dragonPowerMultiplier = 0;
            this.SwitchCristals(() =>
            {
                var rows = new List<int>();
                var cols = new List<int>();
                // The grid coordinates have already been swapped by now, but both cells are added,
                // so the set of rows and columns is the same.
                if (this.startCristal != null && this.endCristal != null)
                {
                    rows.AddRange(new int[] { this.startCristal.Y, this.endCristal.Y });
                    cols.AddRange(new int[] { this.startCristal.X, this.endCristal.X });
                }
                if (this.startCristal != null)
                {
                    this.startCristal.Highlight(false);
                    this.startCristal = null;
                }
                if (this.endCristal != null)
                {
                    this.endCristal.Highlight(false);
                    this.endCristal = null;
                }
                this.GetComponentInParent<Player>().ConsumeAction();
                this.StartCoroutine(this.CheckMatches(rows.Distinct(), cols.Distinct()));
            });
        }
        else
        {
            this.CancelCristalSwitch();
        }
    }

    protected virtual void CancelCristalSwitch()
    {
        if (this.startCristal != null)
        {
            this.startCristal.Highlight(false);
        }
        this.startCristal = null;
        player.state = Player.STATE.Ready;
        this.GetComponentInParent<Player>().timer.Pause(false);
    }

    /// <summary>
    /// Starts the movement animations that match the direction of the swap and schedules
    /// ResetCristal and the callback to run after 0.333 seconds. The grid entries and the X and Y
    /// values are swapped right away, so the callback sees the new positions.
    /// </summary>
    private void SwitchCristals(Action callBack)
    {
        if (this.startCristal.X > this.endCristal.X)
        {
            this.startCristal.Left();
            this.endCristal.Right();
        }
        else
            if (this.startCristal.X < this.endCristal.X)
        {
            this.endCristal.Left();
            this.startCristal.Right();
        }

        if (this.startCristal.Y > this.endCristal.Y)
        {
            this.startCristal.Down();
            this.endCristal.Up();
        }
        else
            if (this.startCristal.Y < this.endCristal.Y)
        {
            this.endCristal.Down();
            this.startCristal.Up();
        }

        this.ExecuteAfter(() =>
        {
            this.startCristal.ResetCristal();
            this.endCristal.ResetCristal();
            callBack();
        }, 0.333f);

        SoundEffectsManager.Current().Play("cristal deplacement");

        var gridStartX = this.startCristal.X;
        var gridEndX = this.endCristal.X;
        var gridStartY = this.startCristal.Y;
        var gridEndY = this.endCristal.Y;

        this.cristals[gridStartX, gridStartY] = this.endCristal;
        this.cristals[gridEndX, gridEndY] = this.startCristal;

        this.startCristal.X = gridEndX;
        this.startCristal.Y = gridEndY;
        this.endCristal.X = gridStartX;
        this.endCristal.Y = gridStartY;
    }
}
