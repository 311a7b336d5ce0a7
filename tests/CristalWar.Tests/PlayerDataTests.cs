/*
 * Checks the player data a fresh start builds, and that saving and then restarting the engine
 * restores it. Each test reads PlayerInfo.PlayerData. After it is set to null, the next read is
 * expected to load the saved game.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayerDataTests : GameTest
{
    [Fact]
    public void A_new_player_gets_the_full_catalogues()
    {
        var data = PlayerInfo.PlayerData;

        Assert.Equal(25, data.AllHeroes.Length);
        Assert.Equal(new[] { 1, 2, 3, 4 }, data.TeamHeroIds);
        Assert.Equal(new[] { "Borac", "Kahina", "Mistri", "Con Khi" }, data.TeamHeroes.Select(h => h.Name));
        Assert.Equal(5, data.AllHeroes.Count(h => h.IsActive));
        Assert.Equal(5, data.AllDragonsPower.Length);
        // The selected dragon power must be the very first catalogue entry itself, not an equal
        // copy.
        Assert.Same(data.AllDragonsPower[0], data.SelectedDragonPower);
        Assert.Equal(5, data.AllDragonsColor.Length);
        Assert.Equal(43, data.AllItems.Length);
        Assert.Empty(data.MyBag);
        Assert.Equal(9, data.BagSize);
    }

    [Fact]
    public void Saved_data_is_what_the_next_start_loads()
    {
        var data = PlayerInfo.PlayerData;
        data.Name = "Aria";
        data.CurrentMoney = 321;
        data.TeamHeroIds = new[] { 5, 2, 3, 1 };
        data.MyBag.Add(data.AllItems.Single(i => i.PrefabName == "WhiteFeatherItem"));
        data.AllHeroes[4].NewTalents[2] = 1;
        data.Save();

        // Resetting the engine and clearing PlayerData forces the next read to load from the save,
        // and NotSame below confirms a new object was built.
        EngineHost.Reset();
        PlayerInfo.PlayerData = null;
        var loaded = PlayerInfo.PlayerData;

        Assert.NotSame(data, loaded);
        Assert.Equal("Aria", loaded.Name);
        Assert.Equal(321, loaded.CurrentMoney);
        Assert.Equal(new[] { 5, 2, 3, 1 }, loaded.TeamHeroIds);
        Assert.Equal("WhiteFeatherItem", Assert.Single(loaded.MyBag).PrefabName);
        Assert.Equal(1, loaded.AllHeroes[4].NewTalents[2]);
        // SpecialOne is never changed here, so this checks that fields the test leaves alone also
        // survive the round trip.
        Assert.Equal(data.AllHeroes[0].SpecialOne, loaded.AllHeroes[0].SpecialOne);
    }
}
