using System.Linq;
using Xunit;

// J11: the hero selection scene; J14: the local two-player match
public class GuestTests : PlayerTest
{
    private const string Canvas = "\"Static Canvas\"";

    private static int[] Team => Find<TeamManager>("Static Canvas/Team").heroes.Select(h => h.Id).ToArray();

    private void OpenHeroSelection()
    {
        StartServer();
        CristalWar.UnityPlayer.Build.KeptObjects();
        Load("MenuPrincipal");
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
        Assert.Equal(new[] { 1, 2, 3, 4 }, Team);

        Choose(1.5f, 6);  // slot 2 shows Mistri (3rd); two to the right: Ttalgi Namu
        Choose(-4.5f, 6); // slot 0 shows Borac (1st); two to the right: Mistri, now out of the team
        Assert.Equal(new[] { 3, 2, 5, 4 }, Team);
        Assert.Equal(new[] { 3, 2, 5, 4 }, PlayerInfo.PlayerData.TeamHeroIds);
        Assert.Equal("MistriYellow(Clone)", Find<TeamManager>("Static Canvas/Team").placeHolders[0].name);

        Run("tap 0 -6", "wait 0.2");
        Assert.Equal(0, Find<TeamManager>("Static Canvas/Team").selectedIndex);
        Assert.Equal(3, Find<HeroScroller>("Static Canvas/Hero Scroller").selectedHero.Id);

        Run($"call {Canvas} ButtonHandler.LoadNextLevel", "wait 1");
        Assert.Equal("MenuPrincipal", Scene);
        Assert.DoesNotContain("[exception]", Output.ToString());
    }

    [Fact]
    public void A_hero_already_in_the_team_swaps_slots_and_back_returns_home()
    {
        OpenHeroSelection();
        Choose(-4.5f, 9); // Borac's slot gets Con Khi, who was in slot 3
        Assert.Equal(new[] { 4, 2, 3, 1 }, Team);
        Assert.Equal(new[] { 4, 2, 3, 1 }, PlayerInfo.PlayerData.TeamHeroIds);

        Run($"call {Canvas} ButtonHandler.LoadPreviousLevel", "wait 1");
        Assert.Equal("MenuPrincipal", Scene);
    }
}
