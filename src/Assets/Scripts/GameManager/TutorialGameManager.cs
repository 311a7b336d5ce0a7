/*
 * Drives a scripted tutorial match as a step machine over step, which indexes the instructions
 * list built in Start. While the game is Playing, a non-null entry shows its translated text and
 * advances on a tap; a null entry falls through to the switch in Update, which loads boards, shows
 * guiding hands, plays scripted moves, waits on actionsLeft and player state, or starts attacks.
 * Switch cases and the keys of _allowedAttackByStep are positions in that list, so adding or
 * removing an entry shifts every later step. The overrides gate attacks to their planned steps and
 * advance one step per new player turn.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// step, instructions, prevInstruction, GameState, Player1, Player2 and the other members used here
/// without a declaration come from ScriptedGameManager or its ancestors.
/// </summary>
public class TutorialGameManager : ScriptedGameManager
{
    /// <summary>
    /// Player1's scripted board, cached during match setup in Update; the guided switches and the
    /// later board reload in case 57 go through it.
    /// </summary>
    private ScriptedCristalManager _scriptedCristalManager1;
    /// <summary>
    /// Player2's scripted board, used only to load Player2's starting layout during setup.
    /// </summary>
    private ScriptedCristalManager _scriptedCristalManager2;
    /// <summary>
    /// Maps a step to the only attack index CalculateNextAttack will pass to the base at that step;
    /// for example, at step 36 only index 2 gets through.
    /// </summary>
    private Dictionary<int, int> _allowedAttackByStep;

    public TutorialGameManager()
    {
        // Keys must equal the switch cases that call CalculateNextAttack and values the arguments
        // they pass, so any shift in the instructions list means updating both.
        _allowedAttackByStep = new Dictionary<int, int>() { { 31, 0 }, { 33, 1 }, { 36, 2 }, { 38, 3 }, { 77, 0 }, { 79, 1 } };
    }

    /// <summary>
    /// Every new player turn moves the script on by one step and puts the game back into Playing,
    /// whatever the current step; this is one of the ways a step left Busy by an attack case gets
    /// resumed.
    /// </summary>
    protected override void AlertNewPlayerTurn()
    {
        switch (step)
        {
            default:
                step++;
                GameState = GAME_STATE.Playing;
                break;
        }
    }

    /// <summary>
    /// The script is built before base.Start runs, and each entry's list position is its step
    /// number, which ties every switch case in Update to these positions.
    /// </summary>
    protected override void Start()
    {
        gameObject.AddComponent<HandManager>();
        // Text values are translation keys passed to Translator.Get. A null entry hands control to
        // the switch in Update: entries 3 and 4 are null and run as case 3 (start the turn) and
        // case 4 (block input). Entries 21, 43, 85 and 86 are null with no case and go to
        // base.Update through the default branch.
        instructions = new List<ScriptedGameManager.Instruction>
        {
            {
                // Initialisation
                new ScriptedGameManager.Instruction
                {
                    // Steps 0 to 2 are text only; the player taps through them before case 3
                    // starts the first turn.
                    Text = "[T1.1]"
                }
            },
            {
                new ScriptedGameManager.Instruction
                {
                    Text = "[T1.2]"
                }
            },
            {
                new ScriptedGameManager.Instruction
                {
                    Text = "[T1.3]"
                }
            },
            {
                null
            },
            {
                null
            },
            {
                new ScriptedGameManager.Instruction
                {
                    Text = "[T1.4]"
                }
            },
            {
                new ScriptedGameManager.Instruction
                {
                    Text = "[T1.5]"
                }
            },
            {
                null
            },
            {
                null
            },
            {
                new ScriptedGameManager.Instruction
                {
                    Text = "[T1.6]"
                }
            },
            {
                new ScriptedGameManager.Instruction
                {
                    // Entries with StartHand and EndHand pass two positions along with the text to
                    // DisplayInstructions; here the two differ only in y, by 0.3.
                    Text = "[T1.7]",
                    StartHand = new Vector3(-2.534021f, -1.53f, -1f),
                    EndHand = new Vector3(-2.534021f, -1.83f, -1f),
                }
            },
            {
                new ScriptedGameManager.Instruction
                {
                    Text = "[T1.8]",
                    StartHand = new Vector3(-4.47f, 4f, -1f),
                    EndHand = new Vector3(-4.47f, 3.7f, -1f),
                }
            },
            {
                new ScriptedGameManager.Instruction
                {
                    Text = "[T1.9]"
                }
            },
            {
                null
            },
            {
                null
            },
            {
                new ScriptedGameManager.Instruction
                {
                    Text = "[T1.10]",
                    StartHand = new Vector3(-4.47f, 4f, -1f),
                    EndHand = new Vector3(-4.47f, 3.7f, -1f)
                }
            },
            {
                new ScriptedGameManager.Instruction
                {
                    Text = "[T1.11]"
                }
            },
            {
                null
            },
            {
                null
            },
            {
                new ScriptedGameManager.Instruction
                {
                    Text = "[T1.12]",
                    StartHand = new Vector3(0.06f, 3.342789f, -1f),
                    EndHand = new Vector3(0.06f, 3.650692f, -1f)
                }
            },
            {
                new ScriptedGameManager.Instruction
                {
                    Text = "[T1.13]"
                }
            },
            {
                null
            },
            {
                new ScriptedGameManager.Instruction
                {
                    Text = "[T1.14]"
                }
            },
            {
                null
            },
            {
                null
            },
            {
                null
            },
            {
                null
            },
            {
                new ScriptedGameManager.Instruction
                {
                    Text = "[T1.15]"
                }
            },
            {
                null
            },
            {
                new ScriptedGameManager.Instruction
                {
                    // Unlike the other hand entries, these two points differ in x, from -0.8755814
                    // to 0.8755814, rather than in y.
                    Text = "[T1.16]",
                    StartHand = new Vector3(-0.8755814f, -1.423733f, -1f),
                    EndHand = new Vector3(0.8755814f, -1.423733f, -1f),
                }
            },
            {
                new ScriptedGameManager.Instruction
                {
                    Text = "[T1.17]",
                    StartHand = new Vector3(-2.53f, -1.39f, -1f),
                    EndHand = new Vector3(-2.53f, -1.69f, -1f),
                }
            },
            {
                null
            },
            {
                new ScriptedGameManager.Instruction
                {
                    Text = "[T1.18]"
                }
            },
            {
                null
            },
            {
                new ScriptedGameManager.Instruction
                {
                    Text = "[T1.19]"
                }
            },
            {
                new ScriptedGameManager.Instruction
                {
                    Text = "[T1.20]",
                    StartHand = new Vector3(2.83f, -0.89f, -1f),
                    EndHand = new Vector3(2.83f, -1.29f, -1f),
                }
            },
            {
                null
            },
            {
                new ScriptedGameManager.Instruction
                {
                    Text = "[T1.21]",
                    StartHand = new Vector3(-2.65f, 0.87f, -1f),
                    EndHand = new Vector3(-2.65f, 0.57f, -1f),
                }
            },
            {
                null
            },
            {
                new ScriptedGameManager.Instruction
                {
                    Text = "[T1.22]",
                    StartHand = new Vector3(2.15f, 1.55f, -1f),
                    EndHand = new Vector3(2.15f, 1.25f, -1f),
                }
            },
            {
                new ScriptedGameManager.Instruction
                {
                    Text = "[T1.23]"
                }
            },
            {
                new ScriptedGameManager.Instruction
                {
                    Text = "[T1.24]"
                }
            },
            {
                null
            },
            {
                null
            },
            {
                null
            },
            {
                null
            },
            {
                new ScriptedGameManager.Instruction
                {
                    Text = "[T1.25]"
                }
            },
            {
                null
            },
            {
                new ScriptedGameManager.Instruction
                {
                    Text = "[T1.26]"
                }
            },
            {
                new ScriptedGameManager.Instruction
                {
                    Text = "[T1.27]"
                }
            },
            {
                null
            },
            {
                null
            },
            {
                null
            },
            {
                null
            },
            {
                new ScriptedGameManager.Instruction
                {
                    Text = "[T1.28]"
                }
            },
            {
                null
            },
            {
                null
            },
            {
                null
            },
            {
                new ScriptedGameManager.Instruction()
                {
                    Text = "[T1.29]"
                }
            },
            {
                new ScriptedGameManager.Instruction
                {
                    Text = "[T1.30]"
                }
            },
            {
                null
            },
            {
                null
            },
            {
                new ScriptedGameManager.Instruction
                {
                    Text = "[T1.31]",
                    StartHand = new Vector3(-2.52f, 0.39f, -1f),
                    EndHand = new Vector3(-2.52f, 0.09f, -1f),
                }
            },
            {
                new ScriptedGameManager.Instruction
                {
                    Text = "[T1.32]",
                    StartHand = new Vector3(-2.52f, -1.5f, -1f),
                    EndHand = new Vector3(-2.52f, -1.8f, -1f),
                }
            },
            {
                null
            },
            {
                null
            },
            {
                new ScriptedGameManager.Instruction
                {
                    Text = "[T1.33]",
                    StartHand = new Vector3(-4.47f, 4f, -1f),
                    EndHand = new Vector3(-4.47f, 3.7f, -1f),
                }
            },
            {
                new ScriptedGameManager.Instruction
                {
                    Text = "[T1.34]",
                    StartHand = new Vector3(-4.47f, 4f, -1f),
                    EndHand = new Vector3(-4.47f, 3.7f, -1f),
                }
            },
            {
                null
            },
            {
                new ScriptedGameManager.Instruction
                {
                    Text = "[T1.35]"
                }
            },
            {
                new ScriptedGameManager.Instruction
                {
                    Text = "[T1.36]"
                }
            },
            {
                new ScriptedGameManager.Instruction
                {
                    Text = "[T1.37]",
                    StartHand = new Vector3(-2.18f, -2.14f, -1f),
                    EndHand = new Vector3(-2.18f, -2.44f, -1f),
                }
            },
            {
                new ScriptedGameManager.Instruction
                {
                    Text = "[T1.38]",
                    StartHand = new Vector3(-2.18f, -2.14f, -1f),
                    EndHand = new Vector3(-2.18f, -2.44f, -1f),
                }
            },
            {
                null
            },
            {
                null
            },
            {
                null
            },
            {
                null
            },
            {
                null
            },
            {
                new ScriptedGameManager.Instruction
                {
                    Text = "[T1.40]"
                }
            },
            {
                null
            },
            {
                null
            },
            {
                new ScriptedGameManager.Instruction
                {
                    Text = "[T1.41]"
                }
            },
            {
                new ScriptedGameManager.Instruction
                {
                    Text = "[T1.42]"
                }
            },
            {
                new ScriptedGameManager.Instruction
                {
                    Text = "[T1.43]"
                }
            },
            {
                null
            },
            {
                null
            },
            {
                null
            },
        };

        // instructions is already assigned when base.Start executes.
        base.Start();
        // Assigned after base.Start, so this value replaces whatever base.Start may set.
        playerPerRound = 2;
    }

    /// <summary>
    /// Routes by GameState: New_Turn and any state other than None and Playing go to base.Update,
    /// None does the one-time match setup, and Playing runs the script. Cases that wait on a
    /// callback or an attack set Busy, which sends later frames to base.Update instead of
    /// re-running the case.
    /// </summary>
    protected override void Update()
    {
        if (GameState == GAME_STATE.New_Turn)
        {
            base.Update();
        }

        else if (GameState == GAME_STATE.None)
        {
            // Player2 starts as the active player, and both players are initialized and hero
            // events attached before the state becomes Playing; setting Playing keeps this setup
            // from running on later frames.
            GameManager.ActivePlayer = Player2;
            GameManager.InactivePlayer = Player1;
            Player1.Initialize();
            Player2.Initialize();
            AttachHeroesEvent();
            GameState = GAME_STATE.Playing;
            // Both scripted boards are looked up after Initialize and loaded from fixed layout
            // strings, so the cristal coordinates used by the guided and scripted switches refer
            // to a known board.
            _scriptedCristalManager1 = Player1.GetComponentInChildren<ScriptedCristalManager>();
            _scriptedCristalManager2 = Player2.GetComponentInChildren<ScriptedCristalManager>();
            _scriptedCristalManager1.InitializeScriptedCristals("rprppybrryybrbyybybpyryyrppbbrpbpypbbryrryybyppyp");
            _scriptedCristalManager2.InitializeScriptedCristals("bpbbrrbrbprrppprprgrpbgrgrpbpgpgprbpprbrggbgrbrbb");
        }

        else if (GameState == GAME_STATE.Playing)
        {
            // The null-conditional only covers a null list; otherwise step must be a valid index,
            // and a null entry means the switch below handles this step.
            Instruction currentInstruction = instructions?[step];

            if (currentInstruction != null)
            {
                // The comparison is by reference, so the text is shown once, when step first lands
                // on a new entry, not on every frame.
                if (prevInstruction != currentInstruction)
                {
                    DisplayInstructions(currentInstruction);
                    this.prevInstruction = currentInstruction;
                }

                // Activate the step when the text is fully displayed and the screen is tapped
                if (Text.fullText == Translator.Get(this.prevInstruction.Text))
                {
                    // A tap while the text is still being revealed shows all of it, and only a
                    // later tap advances step. The fullText check above keeps a tap from counting
                    // before this instruction's translated text is the one on screen.
                    if (InputManager.GetButtonDownPosition().HasValue)
                    {
                        if (Text.isAllDisplayed)
                        {
                            step++;
                        }
                        else
                        {
                            Text.DisplayAll();
                        }
                    }
                }
            }
            else
            {
                // Each case handles one null entry. Waiting cases re-check their condition every
                // frame and advance when it holds, while one-shot cases do their work and advance
                // at once.
                switch (step)
                {
                    // Start the turn for the turn explanation
                    case 3:
                        // The waits that follow expect actionsLeft to go 3, 2, 1, 0 as the guided
                        // moves of this turn are made (cases 8, 14 and 18).
                        MaxActionsPerTurn = 3;
                        StartNewTurn();
                        step++;
                        break;

                    // Prevent input from the user
                    case 4:
                        // A little trick to keep the GameState to "Playing" in order to keep some processing of the DynamicCristalFalling
                        if (GameManager.ActivePlayer.state == Player.STATE.Ready)
                        {
                            // step stays here until the active player reports Ready; marking the
                            // player Busy then blocks input until case 7 sets Ready again.
                            GameManager.ActivePlayer.state = Player.STATE.Busy;
                            step++;
                        }
                        break;

                    // Display hand for a cristal switch
                    case 7:
                        // Both expected cristals, cristals[6, 6] to cristals[5, 6], are set before
                        // ShowHand is called, and setting Ready lifts the input block from case 4.
                        _scriptedCristalManager1.expectedStartCristal = _scriptedCristalManager1.cristals[6, 6];
                        _scriptedCristalManager1.expectedEndCristal = _scriptedCristalManager1.cristals[5, 6];
                        _scriptedCristalManager1.ShowHand();
                        GameManager.ActivePlayer.state = Player.STATE.Ready;
                        step++;
                        break;

                    // Pause while the player examines the cristals
                    case 8:
                        // Waits for the first of the three actions to be spent, then disables the
                        // active player's CristalManager while the texts of steps 9 to 12 are
                        // shown.
                        if (GameManager.ActivePlayer.actionsLeft == 2)
                        {
                            GameManager.ActivePlayer.GetComponentInChildren<CristalManager>().enabled = false;
                            step++;
                        }
                        break;

                    // Display hand to switch a second cristal
                    case 13:
                        // Re-enables the CristalManager disabled in case 8 before guiding the
                        // second switch, cristals[1, 1] to cristals[1, 0].
                        GameManager.ActivePlayer.GetComponentInChildren<CristalManager>().enabled = true;
                        _scriptedCristalManager1.expectedStartCristal = _scriptedCristalManager1.cristals[1, 1];
                        _scriptedCristalManager1.expectedEndCristal = _scriptedCristalManager1.cristals[1, 0];
                        _scriptedCristalManager1.ShowHand();
                        GameManager.ActivePlayer.state = Player.STATE.Ready;
                        step++;
                        break;

                    // Pause while the player examines the cristals
                    case 14:
                        // Unlike case 8, this also waits for Ready, so the board is disabled only
                        // once the player is back to Ready after the second switch.
                        if (GameManager.ActivePlayer.actionsLeft == 1 && GameManager.ActivePlayer.state == Player.STATE.Ready)
                        {
                            GameManager.ActivePlayer.GetComponentInChildren<CristalManager>().enabled = false;
                            step++;
                        }
                        break;

                    // Display hand for hero exchange
                    case 17:
                        // HeroManager is enabled before the guided hero swap, Heroes[3] to
                        // Heroes[1], is set on the active player's ScriptedHeroManager.
                        GameManager.ActivePlayer.GetComponentInChildren<HeroManager>().enabled = true;
                        var scriptedHeroManager = GameManager.ActivePlayer.GetComponentInChildren<ScriptedHeroManager>();
                        scriptedHeroManager.expectedStartHero = scriptedHeroManager.Heroes[3];
                        scriptedHeroManager.expectedEndHero = scriptedHeroManager.Heroes[1];
                        scriptedHeroManager.ShowHand();
                        GameManager.ActivePlayer.state = Player.STATE.Ready;
                        step++;
                        break;

                    // Pause while the player examines xp gain
                    case 18:
                        // After the last action, clears the expected heroes so the guided pair
                        // does not stay set into the later steps.
                        if (GameManager.ActivePlayer.actionsLeft == 0 && GameManager.ActivePlayer.state == Player.STATE.Ready)
                        {
                            scriptedHeroManager = GameManager.ActivePlayer.GetComponentInChildren<ScriptedHeroManager>();
                            scriptedHeroManager.expectedStartHero = null;
                            scriptedHeroManager.expectedEndHero = null;

                            step++;
                        }
                        break;
                    // Start a new turn and start "gravity"
                    case 23:
                        // Starts a new turn and makes the first of three scripted switches at
                        // once. Cases 24 and 25 make the next two, each only after actionsLeft has
                        // dropped by one and the player is Ready, and case 26 waits for
                        // actionsLeft 0.
                        StartNewTurn();
                        GameManager.ActivePlayer.GetComponentInChildren<ScriptedCristalManager>().SwitchCristals(0, 2, 0, 3);
                        step++;
                        break;

                    case 24:
                        if (GameManager.ActivePlayer.actionsLeft == 2 && GameManager.ActivePlayer.state == Player.STATE.Ready)
                        {
                            GameManager.ActivePlayer.GetComponentInChildren<ScriptedCristalManager>().SwitchCristals(1, 5, 1, 6);
                            step++;
                        }
                        break;

                    // Start "gravity"
                    case 25:
                        if (GameManager.ActivePlayer.actionsLeft == 1 && GameManager.ActivePlayer.state == Player.STATE.Ready)
                        {
                            GameManager.ActivePlayer.GetComponentInChildren<ScriptedCristalManager>().SwitchCristals(4, 3, 4, 4);
                            step++;
                        }
                        break;

                    case 26:
                        if (GameManager.ActivePlayer.actionsLeft == 0 && GameManager.ActivePlayer.state == Player.STATE.Ready)
                        {
                            step++;
                        }
                        break;

                    // Reinitialize the turns before disabling player input
                    case 28:
                        // Busy is set first so Update stops entering this case while ResetScreen
                        // works; its callback restores Playing and advances step. Without Busy,
                        // ResetScreen would be called again on every frame until the callback ran.
                        GameState = GAME_STATE.Busy;
                        GameManager.ActivePlayer.ResetScreen(() =>
                        {
                            GameState = GAME_STATE.Playing;
                            step++;
                        });
                        break;

                    // Attack for player 2
                    case 31:
                        // Busy keeps this case from calling again on the next frame. The case does
                        // not advance step itself, so the script resumes only once something
                        // restores Playing and moves step on, such as AlertNewPlayerTurn or the
                        // fallback in CalculateNextAttack.
                        GameState = GAME_STATE.Busy;
                        CalculateNextAttack(0);
                        break;

                    // Attack for player 2
                    case 33:
                        // Same pattern as case 31 with attack index 1, which the map allows at
                        // step 33.
                        GameState = GAME_STATE.Busy;
                        CalculateNextAttack(1);
                        break;

                    // Automated power up by magus
                    case 36:
                        // Index 2, matching the map entry for step 36.
                        GameState = GAME_STATE.Busy;
                        CalculateNextAttack(2);
                        break;

                    // Automated power up by magus
                    case 38:
                        // Index 3, matching the map entry for step 38.
                        GameState = GAME_STATE.Busy;
                        CalculateNextAttack(3);
                        break;

                    // Player one playing with magus automation
                    case 42:
                        // GameState is left Busy after this case, so step 43, a null entry with no
                        // case, is only processed once GameState changes again.
                        GameState = GAME_STATE.Busy;

                        // To force power ups on the next phase
                        ReinitializeTurn(true);
                        step++;
                        break;

                    // Starts a turn; case 45 then holds the script until the active player is
                    // Ready, before the text at step 46.
                    case 44:
                        StartNewTurn();
                        step++;
                        break;

                    // Wait for player to be ready
                    case 45:
                        if (GameManager.ActivePlayer.state == Player.STATE.Ready)
                        {
                            step++;
                        }
                        break;

                    // Loads a new fixed layout on the active player's board so the scripted
                    // switches in cases 50 and 52 act on known cristals.
                    case 47:
                        GameManager.ActivePlayer.GetComponentInChildren<ScriptedCristalManager>().InitializeScriptedCristals("pbrgprbpgrgrrbrgpbgbpprbrpgbbpprprrbprgbrgggppbbg");
                        step++;
                        break;
                    // Cases 50 to 56 play a full turn automatically: a switch, a wait for
                    // actionsLeft 2, a switch, a wait for 1, a hero swap of Heroes 1 and 3, then a
                    // wait for 0. The text at step 54 falls between the second wait and the hero
                    // swap.
                    case 50:
                        GameManager.ActivePlayer.GetComponentInChildren<ScriptedCristalManager>().SwitchCristals(0, 3, 0, 2);
                        step++;
                        break;
                    case 51:
                        if (GameManager.ActivePlayer.actionsLeft == 2 && GameManager.ActivePlayer.state == Player.STATE.Ready)
                        {
                            step++;
                        }
                        break;
                    case 52:
                        GameManager.ActivePlayer.GetComponentInChildren<ScriptedCristalManager>().SwitchCristals(1, 5, 1, 6);
                        step++;
                        break;
                    case 53:
                        if (GameManager.ActivePlayer.actionsLeft == 1 && GameManager.ActivePlayer.state == Player.STATE.Ready)
                        {
                            step++;
                        }
                        break;
                    case 55:
                        GameManager.ActivePlayer.GetComponentInChildren<ScriptedHeroManager>().SwitchHeroes(1, 3);
                        step++;
                        break;
                    case 56:
                        if (GameManager.ActivePlayer.actionsLeft == 0 && GameManager.ActivePlayer.state == Player.STATE.Ready)
                        {
                            // ResetScreen starts the next turn from its callback, but step
                            // advances right away and GameState stays Playing. Case 57 can
                            // therefore run before that callback and polls until the new turn has
                            // set actionsLeft back to 3.
                            GameManager.ActivePlayer.ResetScreen(() =>
                            {
                                StartNewTurn();
                            });
                            step++;
                        }
                        break;
                    // Once the new turn is ready, Player1's board gets a fresh layout and the
                    // active player's HeroManager is disabled, so the guided steps that follow
                    // only involve cristals.
                    case 57:
                        if (GameManager.ActivePlayer.actionsLeft == 3 && GameManager.ActivePlayer.state == Player.STATE.Ready)
                        {
                            _scriptedCristalManager1.InitializeScriptedCristals("ypybryyppbpbrrrbybypyrbyprbpprrprybrpybbrrppyrryp");
                            GameManager.ActivePlayer.GetComponentInChildren<HeroManager>().enabled = false;
                            step++;
                        }
                        break;
                    // First guided switch of this turn, cristals[0, 5] to cristals[0, 4]; the
                    // scripted manager is enabled along with ShowHand so the switch can be made.
                    case 60:
                        _scriptedCristalManager1.expectedStartCristal = _scriptedCristalManager1.cristals[0, 5];
                        _scriptedCristalManager1.expectedEndCristal = _scriptedCristalManager1.cristals[0, 4];
                        _scriptedCristalManager1.ShowHand();
                        _scriptedCristalManager1.enabled = true;
                        step++;
                        break;
                    // Clears the expected pair once actionsLeft reaches 2, so the guided pair does
                    // not stay set into the next steps.
                    case 61:
                        if (GameManager.ActivePlayer.actionsLeft == 2 && GameManager.ActivePlayer.state == Player.STATE.Ready)
                        {
                            _scriptedCristalManager1.expectedStartCristal = null;
                            _scriptedCristalManager1.expectedEndCristal = null;
                            step++;
                        }
                        break;
                    // Second guided switch, cristals[3, 1] to cristals[3, 0], with the same set,
                    // show and enable sequence as case 60.
                    case 64:
                        _scriptedCristalManager1.expectedStartCristal = _scriptedCristalManager1.cristals[3, 1];
                        _scriptedCristalManager1.expectedEndCristal = _scriptedCristalManager1.cristals[3, 0];
                        _scriptedCristalManager1.ShowHand();
                        _scriptedCristalManager1.enabled = true;
                        step++;
                        break;
                    case 65:
                        if (GameManager.ActivePlayer.actionsLeft == 1 && GameManager.ActivePlayer.state == Player.STATE.Ready)
                        {
                            _scriptedCristalManager1.expectedStartCristal = null;
                            _scriptedCristalManager1.expectedEndCristal = null;
                            // After the second switch, maxPower is added to the active player's
                            // power ahead of the texts at steps 66 and 67 and the wait in case 68.
                            GameManager.ActivePlayer.AddPower(GameManager.ActivePlayer.maxPower);
                            step++;
                        }
                        break;
                    // Waits until currentPower is below 70 with the player Ready, then moves on to
                    // the texts of steps 69 to 72.
                    case 68:
                        if (GameManager.ActivePlayer.currentPower < 70 && GameManager.ActivePlayer.state == Player.STATE.Ready)
                        {
                            step++;
                        }
                        break;
                    // Third guided switch, cristals[4, 2] to cristals[4, 1]; case 74 waits for
                    // actionsLeft 0 and clears the pair.
                    case 73:
                        _scriptedCristalManager1.expectedStartCristal = _scriptedCristalManager1.cristals[4, 2];
                        _scriptedCristalManager1.expectedEndCristal = _scriptedCristalManager1.cristals[4, 1];
                        _scriptedCristalManager1.ShowHand();
                        _scriptedCristalManager1.enabled = true;
                        step++;
                        break;
                    case 74:
                        if (GameManager.ActivePlayer.actionsLeft == 0 && GameManager.ActivePlayer.state == Player.STATE.Ready)
                        {
                            _scriptedCristalManager1.expectedStartCristal = null;
                            _scriptedCristalManager1.expectedEndCristal = null;
                            step++;
                        }
                        break;
                    case 75:
                        step++;
                        break;
                    // Same Busy-then-ResetScreen pattern as case 28, so ResetScreen is not called
                    // again before its callback advances step.
                    case 76:
                        GameState = GAME_STATE.Busy;
                        GameManager.ActivePlayer.ResetScreen(() =>
                        {
                            GameState = GAME_STATE.Playing;
                            step++;
                        });
                        break;

                    // Attack for player 2
                    case 77:
                        // Attack index 0 again, allowed at step 77 by the map; like case 31, this
                        // case leaves step unchanged.
                        GameState = GAME_STATE.Busy;
                        CalculateNextAttack(0);
                        break;

                    // Attack for player 2
                    case 79:
                        // Attack index 1, allowed at step 79; step is again left for the attack's
                        // completion or the CalculateNextAttack fallback to advance.
                        GameState = GAME_STATE.Busy;
                        CalculateNextAttack(1);
                        break;

                    case 80:
                        // Transform.Find returns null when there is no child named "Dragon", and
                        // the null-conditional then skips GetComponent, so a missing dragon only
                        // skips the animation.
                        var anim = Player1.transform.Find("Dragon")?.GetComponent<Animator>();

                        if (anim != null)
                        {
                            anim.SetTrigger("Victory");
                        }

                        var dragon = Player2.transform.Find("Dragon")?.gameObject;

                        if (dragon != null)
                        {
                            dragon.AddComponent<DefeatExplosions>();
                        }

                        // XP is the sum of WorthXP over Player2's team; for example, three heroes
                        // worth 10, 20 and 30 give 60, which DistributeXP hands out before the
                        // data is synced.
                        var xp = Player2.heroManager.teamData.Sum(h => h.WorthXP);
                        DistributeXP(xp);
                        SyncManager.Current().SyncCurrentData();

                        step++;
                        break;

                    // Tutorial won
                    case 84:
                        // Sets the tutorial level to 2 and shows the victory panel here, because
                        // DisplayVictory is overridden to do nothing.
                        AIManager.TutorialLevel = 2;
                        FindObjectOfType<VictoryPanel>().Display(Translator.Get("[YouWin]"), 0, true);
                        SyncManager.Current().DisplayAchievement("ACHIEVEMENT_ID_PLACEHOLDER", 1);

                        step++;
                        break;

                    // Null entries with no case of their own (steps 21, 43, 85 and 86) go to
                    // base.Update.
                    default:
                        base.Update();
                        break;
                }
                // Called on every Playing frame spent on a null step, whichever case ran.
                HideInstructions();
            }
        }
        else
        {
            base.Update();
        }
    }

    /// <summary>
    /// Lets an attack through only when the current step maps to exactly this index, for example
    /// step 33 with i equal to 1. Any other pair skips the attack and instead sets Playing and
    /// advances step, so the script is not left Busy.
    /// </summary>
    protected override void CalculateNextAttack(int i)
    {
        if (_allowedAttackByStep.TryGetValue(step, out int expectedAttack) && expectedAttack == i)
        {
            base.CalculateNextAttack(i);
        }
        // If the step has already been calculated, just move on
        else
        {
            GameState = GAME_STATE.Playing;
            step++;
        }
    }

    /// <summary>
    /// Left empty so no victory display happens through this path; the tutorial shows its own panel
    /// in case 84.
    /// </summary>
    public override void DisplayVictory(Player player)
    {
    }
}
