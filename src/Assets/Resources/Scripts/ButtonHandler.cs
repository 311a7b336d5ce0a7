/*
 * Scene-navigation handlers for UI buttons, plus actions for quitting a match, opening the store,
 * achievements, the leaderboard and reconnecting. The static _previousLevel and _nextLevel outlive
 * scene loads. This lets the hero-selection flow return to the scene it came from or go on to the
 * requested target.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ButtonHandler : MonoBehaviour
{
    static string _previousLevel;
    static string _nextLevel;

    public void LoadLevel(string name)
    {
        SceneManager.LoadScene(name);
    }

    public void QuitMatch(bool reload)
    {
        if (ArcadeLevelManager.isArcadeMode)
        {
            SyncManager.Current().DisplayAchievement("CgkIh8K9rtsKEAIQDA", 1);
        }
        TalkingHub th = TalkingHub.Current();

        // When a talking hub is active, the networked game is quit behind a loading panel before
        // navigating; otherwise only the navigation runs.
        if (th != null && th.isActiveAndEnabled)
        {
            Navigation.Current().DisplayLoadingPanel(true, false);
            th.QuitGame();
            if (reload) Navigation.Current().LoadCurrent();
            else Navigation.Current().LoadHome();
        }
        else
        {
            if (reload) Navigation.Current().LoadCurrent();
            else Navigation.Current().LoadHome();
        }
    }

    public void Quit()
    {
        Application.Quit();
    }

    public static void StaticLoadHeroSelectionLevel(string nextLevel)
    {
        _previousLevel = SceneManager.GetActiveScene().name;
        _nextLevel = nextLevel;
        SceneManager.LoadScene("HeroSelection");
    }

    public void LoadHeroSelectionLevel(string nextLevel)
    {
        ButtonHandler.StaticLoadHeroSelectionLevel(nextLevel);
    }

    /// <summary>
    /// Example: in scene A, StaticLoadHeroSelectionLevel("B") stores previous A and next B. A back
    /// press in HeroSelection then records HeroSelection as next, loads A, and stores the argument
    /// as the new previous. LoadScene completes on a later frame, so the assignments after it still
    /// run.
    /// </summary>
    public void LoadPreviousLevel(string previousLevel)
    {
        _nextLevel = SceneManager.GetActiveScene().name;
        LoadLevel(_previousLevel);
        _previousLevel = previousLevel;
    }

    public void LoadNextLevel()
    {
        // The current scene becomes the previous one before moving on, and the target is cleared
        // after use.
        _previousLevel = SceneManager.GetActiveScene().name;
        LoadLevel(_nextLevel);
        _nextLevel = null;
    }

    public void OpenStore()
    {
        Application.OpenURL("market://details?id=com.QuabeDor.CristalWar");
    }

    public void DisplayAchievements()
    {
        SyncManager.Current().DisplayAchievements();
    }

    public void DisplayLeaderBoard()
    {
        SyncManager.Current().DisplayLeaderBoard();
    }

    public void ForceReconnect() {
        // The alert auto-hides after 30 seconds and shows the waiting dots meanwhile. On reconnect
        // the callback hides it early and swaps the disconnected and connected sync buttons, which
        // are found by tag including inactive objects.
        AlertTool.Current().Display(Translator.Get("[wakingserver]"), 30, true);
        SyncManager.Current().ForceReconnect(() => {
            AlertTool.Current().Hide();
            GameObjectExtensions.FindGameObjectsWithTag("SyncButtonDisconnected").SetActive(false);
            GameObjectExtensions.FindGameObjectsWithTag("SyncButtonConnected").SetActive(true);
        });
    }
}
