using UnityEngine;
using System.Collections;
using System.Linq;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Turn state machine for two players, advanced once per frame in Update.
/// </summary>
public class GameManager : MonoBehaviour {
    #region STATIC_ENUM
    public enum GAME_STATE {
        Init,
        Busy,
        Attacking,
        New_Turn,
        Playing,
        End_Of_Turn,
        /// <summary>
        /// Waiting, None and New_Game share Init's value, so testing for any of them is the same as
        /// testing for Init.
        /// </summary>
        Waiting = Init, None = Init, New_Game = Init
    }
    public enum TYPE {
        Red, Blue, Green, Yellow,
        Purple,
        None
    }
    #endregion


    #region MONOBEHAVIOUR_METHODS
    
    /// <summary>
    /// Called just after the first MonoBehaviour's Awake call (in the current scene)
    /// </summary>
    protected virtual void Start() {
		//to avoid turning phone off during animation
		Screen.sleepTimeout = -1;

        // Arcade mode seeds with the current level, so replaying a level gives the same random
        // sequence.
        if (!ArcadeLevelManager.isArcadeMode) {
			Random = new System.Random();
		} else {
			Random = new System.Random(PlayerInfo.PlayerData.ArcadeCurrentLevel);
		}
		
		if (!string.IsNullOrEmpty(PlayerInfo.PlayerData.Name) && Player1 != null) {
			Player1.SetName(PlayerInfo.PlayerData.Name);
		}
		
		if (timer != null) {
			timer.OnTimeOver += Timer_OnTimeOver;
		}
		
		GameHistory.LastGame = new GameHistory();
		
		playerPerRound = maxPlayerPerRound;
		
		GameState = GAME_STATE.Init;
	}
	
	/// <summary>
	/// Called once per frame
	/// </summary>
	protected virtual void Update() {

		// Player1 is checked first, so if both sides fall in the same frame, Player2 wins. All()
		// is true on an empty hero list, so an empty team counts as beaten.
		if (GameState != GAME_STATE.Init) {
			//End of Game
			if (Player1.currentHealth == 0 || heroManager1.Getheroes().All(h=>h.Health <= 0)) {
				DisplayVictory(Player2);
				timer.ForcePause(false);
				return;
			}
			
			//End of Game
			if (Player2.currentHealth == 0 || heroManager2.Getheroes().All(h => h.Health <= 0)) {
				DisplayVictory(Player1);
				timer.ForcePause(false);
				return;
			}
		}
		
		switch (GameState) {
			
			// Player2 starts as active on purpose: StartNewTurn swaps the two, so Player1 takes
			// the first turn, and the info panel shows InactivePlayer because that side plays
			// next.
			case GAME_STATE.Init:
				//Set default player order
				ActivePlayer = Player2;
				InactivePlayer = Player1;

				//Set default gamestate
				GameState = GAME_STATE.Busy;
				
				Player1.Initialize();
				Player2.Initialize();
				
				AttachHeroesEvent();
				AlertNewPlayerTurn();
				break;
				
			// Playing sets itself again every frame until the active player has no actions left
			// and is Ready.
			case GAME_STATE.Playing:
				//Setting default gamestate to busy
				GameState = GAME_STATE.Busy;
				
				//If End Of Player's turn
				if (ActivePlayer.actionsLeft <= 0 && ActivePlayer.state == Player.STATE.Ready) {
					ActivePlayer.RemoveDrone();
					//We go to end of turn
					GameState = GAME_STATE.End_Of_Turn;
					ActivePlayer.state = Player.STATE.Busy;
					
					//Else, we keep playing
				} else {
					GameState = GAME_STATE.Playing;
				}
				break;
				
			case GAME_STATE.New_Turn:
				//Setting default gamestate to busy
				GameState = GAME_STATE.Busy;
				
				BeginNewTurn();
				break;
				
			case GAME_STATE.End_Of_Turn:
				//Setting default gamestate to busy
				GameState = GAME_STATE.Busy;
				
				EndCurrentTurn();
				break;
				
			case GAME_STATE.Attacking:
				GameState = GAME_STATE.Busy;
				
				//If both player finished their shooting
				if(GameObject.Find("CristalEnergy(Clone)") == null) {
					CalculateNextAttack(0);
				} else {
					GameState = GAME_STATE.Attacking;
				}
				break;
		}
	}

	/// <summary>
	/// Player's timer has ended
	/// </summary>
	protected virtual void Timer_OnTimeOver(object sender, EventArgs e) {
		// Time running out ends the turn whatever actions are left.
		GameState = GAME_STATE.End_Of_Turn;
	}
	
	protected void AttachHeroesEvent() {
		foreach(Hero hero in heroManager1.Getheroes()) {
			hero.OnAttackOver += Hero_OnAttackOver;
		}
		foreach(Hero hero in heroManager2.Getheroes()) {
			hero.OnAttackOver += Hero_OnAttackOver;
		}
	}
	private void Hero_OnAttackOver(object sender, EventArgs e) {
		// Attacks chain line by line: each finished attack starts the next line's pair.
		CalculateNextAttack(((Hero)sender).Line+1);
	}
	protected virtual void BeginNewTurn() {
		//Enable timer
		timer.enabled = true;
		
		//Start Timer with the number of actions as duration
		timer.StartTimer(MaxActionsPerTurn);
		timer.Pause(false);
		
		//Inform Players that new turn started
		ActivePlayer.StartNewTurn(MaxActionsPerTurn);
		
		//New game state : Player's action
		GameState = GAME_STATE.Playing;
	}
	/// <summary>
	/// playerPerRound starts at 2, so the first end of turn hands over to the other player and the
	/// second one starts the attack phase.
	/// </summary>
	protected virtual void EndCurrentTurn() {
		//Pause timer
		timer.Pause(true);
		GameState = GAME_STATE.Busy;
		
		//Set state to busy and call EndOfTurn
		ActivePlayer.state = Player.STATE.Busy;
		
        //Change player per round count
        playerPerRound--;
		
		//Mask InGameHints
		InGameHints.Current().Hide();
		
		//Call Player' Activty
		ActivePlayer.ResetScreen(() => {
			//If the round is finish
			if (playerPerRound == 0) {

				//Go to attack phase
				GameState = GAME_STATE.Attacking;
			} else {
				
				//Otherwise, the other player starts to play
				AlertNewPlayerTurn();
			}
		});
	}
	public void StartNewTurn() {
		//switch 
		Player temp = ActivePlayer;
		ActivePlayer = InactivePlayer;
		InactivePlayer = temp;
		
		//Set the new gameState
		GameState = GAME_STATE.New_Turn;
	}

	/// <summary>
	/// i is the hero line being resolved. While the manager is disabled, the step is parked in
	/// PausedAction, which clears itself before rerunning, so invoking it once resumes the chain.
	/// </summary>
	protected virtual void CalculateNextAttack(int i) {
		//When in timeTravel
		if(!enabled) {
			PausedAction = () => {
				PausedAction = null;
				CalculateNextAttack(i);
			};
			return;
		}
		//if all the heroes have attacked
		if(Math.Max(heroManager1.Getheroes().Length,heroManager2.Getheroes().Length) <= i) {
			StartCoroutine(RunProcs(() => {
				ReinitializeTurn();
			}));
		} else {
			Hero hero1 = heroManager1.Getheroes()[i];
			Hero hero2 = heroManager2.Getheroes()[i];

            //The attack delay will be the minimal of both hero, and they decrease together
			float attackDelay = Mathf.Min(hero1.attackPrepDuration, hero2.attackPrepDuration);
            hero1.tempAttackPrepDuration = hero1.attackPrepDuration - attackDelay;
			hero2.tempAttackPrepDuration = hero2.attackPrepDuration - attackDelay;
			
			// A positive product means both heroes are alive, provided health never goes negative.
			if(hero1.Health * hero2.Health > 0) {
				//Hero1 attacks
				if(hero1.Power > hero2.Power) {
					hero1.Attack(hero2);
					hero2.FailedAttack(hero1);
					
				//Hero2 attacks
				} else if(hero2.Power > hero1.Power) {
					hero2.Attack(hero1);
					hero1.FailedAttack(hero2);
					
				//No attack
				} else {
					hero1.FailedAttack(hero2);
					// On a tie, only hero2's failed-attack callback moves on to the next line; in
					// the other branches the chain continues through OnAttackOver.
					hero2.FailedAttack(hero1, () => {
						CalculateNextAttack(i+1);
					});
				}
				
            //Special case when at least one of them was already dead
			} else if (hero1.Health * hero1.Power > 0) {
				//Hero1 attacks lonely
				hero1.Attack(hero2, true);
			} else if (hero2.Health * hero2.Power > 0) {
				//Hero2 attacks lonely
				hero2.Attack(hero1, true);
			} else {
				//Next attack !
				CalculateNextAttack(i+1);
			}
		}
	}
	
	/// <summary>
	/// Reinitializes the turn.
	/// </summary>
	/// <param name="switchPlayers">If set to <c>true</c> switch players.</param>
	protected void ReinitializeTurn (bool switchPlayers = true) {
        //Reset hero power for the new turn
        playerPerRound = maxPlayerPerRound;
        heroManager1.ResetHeroesPower();
		heroManager2.ResetHeroesPower();
		
		if(switchPlayers) {
			//Inverted Player for next turn
            Player temp = ActivePlayer;
            ActivePlayer = InactivePlayer;
            InactivePlayer = temp;
		}
		
		//Inform player that round start again
		AlertNewPlayerTurn();
	}
	
	protected virtual void AlertNewPlayerTurn() {
		timer.enabled = false;
		
		//Hint for the player to know the rules
		if(!PlayerInfo.PlayerData.HideInGameHints && InactivePlayer.name != "Player1") {
			//If we are playing a game outside the tutorial
			if(ArcadeLevelManager.isArcadeMode || ArcadeLevelManager.isTrainingMode) {
				//Displaying the next hint
				InGameHints.Current().ShowNext();
			}
		}
        //Automatically starting the next turn when not realy playing
        if(InactivePlayer.GetComponentInChildren<AICristalManager>() != null || ActivePlayer.GetComponentInChildren<AICristalManager>() != null) {
			StartNewTurn();
		//Else, let a few seconds for the player to reflect
		} else {
			//Display Player name
			infoPanel.GetComponentInChildren<Text>().text = InactivePlayer.displayName;
			
			//Display panel
			infoPanel.SetActive(true);
		}
	}

    //Called by both player to quit game and displayed Victory Panel
    public virtual void DisplayVictory(Player player) {
		// The user is considered "victorious" if he is the first player AND
		// he still has health or at least one living hero at the end of the game
		bool victory = player == Player1 && (player.currentHealth > 0 || player.heroManager.Getheroes().Any(h => h.Health > 0));
		
		//If it's a defeat at last boss
		if(ArcadeLevelManager.isArcadeMode && !victory && !_hasUsedSecondChance && PlayerInfo.PlayerData.ArcadeCurrentLevel == PlayerInfo.PlayerData.ArcadeMaxLevel) {
			PlayerInfo.PlayerData.DefeatAtMaxArcadeLevel++;
			
			if (PlayerInfo.PlayerData.DefeatAtMaxArcadeLevel > 3 && PlayerInfo.PlayerData.CurrentMoney > 60) {
				//2nd Chance possible
				FindObjectOfType<VictoryPanel>().DisplaySecondChance();
				return;
			}
		}
		
		//Set Text information
		string infoText;
		if(Player2 is AIPlayer) {
            if (!victory) {
				infoText = Translator.Get("[Defeat]");
			} else {
				infoText = Translator.Get("[Victory]");
			}
		} else {
			infoText = Translator.Get("[GameWonBy]", player.displayName);
		}
		
		//If the game is won, get a small reward of coins
		int reward = 0;
		bool canGoNext = false;
		if(ArcadeLevelManager.isArcadeMode && victory) {
			canGoNext = true;
			if(PlayerInfo.PlayerData.ArcadeCurrentLevel == PlayerInfo.PlayerData.ArcadeMaxLevel) {
				// Example: aiLevel 3 gives 5 + 2*3 = 11 coins. Player2 must be an AIPlayer here.
				reward = 5 + 2*(int)((AIPlayer)Player2).aiLevel;
				
				PlayerInfo.PlayerData.DefeatAtMaxArcadeLevel = 0;
				PlayerInfo.PlayerData.CurrentMoney += reward;
				
				SyncManager.Current().DisplayAchievement("ArcadeLevel", PlayerInfo.PlayerData.ArcadeMaxLevel);
				SyncManager.Current().PostArcadeLeaderBoard();
                
                // The max level moves up only when the top level is beaten; replaying a lower
                // level advances only the current level.
                PlayerInfo.PlayerData.ArcadeCurrentLevel++;
				PlayerInfo.PlayerData.ArcadeMaxLevel = PlayerInfo.PlayerData.ArcadeCurrentLevel;
				
				SyncManager.Current().SyncCurrentData();
			} else {
                PlayerInfo.PlayerData.ArcadeCurrentLevel++;
				SyncManager.Current().SyncCurrentData(false);
			}
		}
		
		ShowEndGameGraphics(infoText, reward, canGoNext, victory);
		
        //Recalculate XP for next levels
        if(Player2 is AIPlayer) {
			// Example: an opponent team worth 200 XP gives 50 on a defeat. Outside arcade mode,
			// the player's own team worth is used instead, cut to a third for aiLevel 0–1 and to
			// two-thirds for 2–3.
			double totalWorthXP = Player2.heroManager.teamData.Sum(h => h.WorthXP) * (victory ? 1f : 0.25f);
			if (!ArcadeLevelManager.isArcadeMode) {
				totalWorthXP = PlayerInfo.PlayerData.TeamHeroes.Sum(h => h.WorthXP) * (victory ? 1f : 0.25f);
				
				//Reducing xp gain against weak IA
				if((int)((AIPlayer)Player2).aiLevel <= 1) {
					totalWorthXP *= 0.333f;
				} else if((int)((AIPlayer)Player2).aiLevel <= 3) {
					totalWorthXP *= 0.666f;
				}
			}
			
			//Dispatch XP between player's heroes
			DistributeXP(totalWorthXP);
			
			//Resolve Quests
			if((int)((AIPlayer)Player2).aiLevel >= 3 || ArcadeLevelManager.isArcadeMode) {
				ResolveQuests();
			}
			
			SyncManager.Current().SyncCurrentData();
		}
	}
	protected void ShowEndGameGraphics(string infoText, int reward, bool canGoNext, bool victory) {		
		if(victory) {
			//Victory Animation Player1
			Player1.transform.Find("Dragon")?.GetComponent<Animator>()?.SetTrigger("Victory");
			Player2.transform.Find("Dragon")?.gameObject?.AddComponent<DefeatExplosions>();
		} else {
			//Victory Animation Player2
			Player2.transform.Find("Dragon")?.GetComponent<Animator>()?.SetTrigger("Victory");
			Player1.transform.Find("Dragon")?.gameObject?.AddComponent<DefeatExplosions>();
		}
		timer.enabled = false;
		
        //Display Panel
        var panel = FindObjectOfType<VictoryPanel>();
        panel.Display(infoText, reward, canGoNext);
	}
	
	//Checking Quests Data to increase player's quests
	protected void ResolveQuests() {
		var questDisplayer = FindObjectOfType<QuestDisplayer>();
		questDisplayer.MakeQuestsProgress(this);
	}
	
	
	/// <summary>
	/// TeamHeroes must not be empty, because Max throws on an empty sequence.
	/// </summary>
	protected void DistributeXP(double totalXPWon) {
		//Highest level in the team
		int highestLevel = PlayerInfo.PlayerData.TeamHeroes.Max(h => h.Level);
		
		//Total number of active Heroes
		int nbHeroes = 0;
		
		//Preps XP's animation
		Transform dynamicCanvas = GameObject.Find("Dynamic Canvas").transform;
		Transform xpPanel = dynamicCanvas.Find("Hero XP Panel");
		xpPanel.gameObject.SetActive(true);
		
		//Xp scroll item
		bool hasUsedXPScroll = false;
		
		//For each selected hero
		foreach(HeroData hero in PlayerInfo.PlayerData.TeamHeroes) {
			// Heroes not active in AllHeroes are skipped and take no XP slot.
			if(!PlayerInfo.PlayerData.AllHeroes.Any(h=>h.Id == hero.Id && h.IsActive)) {
				continue;
			}

			//Compute XP Gain
			double heroLevel = Mathf.Min(hero.Level+10, highestLevel);
			// Example: with a top level of 30, a level-12 hero counts as min(22, 30) = 22 and gets
			// total*22/120. Any hero within 10 levels of the top gets total/4.
			double xpGain = totalXPWon*heroLevel/(4*highestLevel);
			
			//Bonus if player have XP_Scroll_Item. Also, that item is now destroyed
			if(PlayerInfo.PlayerData.SelectedItem?.PrefabName?.Contains("XPScrollItem") == true) {
				if(PlayerInfo.PlayerData.SelectedItem.PrefabName.Contains("White") ||
				   (PlayerInfo.PlayerData.SelectedItem.PrefabName.Contains("Red") && hero.CristalPrefabName.Contains("Red")) ||
				   (PlayerInfo.PlayerData.SelectedItem.PrefabName.Contains("Blue") && hero.CristalPrefabName.Contains("Blue")) ||
				   (PlayerInfo.PlayerData.SelectedItem.PrefabName.Contains("Purple") && hero.CristalPrefabName.Contains("Purple")) ||
				   (PlayerInfo.PlayerData.SelectedItem.PrefabName.Contains("Green") && hero.CristalPrefabName.Contains("Green")) ||
				   (PlayerInfo.PlayerData.SelectedItem.PrefabName.Contains("Yellow") && hero.CristalPrefabName.Contains("Yellow"))
				   ) {
					xpGain *= 2;
					hasUsedXPScroll = true;
				}
			}

			//Creating Prefab
			Transform xpSlot = xpPanel.Find("Content").Find((nbHeroes++)+"");
			GameObject xpGainPrefab = PrefabManager.Instantiate<GameObject>(string.Format("Prefabs/HeroesXP/{0}", hero.Name), xpSlot);
			xpGainPrefab.transform.localPosition = Vector3.zero;

			//Animation XpGain
			xpGainPrefab.GetComponent<XPDisplayer>().DisplayXPGain(hero, xpGain);
			
			//Add XP to hero
			hero.AddXP(xpGain);
		}

		//suppress the item only after it is taken into account
		if (hasUsedXPScroll) {
			int usedItemId = PlayerInfo.PlayerData.SelectedItem.Id;
			// Removes one copy only, and keeps the selection while another item with the same Id
			// remains.
			var usedItem = PlayerInfo.PlayerData.MyBag.FirstOrDefault(i => i.Id == usedItemId);
			PlayerInfo.PlayerData.MyBag.Remove(usedItem);
			if(PlayerInfo.PlayerData.MyBag.All(i=>i.Id != usedItemId)) {
				PlayerInfo.PlayerData.SelectedItem = null;
			}
		}
		
		SyncManager.Current().DisplayAchievement("MaxLevel", PlayerInfo.PlayerData.AllHeroes.Count(h => h.Level >= 100));
	}
	#endregion

	#region RUNNING_PROCS
	/// <summary>
	/// Round-robin: each pass advances every routine one step, then waits 0.3 s, until none has
	/// steps left. Union drops heroes listed on both sides.
	/// </summary>
	private IEnumerator RunProcs(Action callback) {
		List<IEnumerator> routines = new List<IEnumerator>();
		routines.Add(RunPlayerProcs(ActivePlayer));
		routines.Add(RunPlayerProcs(InactivePlayer));
		foreach(Hero h in ActivePlayer.heroManager.Getheroes().Union(InactivePlayer.heroManager.Getheroes())) {
			routines.Add(RunHeroProcs(h));
		}
		bool finished = false;
		while(!finished) {
			finished = true;
			foreach(IEnumerator rout in routines) {
				if(rout.MoveNext()) {
					finished = false;
				}
			}
			yield return new WaitForSeconds(0.3f);
		}
		
		//remove procs with duration 1
		try {
			// Procs with Duration 1 are removed after running. An error here is shown, but the
			// callback still runs.
			foreach(Hero h in ActivePlayer.heroManager.Getheroes().Union(InactivePlayer.heroManager.Getheroes())) {
				h.cristalProcs.RemoveAll(p=>p.Duration == 1,h);
			}
		} catch (Exception e) {
			ExceptionHandler.DisplayExceptionError(e);
		}
		yield return new WaitForSeconds(0.5f);
		callback();
	}
	private IEnumerator RunPlayerProcs(Player player) {
		// Count is read on every pass, so procs added by a callback also run. A null list skips
		// the loop, and null entries cost no delay.
		for (int i = 0; i < player.procs?.Count; i++) {
			Proc<Player> p = player.procs[i];
			if(p != null) {
				try {
					p.CallBack?.Invoke(player);
				} catch (Exception e) {
					ExceptionHandler.DisplayExceptionError(e);
				}
				yield return new WaitForSeconds(0.3f);
			}
		}
	}
	private IEnumerator RunHeroProcs(Hero hero) {
		for (int i = 0; i < hero.heroProcs?.Count; i++) {
			Proc<Hero> p = hero.heroProcs[i];
			if(p != null) {
				try {
					p.CallBack?.Invoke(hero);
				} catch (Exception e) {
					ExceptionHandler.DisplayExceptionError(e);
				}
				yield return new WaitForSeconds(0.3f);
			}
		}
	}
	#endregion
	
	public void QuitGame() {
        TalkingHub.Current()?.QuitGame();
    }
    
	private bool _hasUsedSecondChance;
	/// <summary>
	/// Restores half of max health to Player1 and its heroes and grants 100 power; the flag stops a
	/// second offer in the same game.
	/// </summary>
	public void Continue() {
		_hasUsedSecondChance = true;
		foreach(var p in Player1.heroManager.Heroes) {
			p.Heal(0.5f*p.MaxHealth, false);
		}
		Player1.Heal(0.5f*Player1.maxHealth, false);
		
		Player1.AddPower(100);
		Player1.UpdatePowerIcon();
		timer.Free();
	}

	public void DisplayDefeat() {
		// The flag is set first, so DisplayVictory skips the second-chance branch and shows the
		// end panel.
		_hasUsedSecondChance = true;
		DisplayVictory(Player2);
	}
	
	#region ATTRIBUTES
	public Player Player1, Player2;
	
	public Timer timer;
	public int MaxActionsPerTurn;
	
	/// <summary>
	/// Static, so these are shared by every GameManager, including the subclasses swapped in at
	/// startup.
	/// </summary>
	public static Player ActivePlayer;
	public static Player InactivePlayer;
	
	public static System.Random Random;
	
	public GAME_STATE GameState;
	public string preMatchLevel;
	
	public GameObject infoPanel, victoryPanel;
	
	public Action PausedAction;
	
	private enum HERO_ACTION {
		Damage,
		DamagePlayer,
		Heal,
		Shield
	}
	#endregion

	#region HERO_MANAGERS

	private HeroManager _heroManager1;
	private HeroManager _heroManager2;

	public HeroManager heroManager1 {
		get {
			// The reference is looked up lazily and fetched again while it is still null.
			if(_heroManager1 == null && Player1 != null) {
				_heroManager1 = Player1.GetComponentInChildren<HeroManager>();
			}
			return _heroManager1;
		}
	}
	public HeroManager heroManager2 {
		get {
			if(_heroManager2 == null && Player2 != null) {
				_heroManager2 = Player2.GetComponentInChildren<HeroManager>();
			}
			return _heroManager2;
		}
	}
	#endregion

	#region PLAYER_PER_ROUND
	private const int maxPlayerPerRound = 2;
    
    //Number of players who can make an action for the ACTUAL ROUND
    public int playerPerRound;
    #endregion
}
