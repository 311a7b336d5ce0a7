/*
 * Drives a computer opponent that plays its turns on its own. LoadSimulatedPlayer sets a hero
 * team, dragon data, displayed name and opponent score, plus the delegates that decide when to
 * think deeper, use the power or item, and which move to pick, all depending on
 * NetworkLocalVersusLevel. Each frame, Update either ends the turn or starts the CalculateAndPlay
 * coroutine. That coroutine builds CristalCalculator candidates for every legal swap and, when
 * allowed, for a second swap after each. It lets the level's chooser pick one and plays it through
 * cristalManager after a delay. StartNewTurn resets the per-turn flags the coroutine and delegates
 * depend on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class SimulatedPlayer : Player
{
	/// <summary>
	/// Set while a move is being planned or played, or once the turn has been ended; it keeps
	/// Update from starting a second coroutine, and only StartNewTurn or the end of
	/// CalculateAndPlay clears it.
	/// </summary>
	private bool _isPlaying;
	/// <summary>
	/// SpecialPoints of the previous move chosen this turn, used to scale the thinking delay by how
	/// many special points the new move adds.
	/// </summary>
	private int _lastSpecial;
    /// <summary>
    /// Read and set only by the level 3 power rule, limiting the power to one use per turn.
    /// </summary>
    private bool _hasUsedPower;
    /// <summary>
    /// Level-specific strategy delegates, all assigned in LoadSimulatedPlayer before any turn runs.
    /// </summary>
    private Func<List<CristalCalculator>, CristalCalculator> _chooseBest;
    private Func<bool> _canThinkTwice;
    private Func<bool> _canUsePower;
    private Func<bool> _canUseItem;
    /// <summary>
    /// Passed to every CristalCalculator; ranges from 1 to 5 across the levels.
    /// </summary>
    private int _calculationDepth;

    protected override void Update()
	{
		// Once `_isPlaying` is set, nothing runs until StartNewTurn clears it, so an ended turn is
		// not ended twice.
		if (state != STATE.Ready || _isPlaying)
			return;

        // With no actions left the turn is handed back; `_isPlaying` stays true for the rest of
        // this turn.
        if (state == STATE.Ready &&
		    actionsLeft <= 0)
		{
			_isPlaying = true;
			FindObjectOfType<NetworkGameManager>()?.EndTurn();
		}
		else if (state == STATE.Ready && 
		         GameObject.Find("CristalEnergy(Clone)") == null)
		{
			_isPlaying = true;
			StartCoroutine(CalculateAndPlay());
		}
	}

    public override void Initialize()
	{
		HeroData[] heroes;
		DragonPowerData power;
		DragonColorData color;
		string itemName;

        // Must run first: it assigns the strategy delegates and the data that every later step
        // reads.
        LoadSimulatedPlayer(out heroes, out power, out color, out itemName);

        AttachDragonPower(power);
		AttachDragonColor(color);

        if (AIManager.UseItems)
        {
            AttachItem(itemName);
        }
        
        // `heroes` goes by ref, so the cristals and health below use whatever array
        // InitializeHeroes leaves behind.
        heroManager.InitializeHeroes(ref heroes);
		cristalManager.InitializeCristals(heroes);
		// The int cast truncates the average before doubling. For example, an average MaxLife of
		// 150.5 gives 2 * 150 = 300.
		lifeManager.maxValue = maxHealth = (2 * (int)heroes.Average(h => h.MaxLife));
		// The player starts at three quarters of max health, rounded down; 300 gives 225.
		currentHealth = (float)Math.Floor(maxHealth * 3f / 4f);
		lifeManager.value = currentHealth;

		UpdatePowerIcon();
	}

	public override void StartNewTurn(int actions)
	{
		// Per-turn state is cleared before the base call, so everything the base starts sees a
		// fresh turn. With `_lastSpecial` at 0, the first delay of a turn counts all of the chosen
		// move's special points.
		_isPlaying = false;
		_lastSpecial = 0;
        _hasUsedPower = false;

        base.StartNewTurn(actions);
	}

	#region PRIVATE METHODS

	private IEnumerator CalculateAndPlay()
	{
		yield return new WaitForSeconds(1f);

		// With the default rule, the item is used only when some hero has health at or below zero.
		// The coroutine then waits until the state leaves Waiting, so the power and the move are
		// planned on the board that results.
		if (_canUseItem() && HasItem)
		{
			UseItem();

			while (state == STATE.Waiting)
				yield return null;
		}

		// For level 3 this predicate also sets `_hasUsedPower`, so calling it is itself the
		// once-per-turn use.
		if (_canUsePower())
		{
			TriggerPower();

			while (state == STATE.Waiting)
				yield return null;
		}

		List<CristalCalculator> calculators = new List<CristalCalculator>();
		InitializeCalculator(calculators);
		
		// The count is taken before the loop because the second InitializeCalculator appends to
		// the same list. Without it, the loop would also expand the follow-up candidates and keep
		// growing. Yielding after each one spreads the work over frames.
		if (_canThinkTwice())
		{
			int calculatorsLength = calculators.Count;
			for (int i = 0; i < calculatorsLength; i++)
			{
				InitializeCalculator(calculators[i], calculators);
				yield return null;
			}
		}

		// Every chooser expects at least one candidate; First and Max throw on an empty sequence.
		CristalCalculator bestCalculator = _chooseBest(calculators);

		// The delay grows with the new special points: 2 s for each point gained over
		// `_lastSpecial`, plus a random 0 to 2 s, capped at 12 s. For example, going from 1 to 3
		// points waits 4 to 6 s.
		float seconds = Math.Min(12, 2 * Math.Max(0, bestCalculator.SpecialPoints - _lastSpecial) + UnityEngine.Random.Range(0, 2f));
		_lastSpecial = bestCalculator.SpecialPoints;

		// A follow-up candidate stands for two swaps. Only its first swap, held by its
		// PrevCalculator, is played now, and the next call recalculates.
		if (bestCalculator.PrevCalculator != null)
			bestCalculator = bestCalculator.PrevCalculator;

		yield return new WaitForSeconds(seconds);
		// Start and end are selected on separate frames before the swap is triggered.
		cristalManager.SelectStartCristal(bestCalculator.X1, bestCalculator.Y1);
		yield return null;
		cristalManager.SelectEndCristal(bestCalculator.X2, bestCalculator.Y2);
		yield return null;
        cristalManager.SwitchCristalsAndCheckMatches();
		
		// Clearing the flag lets Update plan the next move once the conditions it checks allow it.
		_isPlaying = false;
	}

	/// <summary>
	/// Scans the 7x7 board and, for every unblocked crystal, tries only its right and down
	/// neighbours. Each adjacent pair is therefore tried once. Pairs of the same type and pairs
	/// AreCristalSwitchable rejects are skipped.
	/// </summary>
	private void InitializeCalculator(List<CristalCalculator> calculators)
	{
		for (int x = 0; x < 7; x++)
		{
			for (int y = 0; y < 7; y++)
			{
				Cristal cristal = cristalManager.cristals[x, y];
				if (cristal == null || cristal.isBlocked > 0)
					continue;

				// At the last column or row there is no neighbour; null skips that direction.
				Cristal nextCristal = x < 6 ? cristalManager.cristals[x + 1, y] : null;

				if (nextCristal != null && nextCristal.Type != cristal.Type &&
				    cristalManager.AreCristalSwitchable(cristal, nextCristal))
				{
					CristalCalculator calculator = new CristalCalculator(
						cristalManager.cristals,
						heroManager.Heroes,
						_calculationDepth,
						maxPower - (int)currentPower,
						true);
					calculator.SwitchCristals(x, y, x + 1, y);

					calculators.Add(calculator);
				}

				nextCristal = y < 6 ? cristalManager.cristals[x, y + 1] : null;

				if (nextCristal != null && nextCristal.Type != cristal.Type &&
				    cristalManager.AreCristalSwitchable(cristal, nextCristal))
				{
					CristalCalculator calculator = new CristalCalculator(
						cristalManager.cristals,
						heroManager.Heroes,
						_calculationDepth,
						maxPower - (int)currentPower,
						true);
					calculator.SwitchCristals(x, y, x, y + 1);

					calculators.Add(calculator);
				}
			}
		}
	}

	/// <summary>
	/// Builds follow-up candidates from an existing one. Each uses the calculator constructor with
	/// false in place of true. The pairs tried come from the live board in cristalManager, with the
	/// same neighbour and switchability checks as above. New candidates are appended to the shared
	/// list.
	/// </summary>
	private void InitializeCalculator(CristalCalculator calculator, List<CristalCalculator> calculators)
	{
		for (int x = 0; x < 7; x++)
		{
			for (int y = 0; y < 7; y++)
			{
				Cristal cristal = cristalManager.cristals[x, y];
				if (cristal == null || cristal.isBlocked > 0)
					continue;

				Cristal nextCristal = x < 6 ? cristalManager.cristals[x + 1, y] : null;

				if (nextCristal != null && nextCristal.Type != cristal.Type &&
				    cristalManager.AreCristalSwitchable(cristal, nextCristal))
				{
					CristalCalculator newCalculator =
						new CristalCalculator(calculator, _calculationDepth, maxPower - (int)currentPower, false);
					newCalculator.SwitchCristals(x, y, x + 1, y);

					calculators.Add(newCalculator);
				}

				nextCristal = y < 6 ? cristalManager.cristals[x, y + 1] : null;

				if (nextCristal != null && nextCristal.Type != cristal.Type &&
				    cristalManager.AreCristalSwitchable(cristal, nextCristal))
				{
					CristalCalculator newCalculator =
						new CristalCalculator(calculator, _calculationDepth, maxPower - (int)currentPower, false);
					newCalculator.SwitchCristals(x, y, x, y + 1);

					calculators.Add(newCalculator);
				}
			}
		}
	}
    private void LoadSimulatedPlayer(out HeroData[] heroes, out DragonPowerData dragonPower, out DragonColorData dragonColor, out string itemName)
    {
        // Default rules: use the power when full, think twice with more than one action left, and
        // use the item if any hero is down. The level branches below override some of them.
        _canUsePower = () => currentPower >= maxPower;
        _canThinkTwice = () => actionsLeft > 1;
        _canUseItem = () => heroManager.Heroes.Any(h => h.Health <= 0f);
        itemName = "WhiteFeatherItem";

        // Each level branch sets heroes, dragon colours, power and the shown name. It also sets
        // the opponent score relative to the player's own PvPScore, and the chooser and depth.
        // Levels at or below 0 share this branch; levels above 4 fall to the last branch.
        if (PlayerInfo.PlayerData.NetworkLocalVersusLevel <= 0)
	    {
	        heroes = new[]
	        {
	            new HeroData {Name = "Borac", PrefabName = "BoracPurple", Level = 100, NewTalents = new int[7], CristalPrefabName = "PurpleCristal"},
                new HeroData {Name = "Con Khi", PrefabName = "ConKhiRed", Level = 100, NewTalents = new int[7], CristalPrefabName = "RedCristal"},
                new HeroData {Name = "Mistri", PrefabName = "MistriYellow", Level = 100, NewTalents = new int[7], CristalPrefabName = "YellowCristal"},
                new HeroData {Name = "Kahina", PrefabName = "KahinaBlue", Level = 100, NewTalents = new int[7], CristalPrefabName = "BlueCristal"}
            };

	        dragonColor = new DragonColorData
	        {
                Colors = new[]
                {
                    "#2E3113FF",
                    "#D2A01CFF",
                    "#332F0DFF",
                    "#7C5F22FF",
                    "#FDC3C3FF",
                    "#FFAE00DD"
                }
            };
	        dragonPower = new DragonPowerData {Id = 1, PrefabName = "DragonBomb", Cost = 70};

	        // Clamped at zero: a PvPScore of 150 gives max(0, -50) = 0.
	        FindObjectOfType<NetworkGameManager>().OpponentPvpScore = Math.Max(0, PlayerInfo.PlayerData.PvPScore - 200);

	       GameObject.Find("Static Canvas").transform.Find("Player2Name").GetComponent<Text>().text = "RookieRaider";

            _canThinkTwice = () => false;
            _calculationDepth = 1;
            // Candidates that push TotalPower past the heroes' current power sum are kept if any
            // exist. The rest are ranked by SpecialPoints, then TotalPower. One of the top five is
            // picked at random, which makes this level imperfect. If all candidates fail the
            // filter, the whole list is used.
            _chooseBest =
	            calculators =>
	            {
	                var power = heroManager.Heroes.Sum(h => h.Power);
	                if (calculators.Any(c => c.TotalPower > power))
                        calculators = calculators.Where(c => c.TotalPower > power).ToList();

                    return calculators
                        .OrderByDescending(c => c.SpecialPoints)
                        .ThenByDescending(c => c.TotalPower)
                        .Take(5)
                        .OrderBy(c => UnityEngine.Random.value)
                        .First();
		        };
            
        }

	    else if (PlayerInfo.PlayerData.NetworkLocalVersusLevel == 1)
	    {
	        heroes = new[]
	        {
	            new HeroData {Name = "Mistri", PrefabName = "MistriYellow", Level = 100, NewTalents = new int[7], CristalPrefabName = "YellowCristal"},
                new HeroData {Name = "Ttalgi Namu", PrefabName = "NamuGreen", Level = 100, NewTalents = new int[7], CristalPrefabName = "GreenCristal"},
                new HeroData {Name = "Borac", PrefabName = "BoracPurple", Level = 100, NewTalents = new int[7], CristalPrefabName = "PurpleCristal"},
                new HeroData {Name = "Kahina", PrefabName = "KahinaBlue", Level = 100, NewTalents = new int[7], CristalPrefabName = "BlueCristal"}
            };

	        dragonColor = new DragonColorData
	        {
                Colors = new[]
                {
                    "#BED5F4FF",
                    "#1D389AFF",
                    "#2A2C58FF",
                    "#A5ABCEFF",
                    "#FDC3C3FF",
                    "#00EAFFD7"
                }
            };
	        dragonPower = new DragonPowerData {Id = 1, PrefabName = "DragonBomb", Cost = 70};
	        
	        FindObjectOfType<NetworkGameManager>().OpponentPvpScore = PlayerInfo.PlayerData.PvPScore;

	        GameObject.Find("Static Canvas").transform.Find("Player2Name").GetComponent<Text>().text = "Galadriel";

			_chooseBest =
				calculators =>
				{
					var power = heroManager.Heroes.Sum(h => h.Power);
                    if (calculators.Any(c => c.TotalPower > power))
                        calculators = calculators.Where(c => c.TotalPower > power).ToList();

                    return calculators
						.OrderByDescending(c => c.SpecialPoints)
						.ThenByDescending(c => c.TotalPower)
						.Take(5)
						.OrderBy(c => UnityEngine.Random.value)
						.First();
				};

			// Level 1 searches one step deeper than level 0 but still never plans two swaps.
			_canThinkTwice = () => false;
	        _calculationDepth = 2;
        }

		else if (PlayerInfo.PlayerData.NetworkLocalVersusLevel == 2)
	    {
		    heroes = new[]
		    {
			    new HeroData {Name = "Con Khi", PrefabName = "ConKhiRed", Level = 100, NewTalents = new[] { 1, 1, 1, 0, 0, 0, 0 }, CristalPrefabName = "RedCristal"},
			    new HeroData {Name = "Borac", PrefabName = "BoracPurple", Level = 100, NewTalents = new[] { 1, 1, 1, 0, 0, 0, 0 }, CristalPrefabName = "PurpleCristal"},
			    new HeroData {Name = "Mistri", PrefabName = "MistriYellow", Level = 100, NewTalents = new[] { 1, 1, 1, 0, 0, 0, 0 }, CristalPrefabName = "YellowCristal"},
			    new HeroData {Name = "Kahina", PrefabName = "KahinaBlue", Level = 100, NewTalents = new[] { 1, 1, 1, 0, 0, 0, 0 }, CristalPrefabName = "BlueCristal"}
		    };

		    dragonColor = new DragonColorData
		    {
			    Colors = new[]
			    {
				    "#BED5F4FF",
				    "#1D389AFF",
				    "#2A2C58FF",
				    "#A5ABCEFF",
				    "#FDC3C3FF",
				    "#00EAFFD7"
			    }
		    };
		    dragonPower = new DragonPowerData {Id = 1, PrefabName = "DragonBomb", Cost = 70};
		    
		    FindObjectOfType<NetworkGameManager>().OpponentPvpScore = PlayerInfo.PlayerData.PvPScore;

		    GameObject.Find("Static Canvas").transform.Find("Player2Name").GetComponent<Text>().text = "thesleepyfalcon";

			_chooseBest =
				calculators =>
				{
					var power = heroManager.Heroes.Sum(h => h.Power);
                    if (calculators.Any(c => c.TotalPower > power))
                        calculators = calculators.Where(c => c.TotalPower > power).ToList();

                    return calculators
						.OrderByDescending(c => c.SpecialPoints)
						.ThenByDescending(c => c.TotalPower)
						.Take(5)
						.OrderBy(c => UnityEngine.Random.value)
						.First();
				};
			
			// Two-swap planning is used only with more than three actions left.
			_canThinkTwice = () => actionsLeft > 3;
		    _calculationDepth = 2;
	    }

	    else if (PlayerInfo.PlayerData.NetworkLocalVersusLevel == 3)
	    {
		    heroes = new []
		    {
			    new HeroData { Name = "Ttalgi Namu", PrefabName = "NamuBlue", Level = 100, NewTalents = new[] { 0, 1, 0, 0, 1, 0, 1 }, CristalPrefabName = "BlueCristal"},
                new HeroData { Name = "Mistri", PrefabName = "MistriYellow", Level = 100, NewTalents = new[] { 0, 1, 0, 0, 1, 0, 1 }, CristalPrefabName = "YellowCristal"},
                new HeroData { Name = "Ttalgi Namu", PrefabName = "NamuGreen", Level = 100, NewTalents = new[] { 0, 1, 0, 0, 1, 0, 1 }, CristalPrefabName = "GreenCristal"},
                new HeroData { Name = "Mistri", PrefabName = "MistriPurple", Level = 100, NewTalents = new[] { 0, 1, 0, 0, 1, 0, 1 }, CristalPrefabName = "PurpleCristal"}
            };

		    dragonColor = new DragonColorData
		    {
			    Colors = new[]
			    {
				    "#865687FF",
				    "#610E85FF",
				    "#391F45FF",
				    "#5E3A5DFF",
				    "#FDC3C3FF",
				    "#C700FFB3"
			    }
		    };
		    dragonPower = new DragonPowerData {Id = 2, PrefabName = "Pressure", Cost = 50};

		    FindObjectOfType<NetworkGameManager>().OpponentPvpScore = PlayerInfo.PlayerData.PvPScore + 200;

		    GameObject.Find("Static Canvas").transform.Find("Player2Name").GetComponent<Text>().text = "ShardSeeker";

		    // Unlike the lower levels, there is no random pick among the top five: the best
		    // candidate by SpecialPoints, then TotalPower, is always taken.
		    _chooseBest =
			    calculators =>
				{
					var power = heroManager.Heroes.Sum(h => h.Power);
					if (calculators.Any(c => c.TotalPower > power))
						calculators = calculators.Where(c => c.TotalPower > power).ToList();

					return calculators
						.OrderByDescending(c => c.SpecialPoints)
						.ThenByDescending(c => c.TotalPower)
						.First();
				};
		    
		    _canThinkTwice = () => actionsLeft > 2;
		    _calculationDepth = 2;
		    // Uses the power at most once per turn. `_hasUsedPower` is reset in StartNewTurn and
		    // set here as soon as the predicate returns true.
		    _canUsePower = () =>
		    {
			    if (currentPower >= maxPower && !_hasUsedPower)
			    {
				    _hasUsedPower = true;
				    return true;
			    }

			    return false;
		    };
	    }

	    else if (PlayerInfo.PlayerData.NetworkLocalVersusLevel == 4)
	    {
		    heroes = new[]
		    {
			    new HeroData { Name = "Ttalgi Namu", PrefabName = "NamuPurple", Level = 100, NewTalents = new[] { 1, 1, 1, 0, 1, 0, 1 }, CristalPrefabName = "PurpleCristal"},
			    new HeroData { Name = "Kahina", PrefabName = "KahinaRed", Level = 100, NewTalents = new[] { 1, 1, 1, 1, 0, 0, 1 }, CristalPrefabName = "RedCristal"},
			    new HeroData { Name = "Con Khi", PrefabName = "ConKhiBlue", Level = 100, NewTalents = new[] { 1, 1, 1, 1, 0, 0, 1 }, CristalPrefabName = "BlueCristal"},
			    new HeroData { Name = "Borac", PrefabName = "BoracYellow", Level = 100, NewTalents = new[] { 1, 1, 1, 0, 0, 1, 1 }, CristalPrefabName = "YellowCristal"}
		    };

		    dragonColor = new DragonColorData
		    {
			    Colors = new[]
			    {
				    "#8EA970FF",
				    "#176D0CFF",
				    "#253610FF",
				    "#7E7B2BFF",
				    "#FDC3C3FF",
				    "#1EFF0092"
			    }
		    };
		    dragonPower = new DragonPowerData {Id = 3, PrefabName = "Ubiquity", Cost = 100};

		    FindObjectOfType<NetworkGameManager>().OpponentPvpScore = PlayerInfo.PlayerData.PvPScore + 500;

		    GameObject.Find("Static Canvas").transform.Find("Player2Name").GetComponent<Text>().text = "NotACheater";

		    // Keeps only the candidates with the highest SpecialPoints. Among them, single swaps
		    // (no PrevCalculator) are preferred over two-swap plans, and the highest TotalPower
		    // wins. `_canThinkTwice` keeps its default of more than one action left.
		    _chooseBest =
			    calculators =>
			    {
				    var maxSpecialPoints = calculators.Max(x => x.SpecialPoints);
				    calculators = calculators.Where(c => c.SpecialPoints == maxSpecialPoints).ToList();
				    if (calculators.Any(c => c.PrevCalculator == null))
						calculators = calculators.Where(c => c.PrevCalculator == null).ToList();
					
				    return calculators
						.OrderByDescending(c => c.TotalPower)
						.First();
			    };

			_calculationDepth = 3;
		    // The power is also held back once the heroes have 3 or more special points in total.
		    _canUsePower = () => currentPower >= maxPower &&
		                         heroManager.Heroes.Sum(h => h.SpecialPoints) < 3;
	    }

	    else
	    {
		    heroes = new[]
		    {
			    new HeroData { Name = "Con Khi", PrefabName = "ConKhiYellow", Level = 100, NewTalents = new[] { 1, 1, 1, 0, 1, 0, 1 }, CristalPrefabName = "YellowCristal"},
			    new HeroData { Name = "Kahina", PrefabName = "KahinaGreen", Level = 100, NewTalents = new[] { 1, 1, 1, 1, 0, 0, 1 }, CristalPrefabName = "GreenCristal"},
			    new HeroData { Name = "Borac", PrefabName = "BoracPurple", Level = 100, NewTalents = new[] { 1, 1, 1, 0, 1, 0, 1 }, CristalPrefabName = "PurpleCristal"},
			    new HeroData { Name = "Kahina", PrefabName = "KahinaBlue", Level = 100, NewTalents = new[] { 1, 1, 1, 0, 1, 0, 1 }, CristalPrefabName = "BlueCristal"}
		    };

		    dragonColor = new DragonColorData
		    {
			    Colors = new[]
			    {
				    "#13110FFF",
				    "#8D1313FF",
				    "#2B1111FF",
				    "#583E1EFF",
				    "#FDC3C3FF",
				    "#FF0000D5"
			    }
		    };
		    dragonPower = new DragonPowerData {Id = 5, PrefabName = "Sniper", Cost = 250};

		    FindObjectOfType<NetworkGameManager>().OpponentPvpScore = PlayerInfo.PlayerData.PvPScore + 1000;

		    GameObject.Find("Static Canvas").transform.Find("Player2Name").GetComponent<Text>().text = "StormBringer42";

		    // Same chooser as level 4 with depth 5. The power and think-twice rules keep their
		    // defaults.
		    _chooseBest =
			    calculators =>
			    {
				    var maxSpecialPoints = calculators.Max(x => x.SpecialPoints);
				    calculators = calculators.Where(c => c.SpecialPoints == maxSpecialPoints).ToList();
				    if (calculators.Any(c => c.PrevCalculator == null))
					    calculators = calculators.Where(c => c.PrevCalculator == null).ToList();
					
				    return calculators
					    .OrderByDescending(c => c.TotalPower)
					    .First();
			    };
            
		    _calculationDepth = 5;
		}
	}

    #endregion
}
