/*
 * Runs an online match on top of GameManager. Update joins the lobby on the first Waiting frame.
 * While the opponent plays, it checks for a winner and replays the actions that ListeningHub
 * delivers through the delegates wired in SubscribeEvents. Actions that arrive while the active
 * player is busy wait in a queue and run one per frame. Joining goes JoinGame, GetSeed,
 * InitializeGame, then StartGame, and a failed or 404 join falls back to a local match. The static
 * ActionId, reset in Start, is the counter ListeningHub polls with and advances.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class NetworkGameManager : GameManager
{
    public enum NETWORK_STATE
    {
        None,
        Listening
    }

    /// <summary>
    /// Static, so ListeningHub reads and advances it without a reference; Start sets it back to 0
    /// for each match.
    /// </summary>
    public static int ActionId;

    /// <summary>
    /// True while the opponent plays; in that state local actions are replayed and not sent to
    /// TalkingHub.
    /// </summary>
    public bool IsNetworkListening;

    public int OpponentPvpScore;

    public Text _networkText;

    private bool _isInitialized;

    private bool _hasStarted;

    public bool HasStarted { get { return _hasStarted; } }

    private bool _hasEnded;

    private bool _isLocal;

    private Queue<Action> _actionQueue = new Queue<Action>();

    private DescendingMenuHandler _panel;

    protected override void AlertNewPlayerTurn()
    {
        StartNewTurn();
    }

    protected override void Update()
    {
        // Subscribing happens before joining, because ListeningHub only starts polling once
        // JoinGame succeeds, so its delegates are already set.
        if (GameState == GAME_STATE.Waiting && !_isInitialized)
        {
            _isInitialized = true;
            SubscribeEvents();
            InitializePlayers();
        }
        else if (IsNetworkListening && (GameState == GAME_STATE.Playing && GameManager.ActivePlayer.state == Player.STATE.Ready || GameState == GAME_STATE.Waiting))
        {
            if (GameState != GAME_STATE.Waiting && !_hasEnded)
            {
                // Player1 loses at zero health or when every one of its heroes is at 0 or below.
                if (Player1.currentHealth == 0 || heroManager1.Getheroes().All(h => h.Health <= 0f))
                {
                    DisplayVictory(Player2);
                    timer.ForcePause(false);
                    return;
                }

                if (Player2.currentHealth == 0 || heroManager2.Getheroes().All(h => h.Health <= 0f))
                {
                    DisplayVictory(Player1);
                    timer.ForcePause(false);
                    return;
                }
            }

            if (_actionQueue.Any())
            {
                // Only one queued action runs per frame, and only while the active player is
                // Ready.
                _actionQueue.Dequeue()();
            }
        }
        else if (!_hasEnded)
        {
            if (!(GameState == GAME_STATE.Waiting && IsNetworkListening))
            {
                base.Update();
            }
        }
    }

    protected override void Start()
    {
        Application.runInBackground = true;
        ActionId = 0;
        _hasEnded = false;
        _hasStarted = false;
        _isInitialized = false;

        // Panel
        var dynamicCanvas = GameObject.Find("Dynamic Canvas").transform;
        // The panel and its text are found by object names, so renaming these objects in the scene
        // breaks Start.
        var networkPanelTransform = dynamicCanvas.Find("Network Panel");
        _panel = networkPanelTransform.GetComponent<DescendingMenuHandler>();
        _networkText = _panel.transform.Find("Content").Find("Planche haut").GetComponentInChildren<Text>(true);

        // Set before base.Start so the game begins in listening mode while searching for an
        // opponent.
        IsNetworkListening = true;
        base.Start();

        timer.maxTime = 30f;

        DisplayMessage(Translator.Get("[PlayerSearch]"));
    }

    protected override void EndCurrentTurn()
    {
        if (!IsNetworkListening)
        {
            // Only the local player's turn end is sent to the server.
            TalkingHub.Current().EndTurn();
        }

        var listeningHub = ListeningHub.Current();
        listeningHub.enabled = IsNetworkListening = false;
        base.EndCurrentTurn();
    }

    protected override void BeginNewTurn()
    {
        // Listening unless the active player is a NetworkPlayer marked isPlayer; any other player
        // type counts as remote.
        IsNetworkListening = !(GameManager.ActivePlayer is NetworkPlayer) || !((NetworkPlayer)GameManager.ActivePlayer).isPlayer;

        var listeningHub = ListeningHub.Current();
        listeningHub.enabled = IsNetworkListening;
        base.BeginNewTurn();
    }

    public override void DisplayVictory(Player player)
    {
        // Prevent a player from surrendering if he won just after
        if (_hasEnded) { return; }
        _hasEnded = true;

        string result;
        // Victory needs Player1 as winner and still alive, through health or at least one living
        // hero.
        var isPlayerVictory = player == Player1 && (player.currentHealth > 0 || player.heroManager.Getheroes().Any(h => h.Health > 0));
        if (isPlayerVictory)
        {
            result = Translator.Get("[Victory]");
        }
        else
        {
            result = Translator.Get("[Defeat]");
        }

        if(_isLocal)
        {
            // Local matches move the stored local versus level up one on a win and down one on a
            // loss.
            PlayerInfo.PlayerData.NetworkLocalVersusLevel += isPlayerVictory ? 1 : -1;
        }
        ShowEndGameGraphics(result, 0, false, isPlayerVictory);

        ResolveQuests();
        // Losing earns a quarter: a team worth 400 XP gives 400 on a win and 100 on a loss.
        double xpEarned = PlayerInfo.PlayerData.TeamHeroes.Sum(h => h.WorthXP) * (isPlayerVictory ? 1 : 0.25f);
        DistributeXP(xpEarned);

        // The new score uses OpponentPvpScore, which InitializePlayers takes from the join
        // response.
        PlayerInfo.PlayerData.PvPScore = PvpCalculator.GetNewScore(PlayerInfo.PlayerData.PvPScore, OpponentPvpScore, isPlayerVictory);
        SyncManager.Current().SyncCurrentData(true);
    }

    protected override void Timer_OnTimeOver(object sender, EventArgs e)
    {
        // The cast assumes the active player is a NetworkPlayer; only the local player's remaining
        // actions are zeroed on timeout.
        if (((NetworkPlayer)GameManager.ActivePlayer).isPlayer)
        {
            GameManager.ActivePlayer.actionsLeft = 0;
        }
    }

    private void SubscribeEvents()
    {
        var listeningHub = ListeningHub.Current();
        // Plain assignment replaces any earlier handler on each ListeningHub delegate.
        listeningHub.SwitchCristals = SwitchCristals;
        listeningHub.SwitchHeroes = SwitchHeroes;
        listeningHub.UseDragonPower = UseDragonPower;
        listeningHub.UseItem = UseItem;
        listeningHub.EndTurn = EndTurn;
        listeningHub.QuitGame = HandleQuit;

        listeningHub.Disconnected = delegate
        {
            DisplayError(Translator.Get("[ServerUnreachable]"));
        };
    }

    private void GetSeedAndInitializeGame(bool playSecond)
    {
        Debug.Log("Execute InitializeGame");

        var lobbyHub = LobbyHub.Current();
        StartCoroutine(lobbyHub.GetSeed(delegate (bool success, int seed)
        {
            if (success)
            {
                Debug.Log("InitializeGame successed");
                // The random source is replaced by one seeded from the server's value, so its
                // sequence depends only on that seed.
                GameManager.Random = new System.Random(seed);
                InitializeGame(playSecond);
            }
            else
            {
                Debug.Log("InitializeGame failed");
                // On failure the whole join is retried, under a new connection id.
                InitializePlayers();
            }
        }));
    }

    private void InitializeGame(bool playSecond)
    {
        _hasStarted = true;

        // playSecond decides which player is stored as active before StartGame calls StartNewTurn.
        if (playSecond)
        {
            GameManager.ActivePlayer = Player1;
            GameManager.InactivePlayer = Player2;
        }
        else
        {
            GameManager.ActivePlayer = Player2;
            GameManager.InactivePlayer = Player1;
        }

        // A l'entrée on perd 25 points, au départ on saisit les valeurs modifiées
        PlayerInfo.PlayerData.PvPScore -= 25;
        // The deduction is saved right away.
        SyncManager.Current().SyncCurrentData(true);

        StartGame();
    }

    private void InitializePlayers()
    {
        StartCoroutine(LobbyHub.Current().JoinGame(delegate (bool success, JsonPlayer player)
        {
            if (success)
            {
                if (player == null)
                {
                    // A null player means the server answered 404; see LobbyHub.JoinGame.
                    StartCoroutine(InitializeLocalMatch());
                }
                else
                {
                    Debug.Log("Player initialization successful");

                    OpponentPvpScore = player.PvpScore;

                    // Player1 is built from JsonPlayer.Get(null), Player2 from the server's reply.
                    InitializePlayer(Player1, JsonPlayer.Get(null));
                    InitializePlayer(Player2, player);

                    // The opponent's IsFirst flag is inverted to decide whether this client plays
                    // second.
                    GetSeedAndInitializeGame(!player.IsFirst);
                }
            }
            else
            {
                StartCoroutine(InitializeLocalMatch());
            }
        }));
    }

    private IEnumerator InitializeLocalMatch()
    {
        _isLocal = true;

        Debug.Log("Player initialization: local match launched");

        // Waits for the local opponent setup before Player1 is initialized.
        yield return GameInitializer.Current().InitializeLocalNetwork();

        InitializePlayer(Player1, JsonPlayer.Get(null));

        // Next(100) yields 0 to 99, so 50 of the 100 values choose to play second.
        var playSecond = GameManager.Random.Next(100) >= 50;
        InitializeGame(playSecond);
    }

    private void InitializePlayer(Player player, JsonPlayer data)
    {
        ((NetworkPlayer)player).Initialize(data);

        player.SetName(data.PlayerName);
    }

    private void StartGame()
    {
        AttachHeroesEvent();
        HideError();
        StartNewTurn();
    }

    private void QueuedAction(Action action)
    {
        // Any earlier queued action, or a busy active player, defers this one so actions keep
        // their arrival order.
        if (_actionQueue.Any() || GameManager.ActivePlayer.state != Player.STATE.Ready)
        {
            _actionQueue.Enqueue(() => action());
        }
        else
        {
            action();
        }
    }

    private void SwitchCristals(GameAction action)
    {
        QueuedAction(delegate
         {
             Debug.Log("Execute SwitchCristals");
             var cristalManager = GameManager.ActivePlayer.cristalManager;
             // The coordinates are nullable, and .Value throws if the server omitted them.
             cristalManager.SelectStartCristal(action.XStart.Value, action.YStart.Value);
             cristalManager.SelectEndCristal(action.XEnd.Value, action.YEnd.Value);
             cristalManager.SwitchCristalsAndCheckMatches();
         });
    }

    private void SwitchHeroes(GameAction action)
    {
        QueuedAction(delegate
        {
            Debug.Log("Execute SwitchHeroes");
            var heroManager = GameManager.ActivePlayer.heroManager;
            heroManager.SelectFirstHero(action.XStart.Value);
            heroManager.SelectTargetHero(action.XEnd.Value);
            heroManager.TrySwitchHeroes();
        });
    }

    private void UseDragonPower(GameAction action)
    {
        QueuedAction(delegate
        {
            Debug.Log("Execute UseDragonPower");
            GameManager.ActivePlayer.TriggerPower();
        });
    }

    private void UseItem(GameAction action)
    {
        QueuedAction(delegate
        {
            Debug.Log("Execute UseItem");
            GameManager.ActivePlayer.UseItem();
        });
    }

    public void EndTurn(GameAction action = null)
    {
        QueuedAction(delegate
        {
            Debug.Log("Execute EndTurn");
            // Calls the base method so the override does not post EndTurn back to the server;
            // ListeningHub has already disabled itself in TriggerAction.
            base.EndCurrentTurn();
        });
    }

    private void HandleQuit()
    {
        Debug.Log("Execute HandleQuit");

        // A quit received before the match started triggers a new join.
        if (!_hasStarted)
        {
            InitializePlayers();
        }
        else if (!_hasEnded)
        {
            // Handle mid combat quit

            HideError();

            timer.Pause(true);
            // Player1 is set Busy so checks that require Ready, such as TriggerPower, refuse
            // further input.
            Player1.state = Player.STATE.Busy;
            DisplayVictory(Player1);
            timer.ForcePause(false);
        }
    }

    private void DisplayError(string error)
    {
        DisplayMessage($"<color=#ff0000ff>{error}</color>");
    }

    private void DisplayMessage(string message)
    {
        // Messages are ignored once the match has ended.
        if (!_hasEnded)
        {
            _networkText.text = message;
            _panel.gameObject.SetActive(true);
        }
    }

    private void HideError()
    {
        _panel.Disable();
    }
}
