using System;

/// <summary>
/// Shop item. CheckItemData replaces saved bag entries with catalog entries by Id, so only the
/// saved Id matters.
/// </summary>
[Serializable]
public class ItemData
{
    public int Id;
    public string Name;
    public string Description;
    public string PrefabName;
    public int Cost;
}
