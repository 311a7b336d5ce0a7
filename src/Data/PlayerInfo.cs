/*
 * Loads the player's data from PlayerPrefs the first time it is read, keeps that copy for later
 * reads, and lets it be replaced.
 */
using Newtonsoft.Json;
using UnityEngine;

public static class PlayerInfo
{
    public const string PrefsKey = "PlayerData";

    private static PlayerData _playerData;

    public static PlayerData PlayerData
    {
        get { return _playerData ?? (_playerData = Load()); }
        set { _playerData = value; }
    }

    private static PlayerData Load()
    {
        var json = PlayerPrefs.GetString(PrefsKey);
        // With no saved JSON, a new record starts with the Gems skin; in both cases the four Check
        // calls below run before the data is returned.
        var data = string.IsNullOrEmpty(json)
            ? new PlayerData { CristalSkinType = "Gems" }
            : JsonConvert.DeserializeObject<PlayerData>(json);
        data.CheckHeroData();
        data.CheckDragonData();
        data.CheckDragonColorData();
        data.CheckItemData();
        return data;
    }
}
