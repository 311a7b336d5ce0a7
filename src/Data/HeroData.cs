/*
 * Holds a hero's saved state (level, talents, XP and optional starting values) and derives its
 * combat stats and XP rules from it. Each stat starts from a base chosen by name, grows by 2% for
 * every level above 1, and rises by 10% when its talent slot is set. Fields marked JsonIgnore are
 * computed and never saved. AddXP levels the hero up against NextLevelXP, and Clone gives a copy
 * whose talent arrays are not shared with the original.
 */
using Newtonsoft.Json;
using System;
using System.Linq;
using UnityEngine;

[Serializable]
public class HeroData
{
    public HeroData()
    { }

    public int Id;
    public string Name;
    public string Class;
    public string PrefabName;
    public string CristalPrefabName;
    public Color Color;
    public int Level;
    public bool IsActive;
    public int[] NewTalents;
    public string[] TalentDescriptions;
    public double InitialCost;
    public double XP;

    public float? StartingHealth;
    public float? StartingPower;
    public int? StartingSpecial;

    [JsonIgnore]
    public Func<HeroData, string> SpecialOneFormat;

    public const int MaxLevel = 100;
    public const int CristalsPerLevelAboveMax = 10;

    [JsonIgnore]
    public string SpecialOne => SpecialOneFormat?.Invoke(this) ?? string.Empty;

    // life, energy (the power each cristal gives), potential (the most power a hero holds), by hero
    private float[] BaseStats
    {
        get
        {
            switch (Name)
            {
                case "Borac": return new[] { 120f, 10f, 60f };
                case "Kahina": return new[] { 90f, 10f, 50f };
                case "Mistri": return new[] { 100f, 9f, 55f };
                case "Con Khi": return new[] { 95f, 11f, 55f };
                default: return new[] { 110f, 8f, 50f };
            }
        }
    }

    /// <summary>
    /// Level 0 counts as level 1; level 51 gives 1 + 50 × 0.02 = 2.
    /// </summary>
    private float LevelFactor => 1f + (Math.Max(Level, 1) - 1) * 0.02f;

    private float Talent(int index) => NewTalents != null && NewTalents[index] > 0 ? 1.1f : 1f;

    [JsonIgnore]
    public int MaxLife => (int)Math.Round(BaseStats[0] * LevelFactor * Talent(0));

    [JsonIgnore]
    public float Power => (float)Math.Round(BaseStats[1] * LevelFactor * Talent(2), 1);

    [JsonIgnore]
    public int MaxPower => (int)Math.Round(BaseStats[2] * LevelFactor * Talent(4));

    [JsonIgnore]
    public bool IsAvailable => !string.IsNullOrEmpty(PrefabName) && !string.IsNullOrEmpty(CristalPrefabName);

    [JsonIgnore]
    public float OnGoingXP => (float)XP;

    /// <summary>
    /// Level 1 needs 60 XP and level 10 needs 150 XP.
    /// </summary>
    [JsonIgnore]
    public int NextLevelXP => 50 + 10 * Math.Max(Level, 1);

    [JsonIgnore]
    public int MaxTalents => Level / 20;

    [JsonIgnore]
    public double WorthXP => 20 + 4 * Math.Max(Level, 1);

    public void AddXP(double amount)
    {
        XP += amount;
        // Surplus XP is spent on several levels at once: at level 1 with 0 XP, adding 130 uses 60,
        // then 70 (the cost of level 2), and ends at level 3 with 0 XP.
        while (XP >= NextLevelXP)
        {
            XP -= NextLevelXP;
            if (Level < MaxLevel)
            {
                Level++;
            }
            else if (PlayerInfo.PlayerData.AllHeroes.Contains(this))
            {
                // [MaxXPHint]: once level 100, each further level earns cristals
                PlayerInfo.PlayerData.CurrentMoney += CristalsPerLevelAboveMax;
                PlayerInfo.PlayerData.TotalMoney += CristalsPerLevelAboveMax;
            }
        }
    }

    public HeroData Clone()
    {
        var clone = (HeroData)MemberwiseClone();
        clone.NewTalents = (int[])NewTalents?.Clone();
        clone.TalentDescriptions = (string[])TalentDescriptions?.Clone();
        return clone;
    }
}
