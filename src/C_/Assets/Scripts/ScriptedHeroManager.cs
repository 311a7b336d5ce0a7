using UnityEngine;

// The tutorial's heroes: while the tutorial waits for a hero swap (expectedStartHero/expectedEndHero)
// only that swap is let through.
public class ScriptedHeroManager : HeroManager
{
    public Hero expectedStartHero;
    public Hero expectedEndHero;

    public void ShowHand()
    {
        FindObjectOfType<HandManager>().Show(expectedStartHero.transform.position, expectedEndHero.transform.position, true);
    }

    protected override bool SelectFirstHero(Hero hero)
    {
        if (expectedStartHero != null && hero != expectedStartHero)
        {
            return false;
        }
        return base.SelectFirstHero(hero);
    }

    protected override void SelectTargetHero(Hero hero)
    {
        if (expectedEndHero == null || hero == expectedEndHero)
        {
            base.SelectTargetHero(hero);
        }
    }

    public void SwitchHeroes(int startLine, int endLine)
    {
        SelectFirstHero(startLine);
        SelectTargetHero(endLine);
        TrySwitchHeroes();
    }
}
