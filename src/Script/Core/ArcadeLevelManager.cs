/*
 * Holds static mode flags read from other scenes, keeps the stored arcade level and PvP score in
 * range, and mirrors them into UI fields. The Update refresh pauses while the level field is being
 * edited, so typing is not overwritten. GetAiLevel and SetHeroLevel turn the current arcade level
 * into the opponent's difficulty and hero levels.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ArcadeLevelManager : MonoBehaviour
{
    public static bool isArcadeMode;
    public static bool isTrainingMode;
    public static bool isLocalMatch;
    public static string background;
    public InputField arcadeInput;
    public Text arcadeMaxText;
    public Text pvpText;

    private bool _isEditing;

    void Start()
    {
        // Entering this scene clears arcade and training mode. Values are synced only when a clamp
        // changed one.
        isArcadeMode = false;
        isTrainingMode = false;

        if (PlayerInfo.PlayerData.ArcadeMaxLevel <= 0)
        {
            PlayerInfo.PlayerData.ArcadeMaxLevel = 1;
        }

        if (PlayerInfo.PlayerData.ArcadeCurrentLevel <= 0 || PlayerInfo.PlayerData.ArcadeCurrentLevel > PlayerInfo.PlayerData.ArcadeMaxLevel)
        {
            PlayerInfo.PlayerData.ArcadeCurrentLevel = PlayerInfo.PlayerData.ArcadeMaxLevel;

            SyncManager.Current().SyncCurrentData(false, null);
        }

        if (PlayerInfo.PlayerData.PvPScore < 0)
        {
            PlayerInfo.PlayerData.PvPScore = 0;

            SyncManager.Current().SyncCurrentData(false, null);
        }
    }

    void Update()
    {
        if (!_isEditing && arcadeInput != null && arcadeInput.isActiveAndEnabled)
        {
            arcadeInput.text = PlayerInfo.PlayerData.ArcadeCurrentLevel.ToString();
        }

        if (!_isEditing && arcadeMaxText != null && arcadeMaxText.isActiveAndEnabled)
        {
            arcadeMaxText.text = PlayerInfo.PlayerData.ArcadeMaxLevel.ToString();
        }

        if (!_isEditing && pvpText != null && pvpText.isActiveAndEnabled)
        {
            pvpText.text = PlayerInfo.PlayerData.PvPScore.ToString();
        }
    }

    public void StartEditingArcadeLevel()
    {
        _isEditing = true;
    }

    public void SetArcadeLevel(string level)
    {
        int parsed;

        if (Int32.TryParse(level, out parsed))
        {
            // Clamps into 1..ArcadeMaxLevel, e.g. 500 with a maximum of 120 gives 120; non-numeric
            // text keeps the old level but still ends editing.
            PlayerInfo.PlayerData.ArcadeCurrentLevel = Mathf.Max(1, Mathf.Min(parsed, PlayerInfo.PlayerData.ArcadeMaxLevel));
        }

        _isEditing = false;
    }

    public void EnableArcadeMode(bool enabled)
    {
        isArcadeMode = enabled;
    }

    public static AIPlayer.AI_LEVEL GetAiLevel()
    {
        // Levels 1-5 give Easy, 6-40 Medium, 41-90 Hard, 91-150 VeryHard and anything above
        // Divine.
        if (PlayerInfo.PlayerData.ArcadeCurrentLevel <= 5)
        {
            return AIPlayer.AI_LEVEL.Easy;
        }

        if (PlayerInfo.PlayerData.ArcadeCurrentLevel <= 40)
        {
            return AIPlayer.AI_LEVEL.Medium;
        }

        if (PlayerInfo.PlayerData.ArcadeCurrentLevel <= 90)
        {
            return AIPlayer.AI_LEVEL.Hard;
        }

        if (PlayerInfo.PlayerData.ArcadeCurrentLevel <= 150)
        {
            return AIPlayer.AI_LEVEL.VeryHard;
        }

        return AIPlayer.AI_LEVEL.Divine;
    }

    /// <summary>
    /// Needs at least four heroes. Up to level 10 each hero equals the level. Up to 90 they gain
    /// one per two levels, with heroes 1 and 3 a step ahead. Up to 290 they gain one per four
    /// levels, staggered by a level each. Above that they gain one per 20 levels.
    /// </summary>
    public static void SetHeroLevel(HeroData[] heroes)
    {
        if (PlayerInfo.PlayerData.ArcadeCurrentLevel <= 10)
        {
            heroes[0].Level =
            heroes[1].Level =
            heroes[2].Level =
            heroes[3].Level = PlayerInfo.PlayerData.ArcadeCurrentLevel;
        }
        else if (PlayerInfo.PlayerData.ArcadeCurrentLevel <= 90)
        {
            // Level 25 gives 10 + floor(15/2) = 17 for heroes 0 and 2 and 10 + floor(16/2) = 18
            // for 1 and 3; level 90 gives 50 for all.
            heroes[0].Level =
            heroes[2].Level = 10 + (int)(Math.Floor((PlayerInfo.PlayerData.ArcadeCurrentLevel - 10) / 2.0f));

            heroes[1].Level =
            heroes[3].Level = 10 + (int)(Math.Floor((PlayerInfo.PlayerData.ArcadeCurrentLevel - 9) / 2.0f));
        }
        else if (PlayerInfo.PlayerData.ArcadeCurrentLevel <= 290)
        {
            // Level 100 gives 52, 52, 53, 53; level 290 gives 100 for all, meeting the next band.
            heroes[0].Level = 50 + (int)(Math.Floor((PlayerInfo.PlayerData.ArcadeCurrentLevel - 90) / 4.0f));
            heroes[1].Level = 50 + (int)(Math.Floor((PlayerInfo.PlayerData.ArcadeCurrentLevel - 89) / 4.0f));
            heroes[2].Level = 50 + (int)(Math.Floor((PlayerInfo.PlayerData.ArcadeCurrentLevel - 88) / 4.0f));
            heroes[3].Level = 50 + (int)(Math.Floor((PlayerInfo.PlayerData.ArcadeCurrentLevel - 87) / 4.0f));
        }
        else
        {
            // Level 330 is 40 above 290, so every hero gets 100 + 2 = 102.
            var levelsAbove290 = PlayerInfo.PlayerData.ArcadeCurrentLevel - 290;
            heroes[0].Level = 100 + (int)(Math.Floor((levelsAbove290) / 20.0f));
            heroes[1].Level = 100 + (int)(Math.Floor((levelsAbove290) / 20.0f));
            heroes[2].Level = 100 + (int)(Math.Floor((levelsAbove290) / 20.0f));
            heroes[3].Level = 100 + (int)(Math.Floor((levelsAbove290) / 20.0f));
        }
    }
}
