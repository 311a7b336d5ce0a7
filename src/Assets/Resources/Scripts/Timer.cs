/*
 * Runs the countdown and action counter of a match, shown through a fill image and a text, and
 * raises OnTimeOver once when time runs out. Clicking the timer's own collider pauses the game.
 * ForcePause disables the game manager, players, crystal and hero managers and hides instructions;
 * Free re-enables them and runs any stored paused actions. Network and scripted game managers are
 * not disabled, and Pause ignores network games.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Timer : MonoBehaviour
{
    public float maxTime;
    public int actionLeft;
    public Image filler;
    public Text actionLeftText;
    public GameObject menuPanel;
    public GameManager gameManager;

    public GameObject instructions;
    public event EventHandler OnTimeOver;
    public bool paused = false;

    /// <summary>
    /// Null while no countdown is running; StartTimer or SetTempMaxTime sets both this and
    /// currentMaxTime.
    /// </summary>
    public float? currentTimeLeft;
    public float? currentMaxTime;
    private bool _areInstructionsActive;

    private void Update()
    {
        TriggerPause();
        UpdateTimer();
        UpdateDisplay();

        // A null value compares false here, so this fires only for a running countdown. Resetting
        // to null makes the event fire once per countdown.
        if (currentTimeLeft <= 0)
        {
            currentTimeLeft = null;
            if (OnTimeOver != null)
            {
                OnTimeOver(this, null);
            }
        }
    }

    public void StartTimer(int maxActions)
    {
        // The time left and the maximum both start at the configured maxTime, so the fill starts
        // full.
        currentMaxTime = currentTimeLeft = maxTime;
        actionLeft = maxActions;
    }

    public void SetTempMaxTime(float tempMaxTime)
    {
        currentMaxTime = currentTimeLeft = tempMaxTime;
    }

    /// <summary>
    /// Clamped to the current maximum: with 3 s left, a 10 s maximum and extraTime 9, the result is
    /// 10, not 12.
    /// </summary>
    public void Add(float extraTime)
    {
        currentTimeLeft = Mathf.Min(currentTimeLeft.GetValueOrDefault() + extraTime, currentMaxTime.GetValueOrDefault());
    }

    /// <summary>
    /// Network matches ignore the request, so their countdown keeps running.
    /// </summary>
    public void Pause(bool pause)
    {
        if (!(gameManager is NetworkGameManager))
            paused = pause;
    }

    public void Free()
    {
        BackgroundMusicManager.Current().Pause(false);
        EnableGameManager(true);
        Pause(false);
    }

    private void UpdateTimer()
    {
        // Time decreases by the frame's delta only while a countdown is running and not paused.
        if (currentTimeLeft != null && !paused)
            currentTimeLeft -= Time.deltaTime;
    }

    public void UpdateDisplay()
    {
        actionLeftText.text = actionLeft.ToString();
        // The fill keeps its last value while no countdown runs.
        if (currentTimeLeft != null)
            filler.fillAmount = currentTimeLeft.Value / currentMaxTime.Value;
    }

    private void TriggerPause()
    {
        Vector3? inputPos = InputManager.GetButtonDownPosition();
        if (inputPos != null)
        {
            Vector2 worldPoint = Camera.main.ScreenToWorldPoint(inputPos.Value);
            // A zero-direction raycast reports only colliders that contain the touched world
            // point.
            RaycastHit2D hit = Physics2D.Raycast(worldPoint, Vector2.zero);
            if (hit.collider != null && hit.collider.gameObject == gameObject)
            {
                // No pause is triggered while the Network Panel under Dynamic Canvas is showing.
                if (!GameObject.Find("Dynamic Canvas").transform.Find("Network Panel").gameObject.activeSelf) {
                    SoundEffectsManager.Current().Play("panneau selection");
                    ForcePause(true);
                }
            }
        }
    }

    public void ForcePause(bool displayPanel)
    {
        BackgroundMusicManager.Current().Pause(true);
        // Recorded before EnableGameManager(false) deactivates the instructions, so re-enabling
        // can restore their earlier state.
        _areInstructionsActive = instructions != null && instructions.activeSelf;
        EnableGameManager(false);
        Pause(true);
        menuPanel.SetActive(displayPanel);
    }

    private void EnableGameManager(bool enabled)
    {
        // For these managers, the early return also skips hiding and restoring the instructions
        // and running the stored paused actions.
        if (gameManager is NetworkGameManager || gameManager is ScriptedGameManager)
            return;
        gameManager.enabled = enabled;
        foreach (Player player in gameManager.GetComponentsInChildren<Player>())
        {
            player.enabled = enabled;
        }
        foreach (CristalManager cristalManager in gameManager.GetComponentsInChildren<CristalManager>())
        {
            cristalManager.enabled = enabled;
            // Actions deferred during the pause run as soon as each manager is re-enabled.
            if (enabled && cristalManager.PausedAction != null)
            {
                cristalManager.PausedAction();
            }
        }
        foreach (HeroManager heroManager in gameManager.GetComponentsInChildren<HeroManager>())
        {
            heroManager.enabled = enabled;
        }
        // Display instructions only if GameManager has been paused and instruction panel was enabled before.
        if (instructions != null)
        {
            instructions.SetActive(enabled && _areInstructionsActive);
        }
        if (enabled && gameManager.PausedAction != null)
        {
            gameManager.PausedAction();
        }
    }

}
