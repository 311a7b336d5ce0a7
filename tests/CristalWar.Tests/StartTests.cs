/*
 * Plays the first start from the Preload scene: naming a new player, refusing a name the server
 * already holds, and a returning player who starts while no server is reachable. Pages are checked
 * through the menu's selected index and scenes by name. Unless StartServer runs, the base URL
 * points at a port where nothing listens.
 */
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

// J1: the start, from the scene "Preload"
public class StartTests : PlayerTest
{
    private const string Menu = "\"Static Canvas/Menu\"";

    /// <summary>
    /// Passes the key screen, types the name into the name field and validates it, which asks the
    /// server whether the name is free.
    /// </summary>
    private void ChooseName(string name) => Run(
        "key", "wait 3",
        $"type \"Static Canvas/Menu/1 Name/Name\" {name}",
        $"call {Menu} PreloadManager.Validate {name}",
        "wait 1");

    /// <summary>
    /// Index of the page shown on the horizontal start menu: 1 is the name page, 2 the unreachable
    /// page and 5 the ready page.
    /// </summary>
    private static int Page => Find<HorizontalSwipingMenu>("Static Canvas/Menu").selectedIndex;

    [Fact]
    public void A_new_player_names_himself_and_reaches_home()
    {
        StartServer();
        Load("Preload");
        ChooseName("Aria");
        Run($"call {Menu} PreloadManager.MoveToLastStep", "wait 1",
            $"call {Menu} PreloadManager.CheckNameThenLoadHome", "wait 6");

        Assert.Equal("MenuPrincipal", Scene);
        // The name must be saved both locally under PlayerInfo.PrefsKey and on the server under
        // the same UserID.
        var saved = JsonConvert.DeserializeObject<PlayerData>(PlayerPrefs.GetString(PlayerInfo.PrefsKey));
        Assert.Equal("Aria", saved.Name);
        using var http = new HttpClient();
        var onServer = http.GetStringAsync(Server.BaseUrl + "api/PlayerData/" + saved.UserID).Result;
        Assert.Equal("Aria", JsonConvert.DeserializeObject<PlayerData>(onServer).Name);
    }

    [Fact]
    public void A_name_another_player_holds_is_refused_and_the_name_page_stays()
    {
        StartServer();
        using (var http = new HttpClient())
        {
            // Another user claims the name first, so the server answers 409 Conflict and the alert
            // shows that text translated.
            var other = new StringContent("{\"UserID\":\"other\",\"Name\":\"Aria\"}", Encoding.UTF8, "application/json");
            Assert.True(http.PostAsync(Server.BaseUrl + "api/PlayerData", other).Result.IsSuccessStatusCode);
        }
        Load("Preload");
        ChooseName("Aria");

        Assert.Equal(Translator.Get("409 Conflict"), Find<AlertTool>("Dynamic Canvas/AlertTool").GetComponentInChildren<UnityEngine.UI.Text>().text);
        Assert.Equal(1, Page);
        Assert.Equal("Preload", Scene);
    }

    [Fact]
    public void With_the_server_down_a_returning_player_gets_the_reconnect_page_then_home()
    {
        // Saving a named game makes this a returning player, and no server is started, so the
        // start falls on the unreachable page.
        PlayerInfo.PlayerData.Name = "Aria";
        PlayerInfo.PlayerData.Save();
        PlayerInfo.PlayerData = null;
        Load("Preload");
        Run("key", "wait 3");
        Assert.Equal(2, Page);

        // Starting the server also moves the base URL to it, so Retry now reaches it and leads to
        // the ready page and then home.
        StartServer();
        Run("click \"Static Canvas/Menu/2 Unreachable/Retry\"", "wait 9");
        Assert.Equal(5, Page);
        Run("click \"Static Canvas/Menu/5 Ready/Play\"", "wait 6");
        Assert.Equal("MenuPrincipal", Scene);
    }
}
