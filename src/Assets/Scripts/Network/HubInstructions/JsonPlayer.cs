/// <summary>
/// Player payload. Get builds one from local PlayerInfo data: name, the selected dragon power and
/// color ids, the selected item's prefab name (null when no item), PvP score and AIManager's item
/// setting. It then fills exactly four team slots from the first four TeamHeroes with their ids and
/// NewTalents. IsFirst keeps its default of false.
/// </summary>
public class JsonPlayer
{
    public string PlayerId { get; set; }
    public string PlayerName { get; set; }
    public JsonHero[] Team { get; set; }
    public int DragonPower { get; set; }
    public int DragonColor { get; set; }
    public string Item { get; set; }
    public int PvpScore { get; set; }
    public bool WithItems { get; set; }
    public bool IsFirst { get; set; }

    public static JsonPlayer Get(string connectionId = null)
    {
        var player = new JsonPlayer
        {
            PlayerId = connectionId,
            PlayerName = PlayerInfo.PlayerData.Name,
            DragonPower = PlayerInfo.PlayerData.SelectedDragonPower.Id,
            DragonColor = PlayerInfo.PlayerData.SelectedDragonColor.Id,
            Team = new JsonHero[4],
            Item = PlayerInfo.PlayerData.SelectedItem?.PrefabName,
            PvpScore = PlayerInfo.PlayerData.PvPScore,
            WithItems = AIManager.UseItems
        };

        for (var i = 0; i < 4; i++)
        {
            player.Team[i] = new JsonHero
            {
                Id = PlayerInfo.PlayerData.TeamHeroes[i].Id,
                Talents = PlayerInfo.PlayerData.TeamHeroes[i].NewTalents
            };
        }
        return player;
    }
}
