/*
 * Checks hero data rules with no scene. Experience carries over across levels. Past level 100,
 * further levels become cristals only for the player's own heroes. A talent is earned each 20
 * levels and adds about ten percent to its stat, and a clone owns its talents.
 */
using System.Linq;
using Xunit;

public class HeroDataTests : GameTest
{
    /// <summary>
    /// Seven talent slots, all zero; a test marks a talent learned by setting its entry to 1.
    /// </summary>
    private static HeroData NewHero(int level) =>
        new HeroData { Name = "Borac", PrefabName = "BoracPurple", CristalPrefabName = "PurpleCristal", Level = level, NewTalents = new int[7] };

    [Fact]
    public void Experience_raises_the_level_and_keeps_the_rest()
    {
        var hero = NewHero(1);
        hero.AddXP(hero.NextLevelXP - 1);
        Assert.Equal(1, hero.Level);

        // Trace from level 1: the 1 finishes level 1, a level-2 hero's NextLevelXP finishes level
        // 2, and the 5 left stays as XP toward level 4.
        hero.AddXP(1 + NewHero(2).NextLevelXP + 5);
        Assert.Equal(3, hero.Level);
        Assert.Equal(5, hero.OnGoingXP, 3);
        Assert.True(NewHero(3).NextLevelXP > NewHero(1).NextLevelXP);
    }

    [Fact]
    public void Past_level_100_only_the_players_own_heroes_earn_cristals()
    {
        var own = PlayerInfo.PlayerData.AllHeroes[0];
        own.Level = 100;
        var copy = own.Clone();

        // A clone at level 100 earns nothing, so CurrentMoney stays 0.
        copy.AddXP(copy.NextLevelXP);
        Assert.Equal(0, PlayerInfo.PlayerData.CurrentMoney);

        // Two levels' worth of XP keeps the own hero at 100 and pays CristalsPerLevelAboveMax
        // twice.
        own.AddXP(2 * own.NextLevelXP);
        Assert.Equal(100, own.Level);
        Assert.Equal(2 * HeroData.CristalsPerLevelAboveMax, PlayerInfo.PlayerData.CurrentMoney);
    }

    [Fact]
    public void Talents_come_every_20_levels_and_raise_their_stat_by_ten_percent()
    {
        Assert.Equal(0, NewHero(19).MaxTalents);
        Assert.Equal(5, NewHero(100).MaxTalents);

        var hero = NewHero(40);
        var plain = hero.Clone();
        hero.NewTalents[0] = 1;
        hero.NewTalents[2] = 1;
        hero.NewTalents[4] = 1;

        // Talents 0, 2 and 4 raise life, power and max power; the range allows for rounding.
        Assert.InRange(hero.MaxLife / (double)plain.MaxLife, 1.09, 1.11);
        Assert.InRange(hero.Power / plain.Power, 1.09, 1.11);
        Assert.InRange(hero.MaxPower / (double)plain.MaxPower, 1.09, 1.11);
        Assert.True(NewHero(40).MaxLife > NewHero(1).MaxLife);
    }

    [Fact]
    public void A_clone_does_not_share_its_talents()
    {
        var hero = NewHero(60);
        var clone = hero.Clone();
        clone.NewTalents[6] = 1;
        clone.Level = 1;

        Assert.Equal(0, hero.NewTalents.Sum());
        Assert.Equal(60, hero.Level);
    }
}
