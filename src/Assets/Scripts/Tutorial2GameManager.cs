/*
 * Runs a scripted tutorial by moving an index, step, through the instructions list. A non-null
 * entry shows its translated text and a tap advances step; a null entry hands control to the
 * matching case in Update's switch, which drives the players, enables the board for one guided
 * move or waits for a condition before advancing. New_Game sets up both players and fills their
 * boards from fixed strings. CalculateNextAttack and AlertNewPlayerTurn also advance step, so the
 * script moves forward both from Update and from game events. The last steps raise
 * AIManager.TutorialLevel, save, and return home.
 */
using System.Collections.Generic;
using Entity;
using UnityEngine;

public class Tutorial2GameManager : ScriptedGameManager
{
    /// <summary>
    /// Set in the New_Game branch of Update; the guided moves below point this one at the expected
    /// start and end cristals.
    /// </summary>
    private ScriptedCristalManager _scriptedCristalManager1;
    private ScriptedCristalManager _scriptedCristalManager2;

	/// <summary>
	/// At step 0 a new turn changes nothing; at any other step it advances step and sets Playing.
	/// This is how step 24 moves on, since case 24 does not advance step itself.
	/// </summary>
	protected override void AlertNewPlayerTurn()
	{
		switch (step)
		{
			case 0:
				break;
			default:
				step++;
				GameState = GAME_STATE.Playing;
				break;
		}
	}
	
    protected override void Start()
    {
        gameObject.AddComponent<HandManager>();
        // Indexed by step, as the trailing comments show. A null entry means the step is handled
        // in Update's switch. Entries 28 and 40 also carry StartHand and EndHand positions.
        instructions = new List<Instruction>
        {
            new Instruction
            {
                Text = "[T2.1]",
            },//0
            null,//1
            null,//2
            new Instruction
            {
                Text = "[T2.2]",
            },//3
            null,//4
            null,//5
            new Instruction
            {
                Text = "[T2.3]",
            },//6
            null,//7
            null,//8
            new Instruction
            {
                Text = "[T2.4]",
            },//9
            new Instruction
            {
                Text = "[T2.5]",
            },//10
            null,//11
            null,//12
            null,//13
            new Instruction
            {
                Text = "[T2.6]",
            },//14
            new Instruction
            {
                Text = "[T2.7]",
            },//15
            null, //16
            new Instruction
            {
                Text = "[T2.8]",
            }, //17
            null, //18
            new Instruction
            {
                Text = "[T2.9]",
            }, //19
            null, //20
            new Instruction
            {
                Text = "[T2.10]",
            }, //21
            null, //22
            new Instruction
            {
                Text = "[T2.11]",
            }, //23
            null, //24
            null, //25
            null, //26
            new Instruction
            {
                Text = "[T2.12]",
            }, //27
            new Instruction
            {
                Text = "[T2.13]",
                StartHand = new Vector3(-6.07f, 4.21f, -1f),
                EndHand = new Vector3(-6.07f, 3.91f, -1f)
            }, //28
            null, //29
            new Instruction
            {
                Text = "[T2.14]",
            }, //30
            new Instruction
            {
                Text = "[T2.15]",
            }, //31
            new Instruction
            {
                Text = "[T2.16]",
            }, //32
            new Instruction
            {
                Text = "[T2.17]",
            }, //33
            null, //34
            null, //35
            null, //36
            null, //37
            null, //38
            new Instruction
            {
                Text = "[T2.18]",
            }, //39
            new Instruction
            {
                Text = "[T2.19]",
                StartHand = new Vector3(0.1f, 3.7f, -1f),
                EndHand = new Vector3(0.1f, 3.4f, -1f)
            }, //40
            new Instruction
            {
                Text = "[T2.20]",
            }, //41
            null, //42
        };
        // The instructions list is built before base.Start runs.
        base.Start();
        //Ensure to not go in the new turn
        playerPerRound = 2;
    }

    protected override void Update()
    {
        if (GameState == GAME_STATE.New_Turn)
        {
            base.Update();
        }
        else if (GameState == GAME_STATE.New_Game)
        {
            // Player2 is made active first, and both players are initialized before hero events
            // are attached. Each board is then filled from a fixed string, so every run starts
            // from the same layout.
            ActivePlayer = Player2;
            InactivePlayer = Player1;
            Player1.Initialize();
            Player2.Initialize();
            AttachHeroesEvent();
            GameState = GAME_STATE.Playing;
            _scriptedCristalManager1 = Player1.GetComponentInChildren<ScriptedCristalManager>();
            _scriptedCristalManager2 = Player2.GetComponentInChildren<ScriptedCristalManager>();
            _scriptedCristalManager1.InitializeScriptedCristals("pprpgpprgrrgprryprpgpprrggpprgryprgyypyrygprygryy");
            _scriptedCristalManager2.InitializeScriptedCristals("rrpgrrbgbbppgpgprbpbgbpgprgbrbppggppgrrgbggbrgppg");
        }
        else if (GameState == GAME_STATE.Playing)
        {
            // step indexes the list directly, so it must stay between 0 and 42. An out-of-range
            // step throws instead of yielding null.
            var currentInstruction = instructions?[step];
            if (currentInstruction != null)
            {
                // The text is redisplayed only when the entry changes, so it is not restarted
                // every frame.
                if (prevInstruction != currentInstruction)
                {
                    DisplayInstructions(currentInstruction);
                    prevInstruction = currentInstruction;
                }
                // Taps only count once Text holds the translated text of the current entry. The
                // first tap while text is still appearing shows it all, and a later tap advances
                // step.
                if (Text.text == Translator.Get(prevInstruction.Text))
                {
                    if (InputManager.GetButtonDownPosition() != null)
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
            else
            {
                switch (step)
                {
                    // The turn starts with 3 actions, but the board and heroes are disabled at
                    // once so nothing can be played before the next instructions.
                    case 1:
                        MaxActionsPerTurn = 3;
                        StartNewTurn();
                        GameManager.ActivePlayer.GetComponentInChildren<CristalManager>().enabled = false;
                        GameManager.ActivePlayer.GetComponentInChildren<HeroManager>().enabled = false;
                        step++;
                        break;
                    case 2:
                        // Waits until the player is Ready, then holds it Busy while instruction 3
                        // is read.
                        if (GameManager.ActivePlayer.state == Player.STATE.Ready)
                        {
                            GameManager.ActivePlayer.state = Player.STATE.Busy;
                            step++;
                        }
                        break;
                    // Guided move pattern: enable the scripted manager, set the expected start and
                    // end cristals, show the hand, then let the player act. The following step
                    // waits for one fewer action and a Ready player, then disables the board
                    // again. With 3 actions, step 5 waits for 2, step 8 for 1 and step 12 for 0.
                    case 4:
                        _scriptedCristalManager1.enabled = true;
                        _scriptedCristalManager1.expectedStartCristal = _scriptedCristalManager1.cristals[6, 2];
                        _scriptedCristalManager1.expectedEndCristal = _scriptedCristalManager1.cristals[5, 2];
                        _scriptedCristalManager1.ShowHand();
                        GameManager.ActivePlayer.state = Player.STATE.Ready;
                        step++;
                        break;
                    case 5:
                        if (GameManager.ActivePlayer.actionsLeft == 2 && GameManager.ActivePlayer.state == Player.STATE.Ready)
                        {
                            GameManager.ActivePlayer.GetComponentInChildren<CristalManager>().enabled = false;
                            step++;
                        }
                        break;
                    case 7:
                        _scriptedCristalManager1.enabled = true;
                        _scriptedCristalManager1.expectedStartCristal = _scriptedCristalManager1.cristals[0, 4];
                        _scriptedCristalManager1.expectedEndCristal = _scriptedCristalManager1.cristals[0, 3];
                        _scriptedCristalManager1.ShowHand();
                        GameManager.ActivePlayer.state = Player.STATE.Ready;
                        step++;
                        break;
                    case 8:
                        if (GameManager.ActivePlayer.actionsLeft == 1 && GameManager.ActivePlayer.state == Player.STATE.Ready)
                        {
                            GameManager.ActivePlayer.GetComponentInChildren<CristalManager>().enabled = false;
                            step++;
                        }
                        break;
                    case 11:
                        _scriptedCristalManager1.enabled = true;
                        _scriptedCristalManager1.expectedStartCristal = _scriptedCristalManager1.cristals[4, 3];
                        _scriptedCristalManager1.expectedEndCristal = _scriptedCristalManager1.cristals[4, 2];
                        _scriptedCristalManager1.ShowHand();
                        GameManager.ActivePlayer.state = Player.STATE.Ready;
                        step++;
                        break;
                    case 12:
                        if (GameManager.ActivePlayer.actionsLeft == 0 && GameManager.ActivePlayer.state == Player.STATE.Ready)
                            step++;
                        break;
                    case 13:
                        // Game and player stay Busy while the screen resets. step 14 is reached
                        // only from the ResetScreen callback, once the reset has finished.
                        GameState = GAME_STATE.Busy;
                        GameManager.ActivePlayer.state = Player.STATE.Busy;
                        GameManager.ActivePlayer.ResetScreen(delegate ()
                        {
                            GameState = GAME_STATE.Playing;
                            step++;
                        });
                        break;
                    // Steps 16, 18, 20 and 22 each ask for one attack, index 0 to 3. GameState is
                    // set to Busy first, so this case runs only once.
                    case 16:
                        GameState = GAME_STATE.Busy;
                        CalculateNextAttack(0);
                        break;
                    case 18:
                        GameState = GAME_STATE.Busy;
                        CalculateNextAttack(1);
                        break;
                    case 20:
                        GameState = GAME_STATE.Busy;
                        CalculateNextAttack(2);
                        break;
                    case 22:
                        GameState = GAME_STATE.Busy;
                        CalculateNextAttack(3);
                        break;
                    // Resets the turn without advancing step.
                    case 24:
                        ReinitializeTurn(false);
                        break;
                    case 25:
                        // A new turn begins. Step 26 then waits for Ready and refills the active
                        // player's board from another fixed string.
                        BeginNewTurn();
                        step++;
                        break;
                    case 26:
                        if (GameManager.ActivePlayer.state == Player.STATE.Ready)
                        {
                            GameManager.ActivePlayer.GetComponentInChildren<ScriptedCristalManager>().InitializeScriptedCristals("gyrpryyryyggrygrrggrpyggrpgrpryrrgprpgypypgpgppyg");
                            step++;
                        }

                        break;
                    case 29:
                        // Waits until the active player no longer holds an item.
                        if (!GameManager.ActivePlayer.HasItem)
                            step++;
                        break;
                    case 34:
                        // Same guided move pattern as steps 4 to 12, now with two moves, from 5,2
                        // to 4,2 and then from 4,2 to 3,2.
                        _scriptedCristalManager1.enabled = true;
                        _scriptedCristalManager1.expectedStartCristal = _scriptedCristalManager1.cristals[5, 2];
                        _scriptedCristalManager1.expectedEndCristal = _scriptedCristalManager1.cristals[4, 2];
                        _scriptedCristalManager1.ShowHand();
                        GameManager.ActivePlayer.state = Player.STATE.Ready;
                        step++;
                        break;
                    case 35:
                        if (GameManager.ActivePlayer.actionsLeft == 2 && GameManager.ActivePlayer.state == Player.STATE.Ready)
                        {
                            GameManager.ActivePlayer.GetComponentInChildren<CristalManager>().enabled = false;
                            step++;
                        }
                        break;
                    case 36:
                        _scriptedCristalManager1.enabled = true;
                        _scriptedCristalManager1.expectedStartCristal = _scriptedCristalManager1.cristals[4, 2];
                        _scriptedCristalManager1.expectedEndCristal = _scriptedCristalManager1.cristals[3, 2];
                        _scriptedCristalManager1.ShowHand();
                        GameManager.ActivePlayer.state = Player.STATE.Ready;
                        step++;
                        break;
                    case 37:
                        if (GameManager.ActivePlayer.actionsLeft == 1 && GameManager.ActivePlayer.state == Player.STATE.Ready)
                        {
                            GameManager.ActivePlayer.GetComponentInChildren<CristalManager>().enabled = false;
                            step++;
                        }
                        break;
                    case 38:
                        // Shows the achievement, raises the tutorial level and saves player data.
                        // step then advances, so this runs once.
                        SyncManager.Current().DisplayAchievement("CgkIh8K9rtsKEAIQAw", 1); 
                        AIManager.TutorialLevel++;
                        PlayerInfo.PlayerData.Save();
                        step++;
                        break;
                    case 42:
                        // step is not advanced here, so it stays on 42, the last valid index, and
                        // the home load is requested on each frame until the scene changes.
                        Navigation.Current().LoadHome();
                        break;
                    default:
                        base.Update();
                        break;
                }
                // Runs on every frame that reaches a scripted step, so no instruction text stays
                // on screen during scripted play.
                HideInstructions();
            }
        }
        else
            base.Update();
    }

    /// <summary>
    /// Maps each attack step to the only attack index it may run.
    /// </summary>
    private Dictionary<int,int> _allowedAttackByStep = new Dictionary<int, int>
    {
        {16, 0},
        {18, 1},
        {20, 2},
        {22, 3}
    };

	protected override void CalculateNextAttack(int i)
    {
	    // Only the attack mapped to the current step reaches the base. Any other index, or a step
	    // missing from the map, returns to Playing and advances step. For example, step 16 with i
	    // = 1 moves to step 17.
	    if (_allowedAttackByStep.TryGetValue(step, out var allowedAttack) && allowedAttack == i)
	    {
	        base.CalculateNextAttack(i);
	        return;
	    }
	    GameState = GAME_STATE.Playing;
	    step++;
    }

    /// <summary>
    /// Left empty, so the base victory display never runs in this tutorial.
    /// </summary>
    public override void DisplayVictory(Player player)
    {
    }
}
