/*
 * Sets up a player whose team comes from the static GuestTeamHeroIds list and whose dragon power,
 * color and item come from static fields instead of the saved player data. Initialize clones each
 * hero and forces it to level 100. It then builds the heroes and cristals and derives health the
 * same way Player.Initialize does.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class GuestPlayer : Player
{
    public static int[] GuestTeamHeroIds = new int[] { 1, 2, 3, 4 };
    public static HeroData[] GuestTeam
    {
        get
        {
            var list = new List<HeroData>();
            for (int i = 0; i < GuestTeamHeroIds.Length; i++)
            {
                // Looks up each id among all known heroes; an id with no match gives a null entry.
                list.Add(PlayerInfo.PlayerData.AllHeroes.SingleOrDefault(h => h.Id == GuestTeamHeroIds[i]));
            }
            return list.ToArray();
        }
    }

    public static DragonPowerData SelectedDragonPower;
    public static DragonColorData SelectedDragonColor;
    public static ItemData SelectedItem;

    public override void Initialize()
    {
        HeroData[] heroes;
        if (GuestTeam == null)
        {
            heroes = PlayerInfo.PlayerData.TeamHeroes.Select(h => h.Clone()).ToArray();
        }
        else
        {
            heroes = GuestTeam.Select(h => h.Clone()).ToArray();
        }
        foreach (var hero in heroes)
        {
            hero.Level = 100;
        }
        heroManager.InitializeHeroes(ref heroes);

        cristalManager.InitializeCristals(heroes);
        lifeManager.maxValue = maxHealth = 2 * (int)heroes.Average(h => h.MaxLife);
        currentHealth = Mathf.Floor(maxHealth * 3 / 4f);

        // Here the dragon power is attached after the heroes are built, while Player.Initialize
        // attaches it before.
        AttachDragonPower(SelectedDragonPower);
        AttachDragonColor(SelectedDragonColor);

        if (AIManager.UseItems)
            AttachItem(SelectedItem?.PrefabName);

        lifeManager.value = currentHealth;
        UpdatePowerIcon();
    }
}
