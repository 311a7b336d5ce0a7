/*
 * Plays matches from the home screen. StartMatch picks a mode on the play page, runs the given
 * commands on team selection and waits until Player1 may act. BestSwap searches Player1's 7 by 7
 * board for the neighbour swap making the longest line, and PlayOut repeats it each turn until the
 * victory panel shows. AttackPhase stops at the start of an attack phase and clears every hero's
 * power and special, so each test sets exact values. The tests check the match team, line
 * breaking, rewards, attacks, the dragon power, items, the turn timer, specials and the AI's move
 * search.
 */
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
        // MenuPrincipal is loaded directly, so the objects Preload would build with KeptObjects
        // are built here.
        Build.KeptObjects();
        // Both quest lists start empty for every match test.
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
        // Returns only once Player1 is active, Ready and has actions left.
        WaitFor(() => Ready);
    }

    private static bool Ready => GameManager.ActivePlayer == Game.Player1 && Game.Player1.state == Player.STATE.Ready && Game.Player1.actionsLeft > 0;

    // The longest line the player can make by swapping two neighbours: the drag, and the cristals it lines up
    private static (string drag, Cristal[] line) BestSwap(CristalManager board)
    {
        // Returned as is when no swap makes a line of three: a tap at the origin and an empty
        // line.
        var best = ("tap 0 0", new Cristal[0]);
        // 98 = 49 cells times two neighbours, each pair of steps covering one cell.
        for (int i = 0; i < 98; i++)
        {
            // Even i pairs cell (x, y) with the one above it, odd i with the one to its right;
            // e.g. i = 15 gives x = 1, y = 7 % 7 = 0 and the pair (1, 0)-(2, 0), and i = 16 gives
            // (1, 1)-(1, 2).
            int x = i / 14, y = i / 2 % 7, x2 = x + i % 2, y2 = y + 1 - i % 2;
            // Pairs past column or row 6, and pairs the board will not switch, are skipped.
            if (x2 > 6 || y2 > 6 || !board.AreCristalSwitchable(board.cristals[x, y], board.cristals[x2, y2])) continue;
            // Reads the board as it would be after the swap: the two cells trade cristals, and
            // cells off the board or empty give null, which ends a run.
            Cristal At(int u, int v) => (u, v) == (x, y) ? board.cristals[x2, y2] : (u, v) == (x2, y2) ? board.cristals[x, y]
                : u < 0 || v < 0 || u > 6 || v > 6 || board.cristals[u, v] == null ? null : board.cristals[u, v];
            // Both directions through each of the two moved cells are checked.
            foreach (var (px, py, dx, dy) in new[] { (x, y, 1, 0), (x, y, 0, 1), (x2, y2, 1, 0), (x2, y2, 0, 1) })
            {
                var type = At(px, py).Type;
                // a counts matching cristals before the cell, b after it; the line is a + b + 1
                // long.
                int a = 0, b = 0;
                while (At(px - dx * (a + 1), py - dy * (a + 1))?.Type == type) a++;
                while (At(px + dx * (b + 1), py + dy * (b + 1))?.Type == type) b++;
                // A line needs at least three of a type other than None and must be strictly
                // longer than the best so far, so the first of equal lines is kept.
                if (type != GameManager.TYPE.None && a + b >= 2 && a + b + 1 > best.Item2.Length)
                {
                    // Cells are 1.2 world units apart, and Invariant keeps a dot as the decimal
                    // mark: x = 1, y = 0 to x2 = 2 gives 'drag 1.2 0 2.4 0'. The line lists the
                    // cristals from -a to +b as placed after the swap.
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
        // At most 2000 steps: the best swap when Player1 may act, otherwise half a second of
        // waiting.
        for (int i = 0; i < 2000 && !panel.enabled; i++)
        {
            Run(Ready ? BestSwap(Game.Player1.cristalManager).drag : "wait 0.5");
        }
        // The result is the text of the panel's child Text named Info Text.
        return panel.GetComponentsInChildren<Text>().First(t => t.name == "Info Text").text;
    }

    [Fact]
    public void J10_the_team_chosen_on_the_selection_screen_enters_the_match_and_locked_ones_are_refused_outside_training()
    {
        // Hero 6, Borac green, goes in slot 1 and Powers Button 2 picks Pressure; training accepts
        // both.
        StartMatch(10, $"call {Selection} SelectionPerso.SelectionnerPerso1 6", "click \"Static Canvas/Selection/Powers/Button 2\"");
        Assert.IsType<BoracGreen>(Game.heroManager1.Getheroes()[0]);
        Assert.IsType<Pressure>(Game.Player1.dragonPower);
        Assert.Equal(new[] { typeof(KahinaBlue), typeof(MistriYellow), typeof(ConKhiRed) }, Game.heroManager1.Getheroes().Skip(1).Select(h => h.GetType()));

        // Leaves the match through the pause menu and goes back home, then picks the arcade (7).
        Run("tap 12 8", "click \"Dynamic Canvas/Pause Menu/Quit\"", "wait 6");
        GoToSelection(7);
        Run("wait 6");
        // Outside training the locked hero is taken out of slot 0 (-1), and the power stays id 1.
        Assert.Equal(-1, PlayerInfo.PlayerData.TeamHeroIds[0]);
        Assert.Equal(1, PlayerInfo.PlayerData.SelectedDragonPower.Id);
        var locked = Find<Button>("Static Canvas/Selection/Heroes/Button war vert");
        Assert.False(locked.interactable);
        // The locked hero's button is disabled and carries a padlock clone.
        Assert.NotNull(locked.transform.Find("Cadenas(Clone)"));
        Run("click \"Static Canvas/Selection/Powers/Button 2\"", "click \"Static Canvas/Selection/Next\"", "wait 6");
        // Clicking the locked power and Next changes nothing: the power stays 1, the team is
        // incomplete and the scene stays.
        Assert.Equal(1, PlayerInfo.PlayerData.SelectedDragonPower.Id);
        Assert.Equal(Translator.Get("[IncompleteTeam]"), Find<AlertTool>("Dynamic Canvas/AlertTool").GetComponentInChildren<Text>().text);
        Assert.Equal("TestSelectionEquipe", Scene);
    }

    [Fact]
    public void J12_a_swap_breaks_the_line_and_powers_its_hero_and_a_whole_training_match_ends_on_the_panel_with_XP()
    {
        StartMatch();
        var (drag, line) = BestSwap(Game.Player1.cristalManager);
        // The hero whose type matches the line's cristals is the one the line should power.
        var hero = Game.heroManager1.Getheroes().Single(h => h.Type == line[0].Type);
        Run(drag, "wait 3");
        // Unity's == treats destroyed objects as null, so every broken cristal compares equal to
        // null.
        Assert.All(line, c => Assert.True(c == null));
        Assert.True(hero.Power > 0);
        // The swap used one of the three actions.
        Assert.Equal(2, Game.Player1.actionsLeft);

        Assert.Contains(PlayOut(), new[] { Translator.Get("[Victory]"), Translator.Get("[Defeat]") });
        // Every team hero gained XP or a level from the match.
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
        // The first arcade level plays an Easy AI.
        Assert.Equal(AIPlayer.AI_LEVEL.Easy, ((AIPlayer)Game.Player2).aiLevel);

        Assert.Equal(Translator.Get("[Victory]"), PlayOut());
        // Trace: 5 + 2 for the Easy level = 7 cristals, all added to CurrentMoney, and the max
        // arcade level moves from 1 to 2.
        Assert.Equal("7", Find<Text>("Dynamic Canvas/VictoryPanel/Reward/Amount").text);
        Assert.Equal(7, PlayerInfo.PlayerData.CurrentMoney);
        Assert.Equal(2, PlayerInfo.PlayerData.ArcadeMaxLevel);
    }

    // Waits for the next attack phase and, before its first attack, takes every hero's power and special away
    private (Hero[] mine, Hero[] theirs) AttackPhase()
    {
        // 31 seconds outlast a turn timer (28 to 31 seconds in the idle test); then polling every
        // 0.02 s waits for the attack state with no cristal energy still flying.
        Run("wait 31");
        WaitFor(() => Game.GameState == GameManager.GAME_STATE.Attacking && GameObject.Find("CristalEnergy(Clone)") == null, "wait 0.02");
        var mine = Game.heroManager1.Getheroes();
        var theirs = Game.heroManager2.Getheroes();
        foreach (var h in mine.Concat(theirs))
        {
            h.SpecialPoints = 0;
            // With power and special at 0, the test's own values are the only ones the attacks
            // use.
            h.rawPower = 0;
        }
        return (mine, theirs);
    }

    [Fact]
    public void The_attack_phase_higher_power_hits_a_tie_fails_and_a_dead_heros_line_hits_the_dragon()
    {
        StartMatch();
        var (mine, theirs) = AttackPhase();
        (mine[0].rawPower, theirs[0].rawPower, mine[1].rawPower, theirs[1].rawPower, mine[2].rawPower) = (50, 30, 40, 40, 25);
        theirs[2].Health = 0;
        var before = mine.Concat(theirs).Select(h => h.Health).ToArray();
        var dragon = Game.Player2.currentHealth;
        WaitFor(() => Game.GameState == GameManager.GAME_STATE.Playing);

        Assert.Equal(new[] { before[0], before[1], before[2], before[3], before[4] - 20, before[5], theirs[2].Health, before[7] }, mine.Concat(theirs).Select(h => h.Health));
        // The dead hero's line sends its full 25 to the enemy dragon.
        Assert.Equal(dragon - 25, Game.Player2.currentHealth);
    }

    [Fact]
    public void The_dragon_power_fires_only_with_a_full_gauge_and_an_item_is_used_once()
    {
        PlayerInfo.PlayerData.MyBag.Add(PlayerInfo.PlayerData.AllItems.First(i => i.PrefabName == "WhitePVPotionItem"));
        // Pressure is the power, and the potion, the only bag item, is equipped.
        StartMatch(10, "click \"Static Canvas/Selection/Powers/Button 2\"", "call \"Static Canvas/Bag\" BagManager.SelectItem 0", "click \"Static Canvas/Equip\"");
        // 49 points leave the gauge short, so the click fires nothing.
        Run("call GameManager/Player1 Player.AddPower 49", "click \"Static Canvas/Player1Power/Button\"");
        Assert.Equal(0, Game.Player2.isPressured);
        Run("call GameManager/Player1 Player.AddPower 1", "click \"Static Canvas/Player1Power/Button\"", "wait 1");
        Assert.Equal(1, Game.Player2.isPressured);
        // The 50th point fills it: the power fires once and the gauge empties.
        Assert.Equal(0, Game.Player1.currentPower);

        var heroes = Game.heroManager1.Getheroes();
        foreach (var h in heroes)
        {
            // Every hero is set to 100 health so the heal shows on one of them.
            h.Health = 100;
        }
        Run("click \"Static Canvas/Player1Item\"", "wait 1", "click \"Static Canvas/Player1Item\"", "wait 1");
        var healed = heroes.Single(h => h.Health > 100);
        // One hero gets round(0.3 × MaxHealth) once, though the item was clicked twice, and
        // neither the power nor the item took one of the three actions.
        Assert.Equal(100 + Mathf.Round(0.3f * healed.MaxHealth), healed.Health);
        Assert.False(Game.Player1.HasItem);
        Assert.Equal(3, Game.Player1.actionsLeft);
    }

    [Fact]
    public void An_idle_players_turn_ends_when_its_timer_runs_out_every_turn()
    {
        StartMatch();
        for (int turn = 0; turn < 2; turn++)
        {
            WaitFor(() => Ready);
            var start = Time.time;
            WaitFor(() => Game.Player1.state != Player.STATE.Ready, "wait 0.5", 100);
            // From Ready to the end of an untouched turn takes 28 to 31 seconds, on each of two
            // turns.
            Assert.InRange(Time.time - start, 28f, 31f);
        }
    }

    [Fact]
    public void Specials_Namu_blue_raises_its_dead_next_ally_and_the_Con_Khi_heal_leaves_with_its_last_turn()
    {
        PlayerInfo.PlayerData.TeamHeroIds = new[] { 25, 19, 16, 24 }; // Mistri green, Con Khi yellow, Namu blue, Mistri purple
        StartMatch();
        var (mine, _) = AttackPhase();
        mine[3].Health = 0;
        (mine[1].rawPower, mine[1].SpecialPoints, mine[2].rawPower, mine[2].SpecialPoints) = (40, 1, 50, 1);
        // Con Khi yellow and Namu blue each get a special point and power to attack.
        WaitFor(() => Game.GameState == GameManager.GAME_STATE.Playing);

        Assert.Equal((1, 1, false), (mine[3].Health, mine[3].shieldDuration, mine[1].IsShielded)); // at level 100, Namu's dead next ally is raised
        Assert.NotNull(Game.Player1.transform.Find("ConKhiYellowHeal"));
        Game.Player1.procs.Single(p => p.Name == "ConKhiYellowHeal").Duration = 1; // its last turn is the player's next one
        // Waits until the proc has run out, then briefly for its object to leave the player.
        WaitFor(() => !Game.Player1.procs.Any(p => p.Name == "ConKhiYellowHeal"), "wait 1", 200);
        Run("wait 0.1");
        Assert.True(Game.Player1.transform.Find("ConKhiYellowHeal") == null);
    }

    [Fact]
    public void A_Mistri_green_drone_replaced_before_it_used_a_charge_gives_no_power()
    {
        PlayerInfo.PlayerData.TeamHeroIds = new[] { 25, 19, 16, 24 };
        foreach (var hero in PlayerInfo.PlayerData.TeamHeroes)
        {
            (hero.IsActive, hero.Level) = (true, 50); // the arcade keeps the levels: drones of 8 charges
        }
        StartMatch(7);
        for (int phase = 0; phase < 2; phase++)
        {
            var (mine, _) = AttackPhase();
            (mine[2].Health, mine[3].Health, mine[0].rawPower, mine[0].SpecialPoints) = (0, 0, 50, 2); // drones on Mistri and line 1
            WaitFor(() => mine[1].rawPower > 0 || Game.GameState == GameManager.GAME_STATE.Playing, "wait 0.02");
            Assert.Equal(0, mine[1].rawPower);
        }
    }

    [Fact]
    public void A_missile_clicked_twice_in_its_flight_hits_once()
    {
        PlayerInfo.PlayerData.MyBag.Add(PlayerInfo.PlayerData.AllItems.First(i => i.PrefabName == "WhiteMissileItem"));
        StartMatch(10, "call \"Static Canvas/Bag\" BagManager.SelectItem 0", "click \"Static Canvas/Equip\"");
        var theirs = Game.heroManager2.Getheroes();
        var before = theirs.Select(h => h.Health).ToArray();
        // The second click comes 0.1 s after the first, while the missile is still flying.
        Run("click \"Static Canvas/Player1Item\"", "wait 0.1", "click \"Static Canvas/Player1Item\"", "wait 8");

        var hit = Assert.Single(theirs.Where((h, i) => h.Health != before[i]));
        // The one hero hit loses round(0.3 × MaxHealth) once, and the item is used up.
        Assert.Equal(before[System.Array.IndexOf(theirs, hit)] - Mathf.Round(hit.MaxHealth * 0.3f), hit.Health);
        Assert.False(Game.Player1.HasItem);
    }

    [Fact]
    public void The_AI_finds_the_one_line_in_its_last_column_and_keeps_a_hero_order_that_wins()
    {
        StartMatch();
        var board = (AICristalManager)Game.Player2.cristalManager;
        var types = Game.heroManager2.Getheroes().Select(h => h.Type).ToArray();
        for (int i = 0; i < 49; i++)
        {
            // Cell (x, y) = (i % 7, i / 7) gets types[(x + 2y) % 4], except (6, 6), which gets
            // types[0]. Column 6 reads indices 2,0,2,0,2,0,0 from y = 0; swapping y = 3 and 4
            // gives 2,0,2,2,0,0,0, three 0s on y = 4 to 6.
            board.cristals[i % 7, i / 7].Type = types[i == 48 ? 0 : (i % 7 + 2 * (i / 7)) % 4]; // no line; one swap makes one: (6, 3) with (6, 4)
        }
        board.Calculate();
        WaitFor(() =>
        {
            if (board.readyForNextCalc == true) board.ResumeCalculation(); // as the AI does on its turn
            return board.NextMove != null;
        }, "wait 0.02", 200);
        Assert.Equal((6, 3, 6, 4), (board.NextMove.First.X, board.NextMove.First.Y, board.NextMove.Second.X, board.NextMove.Second.Y));

        var mine = Game.heroManager1.Getheroes();
        var theirs = Game.heroManager2.Getheroes();
        (theirs[0].rawPower, mine[0].Health, mine[1].Health, Game.Player1.currentHealth) = (20, 0, 1, 1);
        GameManager.InactivePlayer = Game.Player1; // as on the AI's turn
        Assert.False(((AIHeroManager)Game.heroManager2).IsHeroMoveWorthIt()); // line 0 ends the match; a swap would only kill at line 1
    }
}
