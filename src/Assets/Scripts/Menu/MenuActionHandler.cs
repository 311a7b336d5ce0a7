/*
 * Menu text panel driven by numeric action ids. SelectAction remembers an id, plays the selection
 * sound, enables the OK button and shows that id's translated description. DoAction then runs
 * either the remembered id or an id passed in directly. Depending on the id, it opens achievements
 * or leaderboards, slides the parent swiping menu to a page, or starts a game mode through
 * Navigation.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuActionHandler : MonoBehaviour
{
    private Text _text;
    private int? _actionId;
    public Button okButton;
    public AlertTool alert;
    
    private void Awake()
    {
        // The label starts empty and OK stays disabled until SelectAction has stored an id.
        _text = GetComponent<Text>();
        _text.text = string.Empty;
        if (okButton != null)
        {
            okButton.interactable = false;
        }
    }

    public void SelectAction(int id)
    {
        _actionId = id;
        SoundEffectsManager.Current().Play("panneau selection");
        if (okButton != null) 
        {
            okButton.interactable = true;
        }

        var text = string.Empty;

        // Ids 10 to 12 also set AIManager.level at selection time, so the training difficulty is
        // already chosen before DoAction runs. Ids outside 0 to 18 leave the key empty.
        switch (_actionId)
        {
            case 0: text = "[AchievementsDesc]"; break;
            case 1: text = "[LeaderboardsDesc]"; break;
            case 2: text = "[HeroesDesc]"; break;
            case 3: text = "[DragonDesc]"; break;
            case 4: text = "[InventoryDesc]"; break;
            case 5: text = "[SoloDesc]"; break;
            case 6: text = "[VersusDesc]"; break;
            case 7: text = "[ArcadeDesc]"; break;
            case 8: text = "[TutorialDesc]"; break;
            case 9: text = "[IADesc]"; break;
            case 10: AIManager.level = AIPlayer.AI_LEVEL.Easy; text = "[EasyDesc]"; break;
            case 11: AIManager.level = AIPlayer.AI_LEVEL.Hard; text = "[MediumDesc]"; break;
            case 12: AIManager.level = AIPlayer.AI_LEVEL.Divine; text = "[HardDesc]"; break;
            case 13: text = "[OnlineDesc]"; break;
            case 14: text = "[LocalMatchDesc]"; break;
            case 15: text = "[OnLineItems]"; break;
            case 16: text = "[OnLineNotItems]"; break;
            case 17: text = "[LocalItems]"; break;
            case 18: text = "[LocalNotItems]"; break;
        }

        _text.text = Translator.Get(text);
    }

    public void DoAction(int actionId = -1)
    {
        SoundEffectsManager.Current().Play("panneau selection");

        // The default of -1 means "use the selected id". In that case _actionId must already be
        // set, because calling .Value on an empty nullable throws InvalidOperationException.
        actionId = actionId < 0 ? _actionId.Value : actionId;

        switch (actionId)
        {
            case 0: SyncManager.Current().DisplayAchievements(); break;                                //Achievements
            case 1: SyncManager.Current().DisplayLeaderBoard(); break;                            //Leader Board
            // Ids 2 and 5 both move to page 1, and ids 3 and 6 both move to page 2, of whichever
            // swiping menu contains this object.
            case 2: GetComponentInParent<HorizontalSwipingMenu>().MoveTo(1); break;                   //Heroes
            case 3: GetComponentInParent<HorizontalSwipingMenu>().MoveTo(2); break;                   //Dragon 
            case 4: GetComponentInParent<HorizontalSwipingMenu>().MoveTo(3); break;                   //Items
            case 5: GetComponentInParent<HorizontalSwipingMenu>().MoveTo(1); break;                   //Solo
            case 6: GetComponentInParent<HorizontalSwipingMenu>().MoveTo(2); break;                   //Versus
            case 7: Navigation.Current().InitializeArcade(); break;                                   //Arcade
            case 8: Navigation.Current().InitializeTutorial(); break;                                 //Tutorial
            case 10: case 11: case 12: Navigation.Current().InitializeTraining(); break;              //Training
            // The boolean is false only for ids 16 and 18. For example, 13 and 15 call
            // InitializeNetwork(true) and 16 calls InitializeNetwork(false), and the same holds
            // for the local-match ids.
            case 13: case 15: case 16: Navigation.Current().InitializeNetwork(actionId != 16); break;   //PvP
            case 14: case 17: case 18: Navigation.Current().InitializeLocalMatch(actionId != 18); break; //Local Match
        }
    }
}
