using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

// J15: the two tutorials, from home to their ends, by taps on the texts and the swaps the hand shows
// (cell (x, y) of the player's board at world (1.2 x, 1.2 y), hero line n at (-3, 7.2 - 2.4 n))
public class TutorialTests : PlayerTest
{
    /// <summary>
    /// Whichever ScriptedGameManager is running, tutorial 1 or 2.
    /// </summary>
    private static ScriptedGameManager Tutorial => Object.FindObjectOfType<ScriptedGameManager>();

    private static PlayerData Saved => JsonConvert.DeserializeObject<PlayerData>(PlayerPrefs.GetString(PlayerInfo.PrefsKey));

    private void Home()
    {
        StartServer();
        PlayerInfo.PlayerData.Name = "Aria";
        PlayerInfo.PlayerData.Save();
        PlayerInfo.PlayerData = null;
        Load("Preload");
        Run("key", "wait 9");
        Assert.Equal("MenuPrincipal", Scene);
    }

    // Taps through the texts, and waits through the scripted moves, until the tutorial waits at that step
    private void TapUntil(int step)
    {
        // Bounded at 300 taps, so a tutorial stuck before that step fails at the assert.
        for (int i = 0; i < 300 && Tutorial.step < step; i++)
        {
            Run("tap 10 -3", "wait 0.5");
        }
        Assert.Equal(step, Tutorial.step);
    }

    private void Swap(int step, string drag)
    {
        TapUntil(step);
        Run("drag " + drag, "wait 3");
    }

    [Fact]
    public void Tutorial_1_runs_from_home_to_its_end_and_refuses_the_swaps_it_does_not_show()
    {
        Home();
        Run("call \"Static Canvas/Menu/0 Play/Play/Description\" MenuActionHandler.SelectAction 8", "click \"Static Canvas/Menu/0 Play/Play/OK\"", "wait 6");
        Assert.IsType<TutorialGameManager>(Tutorial);
        Assert.IsType<ScriptedPlayer>(Tutorial.Player2);

        TapUntil(8);
        // the board's hand shows the swap the step waits for, (6, 6) -> (5, 6)
        var hand = Find<Transform>("Hand(Clone)").position;
        // y 7.2 is row 6; x between 5.99 and 7.21 covers cells 5 and 6.
        Assert.Equal(7.2, hand.y, 2);
        Assert.InRange(hand.x, 5.99f, 7.21f);
        // Two swaps the hand does not show: the step stays at 8 and no action is spent.
        Run("drag 0 0 1.2 0", "wait 3", "drag 7.2 7.2 7.2 6", "wait 3");
        Assert.Equal(8, Tutorial.step);
        Assert.Equal(3, Tutorial.Player1.actionsLeft);
        Run("drag 7.2 7.2 6 7.2", "wait 3");
        Assert.Equal(2, Tutorial.Player1.actionsLeft);
        Swap(14, "1.2 1.2 1.2 0");
        TapUntil(18);
        Run("drag -3 7.2 -3 4.8", "wait 3");
        Assert.Equal(1, Tutorial.Player1.actionsLeft);
        Run("drag -3 0 -3 4.8", "wait 3");
        Swap(61, "0 6 0 4.8");
        Swap(65, "3.6 1.2 3.6 0");
        TapUntil(68);
        Run("click \"Static Canvas/Player1Power/Button\"", "wait 3");
        Swap(74, "4.8 2.4 4.8 1.2");
        TapUntil(86);

        Assert.Equal(2, AIManager.TutorialLevel);
        Assert.Contains(Saved.EarnedAchievements, a => a.Id == "ACHIEVEMENT_ID_PLACEHOLDER");
        Run("click \"Dynamic Canvas/VictoryPanel/No Reward/Home\"", "wait 6");
        Assert.Equal("MenuPrincipal", Scene);
    }

    [Fact]
    public void Tutorial_2_scripts_the_board_revives_a_hero_with_the_feather_and_goes_home()
    {
        Home();
        // The first tutorial is started and quit, leaving the player home for tutorial 2.
        Run("call Navigation Navigation.InitializeTutorial", "wait 6", "call \"Dynamic Canvas/VictoryPanel\" ButtonHandler.QuitMatch false", "wait 6");
        Run("call \"Static Canvas\" MainMenuInitializer.LaunchTutorial 2", "wait 1");
        Assert.IsType<Tutorial2GameManager>(Tutorial);

        Swap(5, "7.2 2.4 6 2.4");
        Swap(8, "0 4.8 0 3.6");
        Swap(12, "4.8 3.6 4.8 2.4");
        TapUntil(29);
        var board = Tutorial.Player1.cristalManager;
        // First letter of each cristal type along the bottom row, seven columns.
        Assert.Equal("GYRPRYY", string.Concat(Enumerable.Range(0, 7).Select(x => board.cristals[x, 0].Type.ToString()[0])));
        // Hero 1 is dead before the feather is used.
        Assert.Equal(0, Tutorial.Player1.heroManager.Heroes[1].Health);
        Run("click \"Static Canvas/Player1Item\"", "wait 2");
        Assert.True(Tutorial.Player1.heroManager.Heroes[1].Health > 0);
        Swap(35, "6 2.4 4.8 2.4");
        Assert.True(board.cristals[5, 4] == null); // the shown swap lined up three greens in column 5, which broke (no refill within the turn)
        Swap(37, "4.8 2.4 3.6 2.4");
        TapUntil(42);

        // Tutorial 2 raises the level to 3, where tutorial 1 left it at 2.
        Assert.Equal(3, AIManager.TutorialLevel);
        Assert.Contains(Saved.EarnedAchievements, a => a.Id == "CgkIh8K9rtsKEAIQAw");
        Run("wait 6");
        Assert.Equal("MenuPrincipal", Scene);
    }
}
