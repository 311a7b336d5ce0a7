/*
 * Each test saves a player named Aria with its own changes, loads Preload and waits until
 * MenuPrincipal shows, so the home screen starts from that saved game. The tests move the vertical
 * menu of pages and the team page's horizontal menu, call sheet methods and click buttons. Results
 * are checked in the texts and images shown and in PlayerInfo.PlayerData in memory. They are also
 * checked in the game saved in PlayerPrefs and in the copy the test server returns over HTTP.
 */
using System;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// J2-J6: the home screen "MenuPrincipal", reached from "Preload" by a returning player
public class HomeTests : PlayerTest
{
    private const string Menu = "Static Canvas/Menu";
    private const string Play = Menu + "/0 Play/Play";
    private const string Team = Menu + "/1 Team/Team";
    private const string Heroes = Team + "/1 Heroes";
    private const string Explanation = Heroes + "/fiche perso/content/explication heros";
    private const string Dragon = Team + "/2 Dragon";
    private const string Warning = "Dynamic Canvas/WarningTool";

    private void Home(Action<PlayerData> setup = null)
    {
        StartServer();
        PlayerInfo.PlayerData.Name = "Aria";
        // Changes from setup are made before the save, so they are part of the game Preload finds.
        setup?.Invoke(PlayerInfo.PlayerData);
        PlayerInfo.PlayerData.Save();
        // The in-memory data is cleared, so the home screen does not start from the object built
        // here.
        PlayerInfo.PlayerData = null;
        Load("Preload");
        Run("key", "wait 9");
        Assert.Equal("MenuPrincipal", Scene);
    }

    /// <summary>
    /// Each call and click is followed by a one-second wait so its effects are in place before the
    /// next assert.
    /// </summary>
    private void Call(string path, string method) => Run($"call \"{path}\" {method}", "wait 1");

    private void Click(string path) => Run($"click \"{path}\"", "wait 1");

    /// <summary>
    /// Read fresh from PlayerPrefs on each use, so it shows the last save and not the in-memory
    /// data.
    /// </summary>
    private static PlayerData Saved => JsonConvert.DeserializeObject<PlayerData>(PlayerPrefs.GetString(PlayerInfo.PrefsKey));

    private static string Shown(string path) => Find<Text>(path).text;

    /// <summary>
    /// Picks an action on the page's Description, then confirms it with OK.
    /// </summary>
    private void Choose(string page, int action)
    {
        Call(page + "/Description", "MenuActionHandler.SelectAction " + action);
        Click(page + "/OK");
    }

    [Fact]
    public void Hard_training_chosen_on_the_play_page_loads_the_team_selection()
    {
        Home();
        Click(Play + "/OK");
        Choose(Play, 5);
        // Action 5 moves the play page's own swiping menu to its second sub-page, where action 11
        // is hard training.
        Assert.Equal(1, Find<HorizontalSwipingMenu>(Play).selectedIndex);
        Choose(Play, 11);
        Run("wait 5");

        Assert.Equal("TestSelectionEquipe", Scene);
        // Hard training sets the AI level, training mode and items on, and the network off.
        Assert.Equal(AIPlayer.AI_LEVEL.Hard, AIManager.level);
        Assert.True(ArcadeLevelManager.isTrainingMode && AIManager.UseItems && !AIManager.IsNetwork);
    }

    [Fact]
    public void Online_without_items_and_the_tutorial_set_their_own_modes()
    {
        Home();
        Choose(Play, 6);
        Choose(Play, 16);
        // Actions 6 then 16 pick the online match without items: network on, no items, no AI
        // level.
        Assert.True(AIManager.IsNetwork);
        Assert.False(AIManager.UseItems);
        Assert.Equal(AIPlayer.AI_LEVEL.None, AIManager.level);
        Run("wait 5");
        Assert.Equal("TestSelectionEquipe", Scene);

        Run("call Navigation Navigation.LoadHome", "wait 6");
        // Back home, LaunchTutorial 2 opens the match scene with tutorial level 2.
        Call("Static Canvas", "MainMenuInitializer.LaunchTutorial 2");
        Assert.Equal("1PlayerTraining", Scene);
        Assert.Equal(2, AIManager.TutorialLevel);
    }

    [Fact]
    public void An_options_toggle_changes_the_saved_game_and_the_server_copy()
    {
        Home();
        Call("Static Canvas/Options", "Options.ToggleWindow");
        Call("Static Canvas/Options", "Options.ToggleFastLoading");
        Call("Static Canvas/Options", "Options.ToggleMusic");
        Call("Static Canvas/Options", "Options.ChangePlayerName Aria Two");

        Assert.True(PlayerInfo.PlayerData.FastLoading);
        Assert.Equal("on", Shown("Static Canvas/Options/Cadre/Contenu/FastLoadingButton"));
        Assert.Equal("Aria Two", Shown("Static Canvas/Player Name"));
        // Fast loading and muted music (volume 0, music stopped) are both in the saved game.
        Assert.True(Saved.FastLoading);
        Assert.Equal(0, Saved.MusicVolume);
        Assert.False(Find<AudioSource>("BackgroundMusicManager").isPlaying);
        Call("Static Canvas/Options", "Options.ToggleMusic");
        // Turning music back on plays it again at a third of full volume.
        Assert.Equal((true, 1 / 3f), (Find<AudioSource>("BackgroundMusicManager").isPlaying, Find<AudioSource>("BackgroundMusicManager").volume));
        using var http = new HttpClient();
        // The server copy is fetched by the saved UserID and must hold the same fast loading and
        // new name.
        var onServer = JsonConvert.DeserializeObject<PlayerData>(http.GetStringAsync(Server.BaseUrl + "api/PlayerData/" + Saved.UserID).Result);
        Assert.True(onServer.FastLoading);
        Assert.Equal("Aria Two", onServer.Name);
    }

    [Fact]
    public void Learning_a_talent_uses_the_talent_point_and_is_refused_without_one()
    {
        // A level 20 hero has one talent point, as one talent comes each 20 levels.
        Home(data => data.AllHeroes[0].Level = 20);
        Call(Menu, "VerticalSwipingMenu.MoveTo 1");
        Call(Team, "HorizontalSwipingMenu.MoveTo 1");
        Call(Heroes, "HeroSheet.Get 1");
        Assert.Equal("1", Shown(Menu + "/1 Team/Talents/Count"));
        Call(Heroes, "HeroSheet.DisplayTalent 1");
        Click(Explanation + "/planche 3");
        Call(Heroes, "HeroSheet.DisplayTalent 0");
        Click(Explanation + "/planche 3");
        Call(Heroes, "HeroSheet.DisplayTalent 2");
        Click(Explanation + "/planche 3");

        // Of the three tries only talent 0 is kept; after it the point is spent, so talent 2 is
        // refused.
        Assert.Equal(new[] { 1, 0, 0, 0, 0, 0, 0 }, PlayerInfo.PlayerData.AllHeroes[0].NewTalents);
        Assert.Equal(1, Saved.AllHeroes[0].NewTalents[0]);
        Assert.False(Find<TalentCount>(Menu + "/1 Team/Talents").transform.GetChild(0).gameObject.activeSelf);
        // Learning a talent records its achievement once in the saved game.
        Assert.Single(Saved.EarnedAchievements, a => a.Id == "YOUR_ACHIEVEMENT_ID_TALENT");
    }

    [Fact]
    public void Unlocking_a_hero_costs_500_then_a_dragon_power_is_refused_for_want_of_cristals()
    {
        // 700 cristals: enough for the 500 hero, but not for the 500 power after it.
        Home(data => data.CurrentMoney = 700);
        Call(Menu, "VerticalSwipingMenu.MoveTo 1");
        Call(Team, "HorizontalSwipingMenu.MoveTo 1");
        Call(Heroes, "HeroSheet.Get 6");
        Click(Explanation + "/planche 2/Image");
        Run($"click \"{Warning}/Panel/Yes\"");
        Assert.True(Saved.AllHeroes.Single(h => h.Id == 6).IsActive); // saved by the unlock's own sync, before the money counts down
        Run("wait 1");
        Assert.Equal(200, Saved.CurrentMoney);
        // The unlocked hero now shows level 1 in the hero list.
        Assert.Equal("1", Shown(Heroes + "/Heroes/Hero 6/Level"));

        Call(Team, "HorizontalSwipingMenu.MoveTo 2");
        Call(Dragon, "DragonSheet.SelectPower 2");
        Click(Dragon + "/Unlock");
        // The warning names the 500 cristals the power costs.
        Assert.Equal(Translator.Get("[NotEnoughCrist]", 500d), Shown(Warning + "/Panel/Text"));
        Click(Warning + "/Panel/Yes");
        // Yes on this warning moves the home menu to page 4, the shop, and buys nothing.
        Assert.Equal(4, Find<VerticalSwipingMenu>(Menu).selectedIndex);
        Assert.False(PlayerInfo.PlayerData.AllDragonsPower[1].IsActive);
        Assert.Equal(200, PlayerInfo.PlayerData.CurrentMoney);
    }

    [Fact]
    public void The_last_dragon_colour_costs_1000_and_its_lock_opens()
    {
        // Exactly the 1000 this colour costs, so the money ends at 0.
        Home(data => data.CurrentMoney = 1000);
        Call(Menu, "VerticalSwipingMenu.MoveTo 1");
        Call(Team, "HorizontalSwipingMenu.MoveTo 2");
        Call(Dragon, "DragonSheet.SelectColor 5");
        Click(Dragon + "/Unlock");
        Click(Warning + "/Panel/Yes");

        Assert.DoesNotContain("[exception]", Output.ToString());
        Assert.True(Saved.AllDragonsColor[4].IsActive);
        Assert.Equal(0, Saved.CurrentMoney);
        // Once bought, the colour's lock image is hidden and Unlock is greyed, as the colour is
        // owned.
        Assert.False(Find<Image>(Dragon + "/Colour 5/Lock").enabled);
        Assert.False(Find<Button>(Dragon + "/Unlock").interactable);
        // The purchase also reports an achievement to the social log.
        Assert.Contains("[social] achievement DragonColor 2", Output.ToString());
    }

    [Fact]
    public void A_power_chosen_before_the_dragon_page_was_left_is_bought_for_500_once_chosen_again()
    {
        Home(data => data.CurrentMoney = 1200);
        var colours = PlayerInfo.PlayerData.AllDragonsColor.Select(c => c.IsActive).ToArray();
        Call(Menu, "VerticalSwipingMenu.MoveTo 1");
        Call(Team, "HorizontalSwipingMenu.MoveTo 2");
        Call(Dragon, "DragonSheet.SelectPower 2");
        Call(Team, "HorizontalSwipingMenu.MoveTo 0");
        Call(Team, "HorizontalSwipingMenu.MoveTo 2");
        Assert.False(Find<Button>(Dragon + "/Unlock").interactable); // the owned colour is shown again

        // Choosing the power again makes it buyable: 1200 - 500 = 700, and no colour's active flag
        // changes.
        Call(Dragon, "DragonSheet.SelectPower 2");
        Click(Dragon + "/Unlock");
        Click(Warning + "/Panel/Yes");
        Assert.Equal(700, Saved.CurrentMoney);
        Assert.True(PlayerInfo.PlayerData.AllDragonsPower[1].IsActive);
        Assert.Equal(colours, PlayerInfo.PlayerData.AllDragonsColor.Select(c => c.IsActive));
    }

    [Fact]
    public void Ranking_reconnect_arcade_level_and_cristal_type()
    {
        Home(data => data.ArcadeMaxLevel = 12);
        Call(Menu, "VerticalSwipingMenu.MoveTo 2");
        // Action 0 on the ranking page shows the achievements.
        Choose(Menu + "/2 Ranking", 0);
        Assert.Contains("[social] show achievements", Output.ToString());
        Call("Static Canvas", "ButtonHandler.ForceReconnect");
        // After a reconnect the Sync panel shows Connected and hides Disconnected.
        Assert.True(Find<Button>("Static Canvas/Sync/Connected").gameObject.activeSelf);
        Assert.False(Find<Button>("Static Canvas/Sync/Disconnected").gameObject.activeSelf);

        Call("Static Canvas", "ArcadeLevelManager.SetArcadeLevel 30");
        // 30 is above the max of 12 set in the save, so the level is held at 12.
        Assert.Equal(12, PlayerInfo.PlayerData.ArcadeCurrentLevel);
        Call("Static Canvas", "ArcadeLevelManager.SetArcadeLevel 7");
        Call("Static Canvas", "ArcadeLevelManager.SetArcadeLevel abc");
        // 7 is accepted, and text that is not a number leaves it at 7.
        Assert.Equal(7, PlayerInfo.PlayerData.ArcadeCurrentLevel);

        Call(Menu, "VerticalSwipingMenu.MoveTo 1");
        Call(Team + "/0 Team/Cristal Type", "CristalTypeSwitch.SwitchType");
        // Switching the cristal type saves Eggs and swaps the button's sprite to egg.
        Assert.Equal("Eggs", Saved.CristalSkinType);
        Assert.Equal("egg", Find<Image>(Team + "/0 Team/Cristal Type").sprite.name);
    }
}
