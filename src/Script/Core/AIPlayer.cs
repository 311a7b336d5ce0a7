/*
 * Runs a computer opponent. Start sets the difficulty and display name. Initialize builds a random
 * team, dragon and starting health. Update is a per-frame state machine: it uses the power when
 * the bar is full, otherwise it plays a planned cristal swap or starts a new search. _aiState
 * remembers across frames that a search is pending. Each Update first forces the inherited state
 * to Busy, so the next frame acts only if a branch sets Ready again.
 */
using System;
using System.Linq;
using UnityEngine;

public class AIPlayer : Player
{
    private enum AI_STATE
    {
        CalculatingCristals,
        Ready,
    }

    public enum AI_LEVEL
    {
        None,
        Easy,
        Medium,
        Hard,
        VeryHard,
        Divine
    }

    public AI_LEVEL aiLevel;

    private AI_STATE _aiState;
    
    private AICristalManager _aiCristalManager => cristalManager as AICristalManager;
    
    private AIHeroManager _aiHeroManager => heroManager as AIHeroManager;
 
    protected override void Start()
    {
        if (ArcadeLevelManager.isArcadeMode)
        {
            aiLevel = ArcadeLevelManager.GetAiLevel();

            SetName(Translator.Get("[Level ]", PlayerInfo.PlayerData.ArcadeCurrentLevel.ToString()));
        }
        else if (AIManager.level > AI_LEVEL.None)
        {
            aiLevel = AIManager.level;

            string aiDifficulty = string.Empty;

            // Medium and Hard share one label, as do VeryHard and Divine; None leaves the name
            // empty.
            switch (aiLevel)
            {
                case AI_LEVEL.Easy:
                    aiDifficulty = Translator.Get("[Easy]");
                    break;
                case AI_LEVEL.Medium:
                case AI_LEVEL.Hard:
                    aiDifficulty = Translator.Get("[Medium]");
                    break;
                case AI_LEVEL.VeryHard:
                case AI_LEVEL.Divine:
                    aiDifficulty = Translator.Get("[Hard]");
                    break;
                default:
                    break;
            }

            SetName(aiDifficulty);
        }

        base.Start();

        _aiState = AI_STATE.Ready;
    }

    protected override void Update()
    {
        if (state == STATE.None)
        {
            return;
        }

        STATE prevState = state;
        state = STATE.Busy; // do not make new state change while in Update

        // Branches use the state captured before the overwrite; unless one sets Ready again, the
        // player stays Busy until other code changes it.
        switch (prevState)
        {
            case STATE.Ready:
                // A full power bar takes priority over moves, and state stays Busy while
                // PowerAction runs.
                if (currentPower == maxPower)
                {
                    state = STATE.Busy;
                    PowerAction();
                    
                    return;
                }

                // readyForNextCalc is null while the search is still working. True resumes it and
                // polls again next frame; false means it has finished, so a move can be chosen
                // below.
                if (_aiState == AI_STATE.CalculatingCristals && _aiCristalManager.readyForNextCalc.HasValue)
                {
                    if (_aiCristalManager.readyForNextCalc.Value)
                    {
                        _aiCristalManager.ResumeCalculation();

                        state = STATE.Ready;
                    }
                    else
                    {
                        _aiState = AI_STATE.Ready;
                    }
                }
                
                if (_aiState == AI_STATE.Ready && actionsLeft > 0)
                {
                    // A planned swap is played first. Otherwise a new search starts only if
                    // cristals should be played now or no hero move is worth it; else nothing
                    // starts this frame.
                    if (_aiCristalManager.NextMove != null)
                    {
                        StartCoroutine(_aiCristalManager.SwitchCristals());
                    }
                    else if (CanPlayCristalsFirst(actionsLeft) || !_aiHeroManager.IsHeroMoveWorthIt())
                    {
                        _aiCristalManager.Calculate();

                        _aiState = AI_STATE.CalculatingCristals;

                        state = STATE.Ready;
                    }
                }

                break;
            // State is already Busy when these run, so the next state comes from them.
            case STATE.MovingCristal:
                MovingCristals();
                break;
            case STATE.MovingHero:
                MovingHeroes();
                break;
            default:
                break;
        }
    }

    public override void StartNewTurn(int actions)
    {        
        // Each point of pressure costs one action, e.g. 3 actions with isPressured 1 leave 2. It
        // is cleared so it applies once, and NextMove is dropped so a swap planned on the old
        // board is not replayed.
        actions -= isPressured;

        isPressured = 0;

        _aiCristalManager.NextMove = null;

        base.StartNewTurn(actions);
    }

    public override void Initialize()
    {
        if (ArcadeLevelManager.isArcadeMode)
        {
            // Seeding with the arcade level makes a level draw the same shuffles when the calls
            // come in the same order.
            GameManager.Random = new System.Random(PlayerInfo.PlayerData.ArcadeCurrentLevel);
        }

        var allFriends = PlayerInfo.PlayerData.AllHeroes.Where(h => h.IsAvailable).OrderBy(h =>
        {
            return GameManager.Random.Next();
        }).ToList();

        if (ArcadeLevelManager.isArcadeMode)
        {
            // Keeps active heroes and those whose Id exceeds a tenth of the level, e.g. above 3.5
            // at level 35.
            allFriends = allFriends.Where(h => h.IsActive || h.Id > PlayerInfo.PlayerData.ArcadeCurrentLevel / 10f).ToList();
        }

        HeroData[] selectedHeroes = new HeroData[heroManager.Getheroes().Length];

        for (int i = 0; i < selectedHeroes.Length; i++)
        {
            // Takes the first shuffled hero whose cristal prefab is not yet used, so the slots
            // hold distinct cristals.
            var hero = allFriends.FirstOrDefault(h1 => selectedHeroes.Any(h2 => h2 != null && h2.CristalPrefabName == h1.CristalPrefabName) == false);

            if (hero == null)
            {
                // Reinitialize when there's same 4 heroes selected
                Initialize();

                return;
            }

            selectedHeroes[i] = hero.Clone();

            // Each talent point of the human's hero in the same slot is worth 20 levels, e.g. 3
            // points give 60.
            int talentPoints = PlayerInfo.PlayerData.TeamHeroes[i].NewTalents.Sum();

            selectedHeroes[i].Level = talentPoints * 20;
        }

        // Arcade: calculate hero levels
        if (ArcadeLevelManager.isArcadeMode)
        {
            ArcadeLevelManager.SetHeroLevel(selectedHeroes);
        }

        foreach (var hero in selectedHeroes)
        {
            // Flags unlock every 20 levels in slot order 0, 1, 6, 2, 3; level 60 sets slots 0, 1
            // and 6.
            hero.NewTalents[0] = hero.Level >= 20 ? 1 : 0;
            hero.NewTalents[1] = hero.Level >= 40 ? 1 : 0;
            hero.NewTalents[6] = hero.Level >= 60 ? 1 : 0;
            hero.NewTalents[2] = hero.Level >= 80 ? 1 : 0;
            hero.NewTalents[3] = hero.Level >= 100 ? 1 : 0;
            hero.NewTalents[4] = 0;
            hero.NewTalents[5] = 0;

        }

        // Talents were already derived from the talent-based level before this raise to 100.
        if (!ArcadeLevelManager.isArcadeMode)
        {
            foreach (var hero in selectedHeroes)
            {
                hero.Level = 100;
            }
        }

        AttachDragonPower(PlayerInfo.PlayerData.AllDragonsPower.Where(p => p.IsIACompatible).OrderBy(p =>
        {
            return GameManager.Random.Next();
        }).First());

        AttachDragonColor(PlayerInfo.PlayerData.AllDragonsColor.OrderBy(p =>
        {
            return GameManager.Random.Next();
        }).First());

        heroManager.InitializeHeroes(ref selectedHeroes);
        
        cristalManager.InitializeCristals(selectedHeroes);

        // The cast truncates the average before doubling, e.g. 150.5 gives 300; health then starts
        // at three quarters, floored, so 225.
        lifeManager.maxValue = maxHealth = (int)selectedHeroes.Average(h => h.MaxLife) * 2;
        currentHealth = (float) Math.Floor(maxHealth * 3f / 4f);
        lifeManager.value = currentHealth;

        UpdatePowerIcon();
    }

    /// <summary>
    /// The AI fires its power from Update through PowerAction instead.
    /// </summary>
    public override void TriggerPower()
    {
    }

    public override void ShowRemainingActions()
    {
        state = STATE.Ready;
    }

    /// <summary>
    /// Easy always plays cristals first, Medium to VeryHard only with more than one action left,
    /// Divine also whenever a round has several players, None never.
    /// </summary>
    private bool CanPlayCristalsFirst(int actionLeft)
    {
        bool isMultiplayer = GetComponentInParent<GameManager>().playerPerRound > 1;
        
        switch (aiLevel)
        {
            case AI_LEVEL.Divine:
                return isMultiplayer || actionLeft > 1;
            case AI_LEVEL.Medium:
            case AI_LEVEL.Hard:
            case AI_LEVEL.VeryHard:
                return actionLeft > 1;
            case AI_LEVEL.Easy:
                return true;
            default:
                return false;
        }
    }
}
