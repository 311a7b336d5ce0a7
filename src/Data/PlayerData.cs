/*
 * Holds one player's saved progress, including heroes, team, dragon powers and colors, bag items,
 * quests, money and settings, as public fields that Newtonsoft.Json writes to and reads from
 * PlayerPrefs. The Check methods reconcile loaded data with catalogs built in code. CheckHeroData
 * adds missing heroes and refreshes their display fields. CheckDragonData and CheckDragonColorData
 * replace their arrays with fresh lists, carrying over each entry's IsActive flag by position.
 * CheckItemData rebuilds the item catalog, which is never serialized, and swaps bag entries for
 * catalog instances, after which the selected power, color and item point into the current arrays.
 * Save writes the whole object as JSON, and Clone copies it through the same JSON.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Newtonsoft.Json, used by Save and Clone, writes every public field and property of this class
/// except those marked JsonIgnore, so any new public member becomes part of the saved data.
/// </summary>
[Serializable]
public class PlayerData
{
    /// <summary>
    /// This is the only constructor, and JsonConvert.DeserializeObject in Clone builds instances
    /// through it before filling fields from JSON, so a default set here would be overwritten by
    /// any value present in the JSON.
    /// </summary>
    public PlayerData()
    { }

    public string Name;
    /// <summary>
    /// Check keeps this array sorted by Id each time it inserts a hero; TeamHeroIds and TeamHeroes
    /// look heroes up here by Id.
    /// </summary>
    public HeroData[] AllHeroes;
    /// <summary>
    /// Ids of heroes in AllHeroes, in team order; CheckHeroData fills it with the four lowest ids
    /// only when it is null.
    /// </summary>
    public int[] TeamHeroIds;
    /// <summary>
    /// CheckDragonData replaces this array wholesale, and only each entry's IsActive survives from
    /// the loaded data, matched by array position.
    /// </summary>
    public DragonPowerData[] AllDragonsPower;
    /// <summary>
    /// After CheckDragonData this is an element of AllDragonsPower with the same Id, or the first
    /// power when no Id matches or nothing was selected.
    /// </summary>
    public DragonPowerData SelectedDragonPower;
    /// <summary>
    /// CheckDragonColorData replaces this array in the same way as the powers, keeping only
    /// IsActive by position.
    /// </summary>
    public DragonColorData[] AllDragonsColor;
    /// <summary>
    /// After CheckDragonColorData this is an element of AllDragonsColor with the same Id, or the
    /// first color as fallback.
    /// </summary>
    public DragonColorData SelectedDragonColor;
    /// <summary>
    /// Skipped by Save and Clone, so it is null after a load or a Clone until CheckItemData
    /// rebuilds it.
    /// </summary>
    [JsonIgnore]
    public ItemData[] AllItems;
    /// <summary>
    /// CheckItemData replaces each entry with the catalog object of the same Id, so bag entries
    /// share instances with AllItems.
    /// </summary>
    public List<ItemData> MyBag;
    /// <summary>
    /// Set to 9 only when CheckItemData finds no bag; otherwise the loaded value is kept as is.
    /// </summary>
    public int BagSize;

    /// <summary>
    /// CheckItemData re-resolves this by Id against MyBag, and it becomes null when the bag holds
    /// no item with that Id.
    /// </summary>
    public ItemData SelectedItem;
    public List<Achievement> Achievements;
    public List<Achievement> EarnedAchievements;
    public int LastArcadeLevelSent;
    public int LastTotalLevelsSent;
    public double TotalMoney;
    public double CurrentMoney;

    public List<DailyQuest> LongQuests;
    public List<DailyQuest> ShortQuests;

    public DateTime LatestShortQuestDate;
    public DateTime LatestLongQuestDate;
    public int LatestShortQuestId;
    public int LatestLongQuestId;

    public int ArcadeMaxLevel;
    public int ArcadeCurrentLevel;

    /// <summary>
    /// A property rather than a field, but JsonConvert still serializes it because it has a public
    /// getter and setter.
    /// </summary>
    public string UserID { get; set; }

    public int PvPScore;

    public int SyncVersion;

    /// <summary>
    /// Built anew on every read by looking up each id of TeamHeroIds in AllHeroes, so changes to
    /// either show at once, while edits to the returned array are not stored anywhere.
    /// </summary>
    public HeroData[] TeamHeroes {
        get {

            // A null id array gives an empty array rather than null, so callers can enumerate the
            // result without a check.
            if (TeamHeroIds == null) {
                return new HeroData[0];
            }
            else {
                var heroes = new List<HeroData>();
                for (int i = 0; i < TeamHeroIds.Length; i++) {
                    // SingleOrDefault yields null for an id with no hero, which keeps the result
                    // the same length and order as TeamHeroIds; it throws if two heroes share that
                    // id. Example: ids {3, 1} with heroes 1 to 25 give [hero 3, hero 1].
                    heroes.Add(AllHeroes.SingleOrDefault(h => h.Id == TeamHeroIds[i]));
                }

                return heroes.ToArray();
            }
        }
    }

    public string CristalSkinType;
    public int DefeatAtMaxArcadeLevel;
    public bool HideMenuAnimations;
    public bool HideHeroSelectionHelp;
    public bool FastLoading;
    public bool HideInGameHints;
    /// <summary>
    /// Nullable, so a save can leave the volume absent instead of storing a number.
    /// </summary>
    public int? MusicVolume;
    public int? SfxVolume;
    public string Background;
    public int NetworkLocalVersusLevel;

    /// <summary>
    /// Makes sure every hero id from 1 to 25 exists in AllHeroes and overwrites each one's name,
    /// class, prefabs, color, special text, talent texts and cost from the arguments below. Saved
    /// level, talents and IsActive stay as they are, apart from the defaults Check fills in for
    /// missing values.
    /// </summary>
    public void CheckHeroData()
    {
        // Check copies and re-sorts AllHeroes on every insert, so it has to be a real array before
        // the first call.
        if (this.AllHeroes == null)
        {
            this.AllHeroes = new HeroData[0];
        }

        // Ids 1 to 5 leave active and cost at their defaults, true and 0, so these five heroes
        // start usable and free on a new save.
        this.Check(1, "Borac", "BoracPurple", "PurpleCristal", Translator.Get("[Attacker]"), new Color(0.6f, 0.17f, 0.87f), "[BoracPurpleSpecial]", new string[] { Translator.Get("[BoracPowerHeroHitDamage]"), Translator.Get("[BoracPowerHeroKillDamage]"), Translator.Get("[BoracPowerBlocked]"), Translator.Get("[BoracPowerPurple100]") });
        this.Check(2, "Kahina", "KahinaBlue", "BlueCristal", Translator.Get("[Support]"), new Color(0f, 0.5f, 1f), "[KahinaBlueSpecial]", new string[] { Translator.Get("[KahinaPower50%Heal]"), Translator.Get("[KahinaPower90%Heal]"), Translator.Get("[DefaultRezPower]"), Translator.Get("[KahinaPowerOverheal]") });
        // The [GiveDragonPower] key gets a number, 50, passed along to Translator.Get; the entries
        // further down pass 30 or 50 to it, and to [LooseDragonPower], the same way.
        this.Check(3, "Mistri", "MistriYellow", "YellowCristal", Translator.Get("[Protector]"), new Color(1f, 1f, 0f), "[YellowMistriSpecial]", new string[] { Translator.Get("[MistriPower25]"), Translator.Get("[MistriPower50]"), Translator.Get("[GiveDragonPower]", 50), Translator.Get("[MistriPower100]") });
        this.Check(4, "Con Khi", "ConKhiRed", "RedCristal", Translator.Get("[DragonSlayer]"), new Color(1f, 0f, 0f), "[RedConKhiSpecial]", new string[] { Translator.Get("[ConKhiPower1Damage]"), Translator.Get("[ConKhiPower2Damage]"), Translator.Get("[ConKhiPowerRed75]"), Translator.Get("[ConKhiPowerStack]") });
        this.Check(5, "Ttalgi Namu", "NamuGreen", "GreenCristal", Translator.Get("[Specialist]"), new Color(0f, 1f, 0f), "[GreenNamuSpecial]", new string[] { Translator.Get("[NamuPower3Cristal]"), Translator.Get("[NamuPower6Cristal]"), Translator.Get("[DefaultCristalDowngrade]"), Translator.Get("[NamuPowerRez]") });
        // From here on each call passes active = false and cost = 50: new heroes start inactive,
        // and every one of these heroes gets InitialCost 50 on each run, whether it was new or
        // loaded.
        this.Check(6, "Borac", "BoracGreen", "GreenCristal", Translator.Get("[Specialist]"), new Color(0f, 1f, 0f), "[BoracGreenSpecial]", new string[] { Translator.Get("[BoracPowerHeroHitCristal]"), Translator.Get("[BoracPowerHeroKillCristal]"), Translator.Get("[BoracPowerBlocked]"), Translator.Get("[BoracPowerGreen100]") }, false, 50);
        this.Check(7, "Borac", "BoracRed", "RedCristal", Translator.Get("[DragonSlayer]"), new Color(1f, 0f, 0f), "[DefaultRedSpecial]", new string[] { Translator.Get("[BoracPowerHeroHitDamage]"), Translator.Get("[BoracPowerHeroKillDamage]"), Translator.Get("[BoracPowerBlocked]"), Translator.Get("[BoracPowerRed100]") }, false, 50);
        this.Check(8, "Kahina", "KahinaPurple", "PurpleCristal", Translator.Get("[Attacker]"), new Color(0.6f, 0.17f, 0.87f), "[KahinaPurpleSpecial]", new string[] { Translator.Get("[KahinaPower50%Damage]"), Translator.Get("[KahinaPower90%Damage]"), Translator.Get("[KahinaPowerPurple75]"), Translator.Get("[KahinaPowerPurple100]") }, false, 50);
        this.Check(9, "Kahina", "KahinaYellow", "YellowCristal", Translator.Get("[Protector]"), CustomColorUtility.Parse("FFF800FF"), "[DefaultYellowSpecial]", new string[] { Translator.Get("[KahinaPower50%Heal]"), Translator.Get("[KahinaPower90%Heal]"), Translator.Get("[GiveDragonPower]", 30), Translator.Get("[KahinaPowerOverheal]") }, false, 50);
        this.Check(10, "Kahina", "KahinaGreen", "GreenCristal", Translator.Get("[Specialist]"), new Color(0f, 1f, 0f), "[KahinaGreenSpecial]", new string[] { Translator.Get("[KahinaPower50%Cristal]"), Translator.Get("[KahinaPower90%Cristal]"), Translator.Get("[DefaultCristalUpgrade]"), Translator.Get("[KahinaPowerGreen100]") }, false, 50);
        this.Check(11, "Kahina", "KahinaRed", "RedCristal", Translator.Get("[DragonSlayer]"), new Color(1f, 0f, 0f), "[DefaultRedSpecial]", new string[] { Translator.Get("[KahinaPower50%Damage]"), Translator.Get("[KahinaPower90%Damage]"), Translator.Get("[LooseDragonPower]", 30), Translator.Get("[KahinaPowerRed100]") }, false, 50);
        this.Check(12, "Borac", "BoracBlue", "BlueCristal", Translator.Get("[Support]"), new Color(0f, 0.5f, 1f), "[BoracBlueSpecial]", new string[] { Translator.Get("[BoracPowerHeroHitHeal]"), Translator.Get("[BoracPowerHeroKillHeal]"), Translator.Get("[BoracPowerBlue75]"), Translator.Get("[BoracPowerOverheal]") }, false, 50);
        this.Check(13, "Borac", "BoracYellow", "YellowCristal", Translator.Get("[Protector]"), new Color(1f, 1f, 0f), "[DefaultYellowSpecial]", new string[] { Translator.Get("[BoracPowerHeroHitHeal]"), Translator.Get("[BoracPowerHeroKillHeal]"), Translator.Get("[GiveDragonPower]", 30), Translator.Get("[BoracPowerOverheal]") }, false, 50);
        this.Check(14, "Ttalgi Namu", "NamuRed", "RedCristal", Translator.Get("[DragonSlayer]"), new Color(1f, 0f, 0f), "[DefaultRedSpecial]", new string[] { Translator.Get("[NamuPower3Damage]"), Translator.Get("[NamuPower6Damage]"), Translator.Get("[LooseDragonPower]", 30), Translator.Get("[NamuPowerRez]") }, false, 50);
        this.Check(15, "Ttalgi Namu", "NamuPurple", "PurpleCristal", Translator.Get("[Attacker]"), new Color(0.6f, 0.17f, 0.87f), "[TtalgiNamuPurpleSpecial]", new string[] { Translator.Get("[NamuPower3Damage]"), Translator.Get("[NamuPower6Damage]"), Translator.Get("[NamuPowerPurple75]"), Translator.Get("[NamuPowerRez]") }, false, 50);
        this.Check(16, "Ttalgi Namu", "NamuBlue", "BlueCristal", Translator.Get("[Support]"), new Color(0f, 0.5f, 1f), "[TtalgiNamuBlueSpecial]", new string[] { Translator.Get("[NamuPower3Duration]"), Translator.Get("[NamuPower6Duration]"), Translator.Get("[NamuPowerBlue75]"), Translator.Get("[NamuPowerRez]") }, false, 50);
        this.Check(17, "Ttalgi Namu", "NamuYellow", "YellowCristal", Translator.Get("[Protector]"), new Color(1f, 1f, 0f), "[TtalgiNamuYellowSpecial]", new string[] { Translator.Get("[NamuPower3Duration]"), Translator.Get("[NamuPower6Duration]"), Translator.Get("[NamuPowerYellow75]"), Translator.Get("[NamuPowerRez]") }, false, 50);
        this.Check(18, "Con Khi", "ConKhiPurple", "PurpleCristal", Translator.Get("[Attacker]"), new Color(0.6f, 0.17f, 0.87f), "[ConKhiPurpleSpecial]", new string[] { Translator.Get("[ConKhiPower1Damage]"), Translator.Get("[ConKhiPower2Damage]"), Translator.Get("[ConKhiPowerPurple75]"), Translator.Get("[ConKhiPowerPurple100]") }, false, 50);
        this.Check(19, "Con Khi", "ConKhiYellow", "YellowCristal", Translator.Get("[Protector]"), new Color(1f, 1f, 0f), "[ConKhiYellowSpecial]", new string[] { Translator.Get("[ConKhiPower1Heal]"), Translator.Get("[ConKhiPower2Heal]"), Translator.Get("[ConKhiPowerYellow75]"), Translator.Get("[ConKhiPowerStack]") }, false, 50);
        this.Check(20, "Con Khi", "ConKhiBlue", "BlueCristal", Translator.Get("[Support]"), new Color(0f, 0.5f, 1f), "[ConKhiBlueSpecial]", new string[] { Translator.Get("[ConKhiPowerBlue25]"), Translator.Get("[ConKhiPower1Heal]"), Translator.Get("[ConKhiPower2Heal]"), Translator.Get("[ConKhiPowerStack]") }, false, 50);
        this.Check(21, "Con Khi", "ConKhiGreen", "GreenCristal", Translator.Get("[Specialist]"), new Color(0f, 1f, 0f), "[ConKhiGreenSpecial]", new string[] { Translator.Get("[ConKhiPower1Cristal]"), Translator.Get("[ConKhiPower2Cristal]"), Translator.Get("[DefaultCristalDowngrade]"), Translator.Get("[ConKhiPowerGreen100]") }, false, 50);
        this.Check(22, "Mistri", "MistriRed", "RedCristal", Translator.Get("[DragonSlayer]"), new Color(1f, 0f, 0f), "[MistriRedSpecial]", new string[] { Translator.Get("[MistriPower25]"), Translator.Get("[MistriPower50]"), Translator.Get("[LooseDragonPower]", 50), Translator.Get("[MistriPower100]") }, false, 50);
        this.Check(23, "Mistri", "MistriBlue", "BlueCristal", Translator.Get("[Support]"), new Color(0f, 0.5f, 1f), "[MistriBlueSpecial]", new string[] { Translator.Get("[MistriPower25]"), Translator.Get("[MistriPower50]"), Translator.Get("[DefaultRezPower]"), Translator.Get("[MistriPower100]") }, false, 50);
        this.Check(24, "Mistri", "MistriPurple", "PurpleCristal", Translator.Get("[Attacker]"), new Color(0.6f, 0.17f, 0.87f), "[MistriPurpleSpecial]", new string[] { Translator.Get("[MistriPower25]"), Translator.Get("[MistriPower50]"), Translator.Get("[MistriPowerPurple75]"), Translator.Get("[MistriPower100]") }, false, 50);
        this.Check(25, "Mistri", "MistriGreen", "GreenCristal", Translator.Get("[Specialist]"), new Color(0f, 1f, 0f), "[MistriGreenSpecial]", new string[] { Translator.Get("[MistriPower25]"), Translator.Get("[MistriPower50]"), Translator.Get("[MistriPowerGreen75]"), Translator.Get("[MistriPower100]") }, false, 50);


        // Runs after all Check calls so AllHeroes is filled and sorted; Take(4) then picks the
        // four lowest ids, which on a new save are 1, 2, 3 and 4. An existing team, even an empty
        // array, is kept.
        if (this.TeamHeroIds == null)
        {
            this.TeamHeroIds = this.AllHeroes.Take(4).Select(h => h.Id).ToArray();
        }

    }

    /// <summary>
    /// Finds or creates the hero with this id, then overwrites its display data. The active flag
    /// only takes effect when the hero is created, while cost is applied every time.
    /// </summary>
    private void Check(int id, string name, string prefabName, string cristalPrefabName, string heroClass, Color color, string special, string[] talentDescriptions, bool active = true, double cost = 0)
    {
        // FirstOrDefault rather than SingleOrDefault, so if two saved heroes share an id only the
        // first one is updated and no exception is thrown.
        var hero = this.AllHeroes.FirstOrDefault(h => h.Id == id);
        if (hero == null)
        {
            // A new hero starts at level 1; its remaining fields are set by the steps below.
            hero = new HeroData()
            {
                Id = id,
                Level = 1,
                IsActive = active,
            };
            // A new list copy gets the hero and is re-sorted by Id before being stored back, which
            // keeps AllHeroes ordered even when a missing low id is added after higher ones. The
            // hero object itself sits in the new array, so the assignments below reach the stored
            // entry.
            var heroes = this.AllHeroes.ToList();
            heroes.Add(hero);

            this.AllHeroes = heroes.OrderBy(h => h.Id).ToArray();
        }
        // A saved level of 0 is raised to 1, so every checked hero ends at level 1 or above.
        if (hero.Level == 0)
        {
            hero.Level = 1;
        }
        if (hero.NewTalents == null)
        {
            // Seven zeroed talent slots are created when none were saved; an existing array of any
            // length is left untouched.
            hero.NewTalents = new int[7];
        }

        hero.Name = name;
        hero.Class = heroClass;
        hero.PrefabName = prefabName;
        hero.CristalPrefabName = cristalPrefabName;
        hero.Color = color;
        // The lambda ignores its hero argument and translates the captured key each time it is
        // called, so this text follows the language active at call time rather than when Check
        // ran.
        hero.SpecialOneFormat = (h) => Translator.Get(special);
        // Unlike the special text, these strings were already translated when CheckHeroData built
        // the arguments, so they stay in that language until CheckHeroData runs again.
        hero.TalentDescriptions = talentDescriptions;
        hero.InitialCost = cost;
    }

    /// <summary>
    /// Rebuilds the five dragon powers from code, carrying over only IsActive from the loaded
    /// array, then points SelectedDragonPower at an element of the new array.
    /// </summary>
    public void CheckDragonData()
    {
        var newPowers = new DragonPowerData[]
        {
                new DragonPowerData()
                {
                    // Only power 1 starts active. IsAvailable takes a hero list: power 1 always
                    // returns true, and powers 2 to 4 need at least three active heroes with the
                    // named cristal prefab. Power 5 needs three heroes with PurpleCristal at level
                    // 20 or more, active or not. NotAvailableMessage carries the text for the
                    // failing case.
                    Id = 1,
                    Name = Translator.Get("[DragonBomb]"),
                    PrefabName = "DragonBomb",
                    DivineName = "Dreki",
                    Colors = new string[]{"#2E3113FF", "#D2A01CFF", "#332F0DFF", "#7C5F22FF", "#FDC3C3FF", "#FFAE00DD" },
                    PowerDescription = Translator.Get("[DragonBombDesc]"),
                    Cost = 70,
                    IsAvailable = l => true,
                    IsActive = true,
                    IsIACompatible = true,
                },
                new DragonPowerData()
                {
                    Id = 2,
                    Name = Translator.Get("[Pressure]"),
                    PrefabName = "Pressure",
                    DivineName = "Dreki",
                    Colors = new string[]{"#13110FFF", "#8D1313FF", "#2B1111FF", "#583E1EFF", "#FDC3C3FF","#FF0000D5" },
                    PowerDescription = Translator.Get("[PressureDesc]"),
                    Cost = 50,
                    IsAvailable = l => l.Count(h => h.CristalPrefabName == "RedCristal" && h.IsActive) >= 3,
                    NotAvailableMessage = Translator.Get("[3RedPreReq]"),
                    IsActive = false,
                    IsIACompatible = false,
                },
                new DragonPowerData()
                {
                    Id = 3,
                    Name = Translator.Get("[Ubiquity]"),
                    PrefabName = "Ubiquity",
                    DivineName = "Dreki",
                    Colors = new string[]{"#BED5F4FF", "#1D389AFF", "#2A2C58FF", "#A5ABCEFF", "#FDC3C3FF", "#00EAFFD7" },
                    PowerDescription = Translator.Get("[UbiquityDesc]"),
                    Cost = 100,
                    IsAvailable = l => l.Count(h => h.CristalPrefabName == "BlueCristal" && h.IsActive) >= 3,
                    NotAvailableMessage = Translator.Get("[3BluePreReq]"),
                    IsActive = false,
                    IsIACompatible = true,
                },
                new DragonPowerData()
                {
                    Id = 4,
                    Name = Translator.Get("[Rotation]"),
                    PrefabName = "Rotation",
                    DivineName = "Dreki",
                    Colors = new string[]{"#8EA970FF", "#176D0CFF", "#253610FF", "#7E7B2BFF", "#FDC3C3FF", "#1EFF0092" },
                    PowerDescription = Translator.Get("[RotationDesc]"),
                    Cost = 70,
                    IsAvailable = l => l.Count(h => h.CristalPrefabName == "GreenCristal" && h.IsActive) >= 3,
                    NotAvailableMessage = Translator.Get("[3GreenPreReq]"),
                    IsActive = false,
                    IsIACompatible = false,
                },
                new DragonPowerData()
                {
                    Id = 5,
                    Name = Translator.Get("[Sniper]"),
                    PrefabName = "Sniper",
                    DivineName = "Dreki",
                    Colors = new string[]{"#865687FF", "#610E85FF", "#391F45FF", "#5E3A5DFF", "#FDC3C3FF", "#C700FFB3" },
                    PowerDescription = Translator.Get("[SniperDesc]"),
                    Cost = 250,
                    IsAvailable = l => l.Count(h => h.CristalPrefabName == "PurpleCristal" && h.Level >= 20) >= 3,
                    NotAvailableMessage = Translator.Get("[3PurplePreReq+20]"),
                    IsActive = false,
                    IsIACompatible = true,
                }
        };
        // IsActive is copied by index, not by Id, for as many entries as both arrays share.
        // Example: a save holding three powers copies indices 0 to 2, and powers 4 and 5 keep
        // their default false. A null array gives a bound of 0, so nothing is copied.
        for (int i = 0; i < Mathf.Min(newPowers.Length, this.AllDragonsPower?.Length ?? 0); i++)
        {
            newPowers[i].IsActive = this.AllDragonsPower[i].IsActive;
        }
        // Any other saved values of the old powers, such as Cost or Name, are dropped here in
        // favor of the code values.
        this.AllDragonsPower = newPowers;

        if (this.SelectedDragonPower != null)
        {
            // The lookup goes by Id because the deserialized selection is a separate object from
            // the array entries. SingleOrDefault cannot throw here since the new ids 1 to 5 are
            // distinct.
            var selected = this.AllDragonsPower.SingleOrDefault(p => p.Id == this.SelectedDragonPower.Id);
            if (selected != null)
            {
                this.SelectedDragonPower = selected;
            }
            else
            {
                // An Id not in the new list falls back to the first power, the one whose
                // IsAvailable always returns true.
                this.SelectedDragonPower = this.AllDragonsPower[0];
            }
        }
        else
        {
            // With nothing selected the first power is chosen as well, so SelectedDragonPower is
            // never null after this method.
            this.SelectedDragonPower = this.AllDragonsPower[0];
        }




    }

    /// <summary>
    /// Does the same rebuild as CheckDragonData for the five dragon color sets: it creates fresh
    /// entries, copies IsActive by position from the loaded array and rebinds SelectedDragonColor
    /// to a new entry.
    /// </summary>
    public void CheckDragonColorData()
    {
        var newColors = new DragonColorData[]
        {
                new DragonColorData()
                {
                    // Only color 1 starts active. The Colors strings repeat those of the powers,
                    // with ids 4 and 5 carrying the sets that powers 5 and 4 use.
                    Id = 1,
                    Colors = new string[]{"#2E3113FF", "#D2A01CFF", "#332F0DFF", "#7C5F22FF", "#FDC3C3FF", "#FFAE00DD" },
                    Description = Translator.Get("[YellowColorDesc]"),
                    IsActive = true
                },
                new DragonColorData()
                {
                    Id = 2,
                    Colors = new string[]{"#13110FFF", "#8D1313FF", "#2B1111FF", "#583E1EFF", "#FDC3C3FF","#FF0000D5" },
                    Description = Translator.Get("[RedColorDesc]"),
                    IsActive = false
                },
                new DragonColorData()
                {
                    Id = 3,
                    Colors = new string[]{"#BED5F4FF", "#1D389AFF", "#2A2C58FF", "#A5ABCEFF", "#FDC3C3FF", "#00EAFFD7" },
                    Description = Translator.Get("[BlueColorDesc]"),
                    IsActive = false
                },
                new DragonColorData()
                {
                    Id = 4,
                    Colors = new string[]{"#865687FF", "#610E85FF", "#391F45FF", "#5E3A5DFF", "#FDC3C3FF", "#C700FFB3" },
                    Description = Translator.Get("[PurpleColorDesc]"),
                    IsActive = false
                },
                new DragonColorData()
                {
                    Id = 5,
                    Colors = new string[]{"#8EA970FF", "#176D0CFF", "#253610FF", "#7E7B2BFF", "#FDC3C3FF", "#1EFF0092" },
                    Description = Translator.Get("[GreenColorDesc]"),
                    IsActive = false
                }
        };
        // Same positional copy as for powers. A null or empty saved array copies nothing and
        // leaves only color 1 active, while a longer one only lends its first five flags.
        for (int i = 0; i < Mathf.Min(newColors.Length, this.AllDragonsColor?.Length ?? 0); i++)
        {
            newColors[i].IsActive = this.AllDragonsColor[i].IsActive;
        }
        this.AllDragonsColor = newColors;
        if (this.SelectedDragonColor != null)
        {
            // Matching by Id turns the separately deserialized selection into the array entry
            // itself; the distinct ids 1 to 5 keep SingleOrDefault from throwing.
            var selected = this.AllDragonsColor.SingleOrDefault(p => p.Id == this.SelectedDragonColor.Id);
            if (selected != null)
            {
                this.SelectedDragonColor = selected;
            }
            else
            {
                // An unknown saved Id falls back to the first color.
                this.SelectedDragonColor = this.AllDragonsColor[0];
            }
        }
        else
        {
            // With no saved selection the first color is chosen, so SelectedDragonColor is never
            // null after this method.
            this.SelectedDragonColor = this.AllDragonsColor[0];
        }

    }

    /// <summary>
    /// Creates an empty bag on the first run, rebuilds the item catalog, then replaces each bag
    /// entry with the catalog item of the same Id and rebinds SelectedItem.
    /// </summary>
    public void CheckItemData()
    {
        if (this.MyBag == null)
        {
            this.MyBag = new List<ItemData>();
            // BagSize gets its starting 9 only together with a new bag, so a save that already has
            // a bag keeps its stored size, even 0.
            this.BagSize = 9;
        }

        // Rebuilt on every call because AllItems is not serialized. Ids run 1 to 42 in seven
        // groups of six, five colored variants at 50 plus a white one at 25, 30 or 200, and id 43
        // stands alone at 300.
        this.AllItems = new ItemData[]
        {
                new ItemData()
                {
                    // Colored entries pass a translated color key as the argument to a shared name
                    // and description key, while white entries use a description key of their own.
                    Id = 1,
                    Name = Translator.Get("[PVPotionName]", Translator.Get("[red]")),
                    Description = Translator.Get("[PVPotionDesc]",Translator.Get("[red]")),
                    PrefabName = "RedPVPotionItem",
                    Cost = 50
                },
                new ItemData()
                {
                    Id = 2,
                    Name = Translator.Get("[PVPotionName]", Translator.Get("[bluee]")),
                    Description = Translator.Get("[PVPotionDesc]", Translator.Get("[blue]")),
                    PrefabName = "BluePVPotionItem",
                    Cost = 50
                },
                new ItemData()
                {
                    Id = 3,
                    Name = Translator.Get("[PVPotionName]",Translator.Get("[purplee]")),
                    Description = Translator.Get("[PVPotionDesc]",Translator.Get("[purple]")),
                    PrefabName = "PurplePVPotionItem",
                    Cost = 50
                },
                new ItemData()
                {
                    Id = 4,
                    Name = Translator.Get("[PVPotionName]",Translator.Get("[greene]")),
                    Description = Translator.Get("[PVPotionDesc]",Translator.Get("[green]")),
                    PrefabName = "GreenPVPotionItem",
                    Cost = 50
                },
                new ItemData()
                {
                    Id = 5,
                    Name = Translator.Get("[PVPotionName]",Translator.Get("[yellow]")),
                    Description = Translator.Get("[PVPotionDesc]",Translator.Get("[yellow]")),
                    PrefabName = "YellowPVPotionItem",
                    Cost = 50
                },
                new ItemData()
                {
                    Id = 6,
                    Name = Translator.Get("[PVPotionName]",Translator.Get("[whitee]")),
                    Description = Translator.Get("[WhitePVPotionDesc]"),
                    PrefabName = "WhitePVPotionItem",
                    Cost = 25
                },

                new ItemData()
                {
                    Id = 7,
                    Name = Translator.Get("[PMPotionName]",Translator.Get("[red]")),
                    Description = Translator.Get("[PMPotionDesc]",Translator.Get("[red]")),
                    PrefabName = "RedPMPotionItem",
                    Cost = 50
                },
                new ItemData()
                {
                    Id = 8,
                    Name = Translator.Get("[PMPotionName]", Translator.Get("[bluee]")),
                    Description = Translator.Get("[PMPotionDesc]", Translator.Get("[blue]")),
                    PrefabName = "BluePMPotionItem",
                    Cost = 50
                },
                new ItemData()
                {
                    Id = 9,
                    Name = Translator.Get("[PMPotionName]",Translator.Get("[purplee]")),
                    Description = Translator.Get("[PMPotionDesc]",Translator.Get("[purple]")),
                    PrefabName = "PurplePMPotionItem",
                    Cost = 50
                },
                new ItemData()
                {
                    Id = 10,
                    Name = Translator.Get("[PMPotionName]",Translator.Get("[greene]")),
                    Description = Translator.Get("[PMPotionDesc]",Translator.Get("[green]")),
                    PrefabName = "GreenPMPotionItem",
                    Cost = 50
                },
                new ItemData()
                {
                    Id = 11,
                    Name = Translator.Get("[PMPotionName]", Translator.Get("[yellow]")),
                    Description = Translator.Get("[PMPotionDesc]", Translator.Get("[yellow]")),
                    PrefabName = "YellowPMPotionItem",
                    Cost = 50
                },
                new ItemData()
                {
                    Id = 12,
                    Name = Translator.Get("[PMPotionName]",Translator.Get("[whitee]")),
                    Description = Translator.Get("[WhitePMPotionDesc]"),
                    PrefabName = "WhitePMPotionItem",
                    Cost = 25
                },

                new ItemData()
                {
                    Id = 13,
                    Name = Translator.Get("[POPotionName]",Translator.Get("[red]")),
                    Description = Translator.Get("[POPotionDesc]", Translator.Get("[red]")),
                    PrefabName = "RedPOPotionItem",
                    Cost = 50
                },
                new ItemData()
                {
                    Id = 14,
                    Name = Translator.Get("[POPotionName]",Translator.Get("[bluee]")),
                    Description = Translator.Get("[POPotionDesc]",Translator.Get("[blue]")),
                    PrefabName = "BluePOPotionItem",
                    Cost = 50
                },
                new ItemData()
                {
                    Id = 15,
                    Name = Translator.Get("[POPotionName]",Translator.Get("[purplee]")),
                    Description = Translator.Get("[POPotionDesc]", Translator.Get("[purple]")),
                    PrefabName = "PurplePOPotionItem",
                    Cost = 50
                },
                new ItemData()
                {
                    Id = 16,
                    Name = Translator.Get("[POPotionName]",Translator.Get("[greene]")),
                    Description = Translator.Get("[POPotionDesc]",Translator.Get("[green]")),
                    PrefabName = "GreenPOPotionItem",
                    Cost = 50
                },
                new ItemData()
                {
                    Id = 17,
                    Name = Translator.Get("[POPotionName]",Translator.Get("[yellow]")),
                    Description = Translator.Get("[POPotionDesc]", Translator.Get("[yellow]")),
                    PrefabName = "YellowPOPotionItem",
                    Cost = 50
                },
                new ItemData()
                {
                    Id = 18,
                    Name = Translator.Get("[POPotionName]",Translator.Get("[whitee]")),
                    Description = Translator.Get("[WhitePOPotionDesc]"),
                    PrefabName = "WhitePOPotionItem",
                    Cost = 25
                },
                new ItemData()
                {
                    Id = 19,
                    Name = Translator.Get("[ShieldName]",Translator.Get("[red]")),
                    Description =Translator.Get("[ShieldDesc]",Translator.Get("[red]")),
                    PrefabName = "RedShieldItem",
                    Cost = 50
                },
                new ItemData()
                {
                    Id = 20,
                    Name = Translator.Get("[ShieldName]",Translator.Get("[blue]")),
                    Description = Translator.Get("[ShieldDesc]",Translator.Get("[blue]")),
                    PrefabName = "BlueShieldItem",
                    Cost = 50
                },
                new ItemData()
                {
                    Id = 21,
                    Name = Translator.Get("[ShieldName]",Translator.Get("[purple]")),
                    Description = Translator.Get("[ShieldDesc]",Translator.Get("[purple]")),
                    PrefabName = "PurpleShieldItem",
                    Cost = 50
                },
                new ItemData()
                {
                    Id = 22,
                    Name = Translator.Get("[ShieldName]",Translator.Get("[green]")),
                    Description = Translator.Get("[ShieldDesc]",Translator.Get("[green]")),
                    PrefabName = "GreenShieldItem",
                    Cost = 50
                },
                new ItemData()
                {
                    Id = 23,
                    Name = Translator.Get("[ShieldName]",Translator.Get("[yellow]")),
                    Description = Translator.Get("[ShieldDesc]",Translator.Get("[yellow]")),
                    PrefabName = "YellowShieldItem",
                    Cost = 50
                },
                new ItemData()
                {
                    Id = 24,
                    Name = Translator.Get("[ShieldName]",Translator.Get("[white]")),
                    Description = Translator.Get("[WhiteShieldDesc]"),
                    PrefabName = "WhiteShieldItem",
                    Cost = 25
                },
                new ItemData()
                {
                    Id = 25,
                    Name = Translator.Get("[XPScrollName]", Translator.Get("[red]")),
                    Description = Translator.Get("[XPScrollDesc]",Translator.Get("[red]")),
                    PrefabName = "RedXPScrollItem",
                    Cost = 50
                },
                new ItemData()
                {
                    Id = 26,
                    Name = Translator.Get("[XPScrollName]",Translator.Get("[blue]")),
                    Description = Translator.Get("[XPScrollDesc]",Translator.Get("[blue]")),
                    PrefabName = "BlueXPScrollItem",
                    Cost = 50
                },
                new ItemData()
                {
                    Id = 27,
                    Name = Translator.Get("[XPScrollName]",Translator.Get("[purple]")),
                    Description = Translator.Get("[XPScrollDesc]",Translator.Get("[purple]")),
                    PrefabName = "PurpleXPScrollItem",
                    Cost = 50
                },
                new ItemData()
                {
                    Id = 28,
                    Name = Translator.Get("[XPScrollName]",Translator.Get("[green]")),
                    Description = Translator.Get("[XPScrollDesc]",Translator.Get("[green]")),
                    PrefabName = "GreenXPScrollItem",
                    Cost = 50
                },
                new ItemData()
                {
                    Id = 29,
                    Name = Translator.Get("[XPScrollName]",Translator.Get("[yellow]")),
                    Description = Translator.Get("[XPScrollDesc]",Translator.Get("[yellow]")),
                    PrefabName = "YellowXPScrollItem",
                    Cost = 50
                },
                new ItemData()
                {
                    Id = 30,
                    Name = Translator.Get("[XPScrollName]",Translator.Get("[white]")),
                    Description = Translator.Get("[WhiteXPScrollDesc]"),
                    PrefabName = "WhiteXPScrollItem",
                    Cost = 200
                },
                new ItemData()
                {
                    Id = 31,
                    Name = Translator.Get("[MissileName]", Translator.Get("[red]")),
                    Description = Translator.Get("[MissileDesc]",Translator.Get("[red]")),
                    PrefabName = "RedMissileItem",
                    Cost = 50
                },
                new ItemData()
                {
                    Id = 32,
                    Name = Translator.Get("[MissileName]",Translator.Get("[blue]")),
                    Description = Translator.Get("[MissileDesc]",Translator.Get("[blue]")),
                    PrefabName = "BlueMissileItem",
                    Cost = 50
                },
                new ItemData()
                {
                    Id = 33,
                    Name = Translator.Get("[MissileName]", Translator.Get("[purple]")),
                    Description = Translator.Get("[MissileDesc]", Translator.Get("[purple]")),
                    PrefabName = "PurpleMissileItem",
                    Cost = 50
                },
                new ItemData()
                {
                    Id = 34,
                    Name = Translator.Get("[MissileName]",Translator.Get("[green]")),
                    Description = Translator.Get("[MissileDesc]",Translator.Get("[green]")),
                    PrefabName = "GreenMissileItem",
                    Cost = 50
                },
                new ItemData()
                {
                    Id = 35,
                    Name = Translator.Get("[MissileName]",Translator.Get("[yellow]")),
                    Description = Translator.Get("[MissileDesc]",Translator.Get("[yellow]")),
                    PrefabName = "YellowMissileItem",
                    Cost = 50
                },
                new ItemData()
                {
                    Id = 36,
                    Name = Translator.Get("[MissileName]",Translator.Get("[white]")),
                    Description = Translator.Get("[WhiteMissileDesc]"),
                    PrefabName = "WhiteMissileItem",
                    Cost = 25
                },
                new ItemData()
                {
                    Id = 37,
                    Name = Translator.Get("[FeatherName]", Translator.Get("[red]")),
                    Description = Translator.Get("[FeatherDesc]",Translator.Get("[red]")),
                    PrefabName = "RedFeatherItem",
                    Cost = 50
                },
                new ItemData()
                {
                    Id = 38,
                    Name = Translator.Get("[FeatherName]",Translator.Get("[bluee]")),
                    Description = Translator.Get("[FeatherDesc]",Translator.Get("[blue]")),
                    PrefabName = "BlueFeatherItem",
                    Cost = 50
                },
                new ItemData()
                {
                    Id = 39,
                    Name = Translator.Get("[FeatherName]",Translator.Get("[purplee]")),
                    Description = Translator.Get("[FeatherDesc]",Translator.Get("[purple]")),
                    PrefabName = "PurpleFeatherItem",
                    Cost = 50
                },
                new ItemData()
                {
                    Id = 40,
                    Name = Translator.Get("[FeatherName]",Translator.Get("[greene]")),
                    Description = Translator.Get("[FeatherDesc]",Translator.Get("[green]")),
                    PrefabName = "GreenFeatherItem",
                    Cost = 50
                },
                new ItemData()
                {
                    Id = 41,
                    Name = Translator.Get("[FeatherName]",Translator.Get("[yellow]")),
                    Description = Translator.Get("[FeatherDesc]",Translator.Get("[yellow]")),
                    PrefabName = "YellowFeatherItem",
                    Cost = 50
                },
                new ItemData()
                {
                    Id = 42,
                    Name = Translator.Get("[FeatherName]",Translator.Get("[whitee]")),
                    Description = Translator.Get("[WhiteFeatherDesc]"),
                    PrefabName = "WhiteFeatherItem",
                    Cost = 30
                },
                new ItemData()
                {
                    Id = 43,
                    Name = Translator.Get("[BagSlotName]"),
                    Description = Translator.Get("[BagSlotDesc]"),
                    PrefabName = "BagSlotItem",
                    Cost = 300
                },
        };

        // Each bag entry is matched by Id: unknown ids are dropped and duplicates are kept.
        // Example: bag ids [5, 99, 5] become [item 5, item 5], with both entries the same catalog
        // instance. Any other values stored with the loaded items are replaced by catalog values.
        var toKeep = new List<ItemData>();
        foreach (var item in this.MyBag)
        {
            var knownItem = this.AllItems.SingleOrDefault(i => i.Id == item.Id);
            if (knownItem != null)
            {
                toKeep.Add(knownItem);
            }
        }

        // The new list replaces the old one, so bag entries no longer refer to objects that came
        // from JSON.
        this.MyBag = toKeep;

        if (this.SelectedItem != null)
        {
            // FirstOrDefault over the rebuilt bag returns the shared catalog instance, or null
            // when the bag no longer holds that Id, as with 99 in the example above.
            this.SelectedItem = this.MyBag.FirstOrDefault(i => i.Id == this.SelectedItem.Id);
        }
    }

    /// <summary>
    /// Serializes the whole object, without AllItems, into a single PlayerPrefs string under
    /// PlayerInfo.PrefsKey, replacing what was stored there. PlayerPrefs.Save then writes the
    /// preferences out to disk.
    /// </summary>
    public void Save()
    {
        PlayerPrefs.SetString(PlayerInfo.PrefsKey, JsonConvert.SerializeObject(this));
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Copies by JSON round trip: the result holds its own copies of the serialized fields and has
    /// no AllItems. Its selected power, color and item are separate objects from its arrays until
    /// its own Check methods run.
    /// </summary>
    public PlayerData Clone()
    {
        var json = JsonConvert.SerializeObject(this);
        var clone = JsonConvert.DeserializeObject<PlayerData>(json);
        return clone;
    }
}
