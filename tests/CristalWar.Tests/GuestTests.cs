/*
 * Drives the hero selection and local match scenes with text commands given to Run (tap, click,
 * call, drag, wait), then checks scene objects found by path and PlayerInfo.PlayerData. The J11
 * tests load MenuPrincipal and open HeroSelection through ButtonHandler. Each choice taps a slot,
 * taps a hero on the scroller and confirms. The tests then compare the TeamManager's order with
 * the saved ids. The J14 tests equip the host and pick the local match with two SelectAction and
 * OK steps. They pass the host's selection with Next, then fill the guest's team through the
 * static SelectionPerso methods before the match starts.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// J11: the hero selection scene; J14: the local two-player match
public class GuestTests : PlayerTest
{
    /// <summary>
    /// Quoted because the object's name has a space; every path with a space given to Run in these
    /// tests is quoted the same way.
    /// </summary>
    private const string Canvas = "\"Static Canvas\"";

    /// <summary>
    /// Ids in slot order, read from the scene's TeamManager, so the asserts that also check
    /// PlayerData.TeamHeroIds test the scene and the data separately.
    /// </summary>
    private static int[] Team => Find<TeamManager>("Static Canvas/Team").heroes.Select(h => h.Id).ToArray();

    private void OpenHeroSelection()
    {
        StartServer();
        // Preload is the scene that calls Build.KeptObjects; loading MenuPrincipal straight away
        // skips it, so the test builds those objects first.
        CristalWar.UnityPlayer.Build.KeptObjects();
        Load("MenuPrincipal");
        // The one-second wait lets the scene change go through before Scene is read.
        Run($"call {Canvas} ButtonHandler.LoadHeroSelectionLevel MenuPrincipal", "wait 1");
        Assert.Equal("HeroSelection", Scene);
    }

    // Slots at x = -4.5, -1.5, 1.5, 4.5 (y = -3); the scroller's heroes 3 apart on y = 2, the shown one at x = 0
    private void Choose(float slotX, float heroX) => Run($"tap {slotX} -3", $"tap {heroX} 2", "wait 0.2",
        "call \"Static Canvas/Hero Scroller\" HeroScroller.SelectCurrentHero");

    [Fact]
    public void J11_heroes_chosen_in_the_scroller_land_in_the_tapped_slots()
    {
        OpenHeroSelection();
        // A new player's team starts as heroes 1 to 4 in order.
        Assert.Equal(new[] { 1, 2, 3, 4 }, Team);

        Choose(1.5f, 6);  // slot 2 shows Mistri (3rd); two to the right: Ttalgi Namu
        Choose(-4.5f, 6); // slot 0 shows Borac (1st); two to the right: Mistri, now out of the team
        // Trace: {1,2,3,4} becomes {1,2,5,4} after the first choice, then {3,2,5,4} once Mistri
        // moves to slot 0; the same order is in the player data.
        Assert.Equal(new[] { 3, 2, 5, 4 }, Team);
        Assert.Equal(new[] { 3, 2, 5, 4 }, PlayerInfo.PlayerData.TeamHeroIds);
        // The slot's model is a clone of the new hero's prefab, named after it.
        Assert.Equal("MistriYellow(Clone)", Find<TeamManager>("Static Canvas/Team").placeHolders[0].name);

        // After this tap slot 0 is the selected one and the scroller shows its hero, Mistri (id
        // 3).
        Run("tap 0 -6", "wait 0.2");
        Assert.Equal(0, Find<TeamManager>("Static Canvas/Team").selectedIndex);
        Assert.Equal(3, Find<HeroScroller>("Static Canvas/Hero Scroller").selectedHero.Id);

        // Leaving forward returns home; the output log is also checked for any line tagged as an
        // exception during the whole visit.
        Run($"call {Canvas} ButtonHandler.LoadNextLevel", "wait 1");
        Assert.Equal("MenuPrincipal", Scene);
        Assert.DoesNotContain("[exception]", Output.ToString());
    }

    [Fact]
    public void A_hero_already_in_the_team_swaps_slots_and_back_returns_home()
    {
        OpenHeroSelection();
        Choose(-4.5f, 9); // Borac's slot gets Con Khi, who was in slot 3
        // Con Khi and Borac trade slots 0 and 3, so the team still holds four different ids.
        Assert.Equal(new[] { 4, 2, 3, 1 }, Team);
        Assert.Equal(new[] { 4, 2, 3, 1 }, PlayerInfo.PlayerData.TeamHeroIds);

        // Going back also lands on the home screen.
        Run($"call {Canvas} ButtonHandler.LoadPreviousLevel", "wait 1");
        Assert.Equal("MenuPrincipal", Scene);
    }

    [Fact]
    public void A_hero_of_a_colour_the_team_holds_takes_that_heros_slot_so_each_colour_stays_once()
    {
        // Hero 8 is made active before the scene opens; it is the one chosen below.
        PlayerInfo.PlayerData.AllHeroes.Single(h => h.Id == 8).IsActive = true;
        OpenHeroSelection();
        Choose(4.5f, 6); // Con Khi's slot gets Kahina purple (two to the right), whose colour Borac holds in slot 0
        // Trace: Kahina purple (8) goes to the tapped slot 3, and Con Khi, pushed out of it, takes
        // slot 0 from Borac, the other purple, so {1,2,3,4} becomes {4,2,3,8}.
        Assert.Equal(new[] { 4, 2, 3, 8 }, Team);
    }

    private const string Selection = "\"Static Canvas/Selection\"";
    private const string Versus = "\"Static Canvas/Menu/0 Play/Play/Description\"";

    // Home with two items in the bag, the host's equipped; the local match chosen on the versus page
    // (action 17 with items, 18 without), the host's team kept
    private void LocalMatchToGuestSelection(int action)
    {
        StartServer();
        var data = PlayerInfo.PlayerData;
        // The host's name is what the info panel must show on the host's turn in J14.
        data.Name = "Aria";
        // Added in the order of AllItems, so MyBag[0], equipped for the host, is whichever of the
        // two comes first there; J14 expects the host to hold RedShieldItem.
        data.MyBag.AddRange(data.AllItems.Where(i => i.PrefabName == "RedShieldItem" || i.PrefabName == "BlueMissileItem"));
        data.SelectedItem = data.MyBag[0];
        CristalWar.UnityPlayer.Build.KeptObjects();
        Load("MenuPrincipal");
        // Two choices on the play page, each confirmed with OK: first 6, then the local match
        // action; after the selection scene loads, Next passes the host's selection, and the next
        // selection is the guest's.
        Run($"call {Versus} MenuActionHandler.SelectAction 6", "click \"Static Canvas/Menu/0 Play/Play/OK\"",
            $"call {Versus} MenuActionHandler.SelectAction {action}", "click \"Static Canvas/Menu/0 Play/Play/OK\"", "wait 6",
            "click \"Static Canvas/Selection/Next\"", "wait 6");
        Assert.True(SelectionPerso.IsGuest);
        Assert.Equal("Guest", Find<Text>("Static Canvas/Selection/pseudo").text);
    }

    // SelectionnerPerso1..4: the guest's team is static, so every slot is set
    private void GuestTeam(params int[] ids) => Run(ids.Select((id, i) => $"call {Selection} SelectionPerso.SelectionnerPerso{i + 1} {id}").ToArray());

    private static GameManager Game => Find<GameManager>("GameManager");

    private static string InfoText => Find<Text>("Dynamic Canvas/Info Panel/Text").text;

    /// <summary>
    /// Skip(1) drops the Transform, which Unity lists first among a GameObject's components; the
    /// player's other component types follow, then its heroes' types in team order.
    /// </summary>
    private static string[] Parts(Player player) => player.GetComponents<Component>().Skip(1).Select(c => c.GetType().Name)
        .Concat(player.heroManager.Getheroes().Select(h => h.GetType().Name)).ToArray();

    [Fact]
    public void J14_the_guests_choices_make_player2_and_each_turn_waits_for_the_info_panel()
    {
        // Index 2 of each list is made active so the guest may pick Button 3 among the colours and
        // the powers.
        PlayerInfo.PlayerData.AllDragonsPower[2].IsActive = PlayerInfo.PlayerData.AllDragonsColor[2].IsActive = true;
        LocalMatchToGuestSelection(17);
        GuestTeam(5, 2, 3, 4);
        // SelectItem 1 picks the bag's second item, the blue missile, for the guest, while the
        // host keeps MyBag[0].
        Run("click \"Static Canvas/Selection/Colours/Button 3\"",
            "click \"Static Canvas/Selection/Powers/Button 3\"", "call \"Static Canvas/Bag\" BagManager.SelectItem 1",
            "click \"Static Canvas/Equip\"", "click \"Static Canvas/Selection/Next\"", "wait 8");

        Assert.Equal("1PlayerTraining", Scene);
        Assert.Equal(new[] { "GuestPlayer", "Ubiquity", "BlueMissileItem", "NamuGreen", "KahinaBlue", "MistriYellow", "ConKhiRed" }, Parts(Game.Player2));
        Assert.Equal(new[] { "Player", "DragonBomb", "RedShieldItem", "BoracPurple", "KahinaBlue", "MistriYellow", "ConKhiRed" }, Parts(Game.Player1));
        // The blue read from the third colour's first html code, the one Button 3 chose, must be
        // the colour of the guest's dragon mesh.
        ColorUtility.TryParseHtmlString(PlayerInfo.PlayerData.AllDragonsColor[2].Colors[0], out var blue);
        Assert.Equal(blue, Game.Player2.transform.Find("Dragon").GetComponentInChildren<MeshColorParent>().color);
        // The guest's choices never reach the host's saved team or dragon power.
        Assert.Equal(new[] { 1, 2, 3, 4 }, PlayerInfo.PlayerData.TeamHeroIds);
        Assert.Equal(1, PlayerInfo.PlayerData.SelectedDragonPower.Id);

        // At the first turn the panel names the host, and the game and Player1 stay Busy until
        // StartNewTurn is called, here by hand.
        Assert.Equal("Aria", InfoText);
        Assert.Equal(GameManager.GAME_STATE.Busy, Game.GameState);
        Assert.Equal(Player.STATE.Busy, Game.Player1.state);
        Run("call GameManager GameManager.StartNewTurn", "wait 2");
        Assert.Same(Game.Player1, GameManager.ActivePlayer);
        Assert.Equal(Player.STATE.Ready, Game.Player1.state);

        // Swaps the two lower-left cells (1.2 world units per cell) until the panel names the
        // guest; six tries bound the loop.
        for (int swaps = 0; swaps < 6 && InfoText != "Guest"; swaps++)
        {
            Run("drag 0 0 1.2 0", "wait 6"); // three actions, or four after a combo
        }
        Assert.Equal("Guest", InfoText);
        // The guest's turn waits for StartNewTurn in the same way as the host's.
        Assert.Equal(Player.STATE.Busy, Game.Player2.state);
        Run("call GameManager GameManager.StartNewTurn", "wait 2");
        Assert.Same(Game.Player2, GameManager.ActivePlayer);
        Assert.Equal(Player.STATE.Ready, Game.Player2.state);
        Assert.DoesNotContain("[exception]", Output.ToString());
    }

    [Fact]
    public void Without_items_nobody_has_one_and_an_incomplete_guest_team_cannot_go_on()
    {
        LocalMatchToGuestSelection(18);
        // In the match without items (action 18) the bag is blocked.
        Assert.True(Find<BagManager>("Static Canvas/Bag").blockItems.activeSelf);
        GuestTeam(1, 2, 3, 4);
        GuestTeam(4); // Con Khi (red) in slot 1 empties slot 4, the other red
        Run("click \"Static Canvas/Selection/Next\"", "wait 1");
        // -1 marks the emptied slot, so the guest's team is incomplete.
        Assert.Equal(new[] { 4, 2, 3, -1 }, GuestPlayer.GuestTeamHeroIds);
        Assert.Equal(Translator.Get("[IncompleteTeam]"), Find<Text>("Dynamic Canvas/AlertTool/Message").text);
        // Next is refused with the alert, and the selection scene stays loaded.
        Assert.Equal("TestSelectionEquipe", Scene);

        // Namu green (5) fills slot 4; Parts now shows no item for either player, and both use
        // DragonBomb.
        Run($"call {Selection} SelectionPerso.SelectionnerPerso4 5", "click \"Static Canvas/Selection/Next\"", "wait 8");
        Assert.Equal(new[] { "GuestPlayer", "DragonBomb", "ConKhiRed", "KahinaBlue", "MistriYellow", "NamuGreen" }, Parts(Game.Player2));
        Assert.Equal(new[] { "Player", "DragonBomb", "BoracPurple", "KahinaBlue", "MistriYellow", "ConKhiRed" }, Parts(Game.Player1));
    }
}
