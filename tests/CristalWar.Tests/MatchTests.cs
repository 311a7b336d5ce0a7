using System.Collections.Generic;
using System.Linq;
using CristalWar.UnityPlayer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// J10 team selection, J12 training match, J13 arcade match, from home through "TestSelectionEquipe" to "1PlayerTraining"
public class MatchTests : PlayerTest
{
    private const string Selection = "\"Static Canvas/Selection\"";

    public MatchTests()
    {
        Build.KeptObjects();
        PlayerInfo.PlayerData.ShortQuests = new List<DailyQuest>();
        PlayerInfo.PlayerData.LongQuests = new List<DailyQuest>();
    }

    private static GameManager Game => Find<GameManager>("GameManager");

    // The mode chosen on the home's play menu and validated (10: easy training, 7: arcade)
    private void GoToSelection(int mode = 10) => Run("wait 1", $"call \"Static Canvas/Menu/0 Play/Play/Description\" MenuActionHandler.SelectAction {mode}",
        "click \"Static Canvas/Menu/0 Play/Play/OK\"", "wait 6");

    // From home to the match, with these commands on the selection screen; waits for the player's first turn
    private void StartMatch(int mode = 10, params string[] onSelection)
    {
        Load("MenuPrincipal");
        GoToSelection(mode);
        Run(onSelection);
        Run("click \"Static Canvas/Selection/Next\"", "wait 6");
        WaitFor(() => Ready);
    }

    private static bool Ready => GameManager.ActivePlayer == Game.Player1 && Game.Player1.state == Player.STATE.Ready && Game.Player1.actionsLeft > 0;

    // The longest line the player can make by swapping two neighbours: the drag, and the cristals it lines up
    private static (string drag, Cristal[] line) BestSwap(CristalManager board)
    {
        var best = ("tap 0 0", new Cristal[0]);
        for (int i = 0; i < 98; i++)
        {
            int x = i / 14, y = i / 2 % 7, x2 = x + i % 2, y2 = y + 1 - i % 2;
            if (x2 > 6 || y2 > 6 || !board.AreCristalSwitchable(board.cristals[x, y], board.cristals[x2, y2])) continue;
            Cristal At(int u, int v) => (u, v) == (x, y) ? board.cristals[x2, y2] : (u, v) == (x2, y2) ? board.cristals[x, y]
                : u < 0 || v < 0 || u > 6 || v > 6 || board.cristals[u, v] == null ? null : board.cristals[u, v];
            foreach (var (px, py, dx, dy) in new[] { (x, y, 1, 0), (x, y, 0, 1), (x2, y2, 1, 0), (x2, y2, 0, 1) })
            {
                var type = At(px, py).Type;
                int a = 0, b = 0;
                while (At(px - dx * (a + 1), py - dy * (a + 1))?.Type == type) a++;
                while (At(px + dx * (b + 1), py + dy * (b + 1))?.Type == type) b++;
                if (type != GameManager.TYPE.None && a + b >= 2 && a + b + 1 > best.Item2.Length)
                {
                    best = (System.FormattableString.Invariant($"drag {1.2f * x} {1.2f * y} {1.2f * x2} {1.2f * y2}"),
                        Enumerable.Range(-a, a + b + 1).Select(k => At(px + dx * k, py + dy * k)).ToArray());
                }
            }
        }
        return best;
    }

    // Plays each of the player's turns with the longest lines until the end panel; returns its text
    private string PlayOut()
    {
        var panel = Find<Image>("Dynamic Canvas/VictoryPanel");
        for (int i = 0; i < 2000 && !panel.enabled; i++)
        {
            Run(Ready ? BestSwap(Game.Player1.cristalManager).drag : "wait 0.5");
        }
        return panel.GetComponentsInChildren<Text>().First(t => t.name == "Info Text").text;
    }

    [Fact]
    public void J10_the_team_chosen_on_the_selection_screen_enters_the_match_and_locked_ones_are_refused_outside_training()
    {
        StartMatch(10, $"call {Selection} SelectionPerso.SelectionnerPerso1 6", "click \"Static Canvas/Selection/Powers/Button 2\"");
        Assert.IsType<BoracGreen>(Game.heroManager1.Getheroes()[0]);
        Assert.IsType<Pressure>(Game.Player1.dragonPower);
        Assert.Equal(new[] { typeof(KahinaBlue), typeof(MistriYellow), typeof(ConKhiRed) }, Game.heroManager1.Getheroes().Skip(1).Select(h => h.GetType()));

        Run("tap 12 8", "click \"Dynamic Canvas/Pause Menu/Quit\"", "wait 6");
        GoToSelection(7);
        Run("wait 6");
        Assert.Equal(-1, PlayerInfo.PlayerData.TeamHeroIds[0]);
        Assert.Equal(1, PlayerInfo.PlayerData.SelectedDragonPower.Id);
        var locked = Find<Button>("Static Canvas/Selection/Heroes/Button war vert");
        Assert.False(locked.interactable);
        Assert.NotNull(locked.transform.Find("Cadenas(Clone)"));
        Run("click \"Static Canvas/Selection/Powers/Button 2\"", "click \"Static Canvas/Selection/Next\"", "wait 6");
        Assert.Equal(1, PlayerInfo.PlayerData.SelectedDragonPower.Id);
        Assert.Equal(Translator.Get("[IncompleteTeam]"), Find<AlertTool>("Dynamic Canvas/AlertTool").GetComponentInChildren<Text>().text);
        Assert.Equal("TestSelectionEquipe", Scene);
    }

    [Fact]
    public void J12_a_swap_breaks_the_line_and_powers_its_hero_and_a_whole_training_match_ends_on_the_panel_with_XP()
    {
        StartMatch();
        var (drag, line) = BestSwap(Game.Player1.cristalManager);
        var hero = Game.heroManager1.Getheroes().Single(h => h.Type == line[0].Type);
        Run(drag, "wait 3");
        Assert.All(line, c => Assert.True(c == null));
        Assert.True(hero.Power > 0);
        Assert.Equal(2, Game.Player1.actionsLeft);

        Assert.Contains(PlayOut(), new[] { Translator.Get("[Victory]"), Translator.Get("[Defeat]") });
        Assert.All(PlayerInfo.PlayerData.TeamHeroes, h => Assert.True(h.XP > 0 || h.Level > 1));
        Run("click \"Dynamic Canvas/VictoryPanel/No Reward/Home\"", "wait 6");
        Assert.Equal("MenuPrincipal", Scene);
    }

    [Fact]
    public void J13_an_arcade_win_at_the_max_level_pays_5_plus_2_per_AI_level_and_opens_the_next_level()
    {
        foreach (var hero in PlayerInfo.PlayerData.TeamHeroes)
        {
            hero.Level = 100;
        }
        StartMatch(7);
        Assert.Equal(AIPlayer.AI_LEVEL.Easy, ((AIPlayer)Game.Player2).aiLevel);

        Assert.Equal(Translator.Get("[Victory]"), PlayOut());
        Assert.Equal("7", Find<Text>("Dynamic Canvas/VictoryPanel/Reward/Amount").text);
        Assert.Equal(7, PlayerInfo.PlayerData.CurrentMoney);
        Assert.Equal(2, PlayerInfo.PlayerData.ArcadeMaxLevel);
    }

    [Fact]
    public void The_attack_phase_higher_power_hits_a_tie_fails_and_a_dead_heros_line_hits_the_dragon()
    {
        StartMatch();
        Run("wait 31");
        WaitFor(() => Game.GameState == GameManager.GAME_STATE.Attacking && GameObject.Find("CristalEnergy(Clone)") == null, "wait 0.02");
        var mine = Game.heroManager1.Getheroes();
        var theirs = Game.heroManager2.Getheroes();
        foreach (var h in mine.Concat(theirs))
        {
            h.SpecialPoints = 0;
            h.rawPower = 0;
        }
        (mine[0].rawPower, theirs[0].rawPower, mine[1].rawPower, theirs[1].rawPower, mine[2].rawPower) = (50, 30, 40, 40, 25);
        theirs[2].Health = 0;
        var before = mine.Concat(theirs).Select(h => h.Health).ToArray();
        var dragon = Game.Player2.currentHealth;
        WaitFor(() => Game.GameState == GameManager.GAME_STATE.Playing);

        Assert.Equal(new[] { before[0], before[1], before[2], before[3], before[4] - 20, before[5], theirs[2].Health, before[7] }, mine.Concat(theirs).Select(h => h.Health));
        Assert.Equal(dragon - 25, Game.Player2.currentHealth);
    }

    [Fact]
    public void The_dragon_power_fires_only_with_a_full_gauge_and_an_item_is_used_once()
    {
        PlayerInfo.PlayerData.MyBag.Add(PlayerInfo.PlayerData.AllItems.First(i => i.PrefabName == "WhitePVPotionItem"));
        StartMatch(10, "click \"Static Canvas/Selection/Powers/Button 2\"", "call \"Static Canvas/Bag\" BagManager.SelectItem 0", "click \"Static Canvas/Equip\"");
        Run("call GameManager/Player1 Player.AddPower 49", "click \"Static Canvas/Player1Power/Button\"");
        Assert.Equal(0, Game.Player2.isPressured);
        Run("call GameManager/Player1 Player.AddPower 1", "click \"Static Canvas/Player1Power/Button\"", "wait 1");
        Assert.Equal(1, Game.Player2.isPressured);
        Assert.Equal(0, Game.Player1.currentPower);

        var heroes = Game.heroManager1.Getheroes();
        foreach (var h in heroes)
        {
            h.Health = 100;
        }
        Run("click \"Static Canvas/Player1Item\"", "wait 1", "click \"Static Canvas/Player1Item\"", "wait 1");
        var healed = heroes.Single(h => h.Health > 100);
        Assert.Equal(100 + Mathf.Round(0.3f * healed.MaxHealth), healed.Health);
        Assert.False(Game.Player1.HasItem);
        Assert.Equal(3, Game.Player1.actionsLeft);
    }
}
