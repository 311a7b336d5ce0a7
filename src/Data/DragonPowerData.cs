/*
 * Serializable dragon power record; IsAvailable, a test over the team's heroes that is set at run
 * time, is kept out of the JSON.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

[Serializable]
public class DragonPowerData
{
    public int Id;
    public string Name;
    public string PrefabName;
    public string DivineName;
    public string PowerDescription;
    public string NotAvailableMessage;
    public string[] Colors;
    public int Cost;
    public bool IsActive;
    public bool IsIACompatible;

    [JsonIgnore]
    public Func<IEnumerable<HeroData>, bool> IsAvailable;
}
