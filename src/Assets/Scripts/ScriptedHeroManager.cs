using System.Linq;
using UnityEngine;

// The tutorial's heroes: the team its scripted boards are written for (hero ids by line; in the second tutorial
// the player's line 1 starts dead, for the feather to bring back), and while the tutorial waits for a hero swap
// (expectedStartHero/expectedEndHero) only that swap is let through.
public class ScriptedHeroManager : HeroManager
{
    public Hero expectedStartHero;
    public Hero expectedEndHero;

    public override void InitializeHeroes(ref HeroData[] selectedHeroes)
    {
        // Player2 always gets ids 1, 2, 5, 4, whatever the tutorial level.
        var tutorial2Player1 = AIManager.TutorialLevel == 2 && player.name == "Player1";
        var ids = player.name == "Player2" ? new[] { 1, 2, 5, 4 } : tutorial2Player1 ? new[] { 1, 3, 5, 4 } : new[] { 1, 2, 3, 4 };
        // Levels are read before the array is replaced so each slot keeps the level it was given;
        // the loop assumes at most four incoming heroes.
        var levels = selectedHeroes.Select(h => h.Level).ToArray();
        // First requires every id to be present in AllHeroes.
        selectedHeroes = ids.Select(id => PlayerInfo.PlayerData.AllHeroes.First(h => h.Id == id).Clone()).ToArray();
        for (int i = 0; i < levels.Length; i++)
        {
            selectedHeroes[i].Level = levels[i];
        }
        if (tutorial2Player1)
        {
            // Index 1 is the second line, hero id 3.
            selectedHeroes[1].StartingHealth = 0;
        }
        base.InitializeHeroes(ref selectedHeroes);
    }

    public void ShowHand()
    {
        GetComponent<HandManager>().Show(expectedStartHero.transform.position, expectedEndHero.transform.position, true);
    }

    protected override void SwitchHeroes()
    {
        GetComponent<HandManager>().Stop();
        base.SwitchHeroes();
    }

    protected override bool SelectFirstHero(Hero hero)
    {
        if (expectedStartHero != null && hero != expectedStartHero)
        {
            return false;
        }
        return base.SelectFirstHero(hero);
    }

    /// <summary>
    /// A hero other than the expected one is ignored without any feedback.
    /// </summary>
    protected override void SelectTargetHero(Hero hero)
    {
        if (expectedEndHero == null || hero == expectedEndHero)
        {
            base.SelectTargetHero(hero);
        }
    }

    /// <summary>
    /// Goes through the same expectation checks as player input.
    /// </summary>
    public void SwitchHeroes(int startLine, int endLine)
    {
        SelectFirstHero(startLine);
        SelectTargetHero(endLine);
        TrySwitchHeroes();
    }
}
