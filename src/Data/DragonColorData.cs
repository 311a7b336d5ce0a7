/*
 * Serializable record of a dragon colour choice: its colours, description and active flag.
 */
using System;

[Serializable]
public class DragonColorData
{
    public int Id;
    public string[] Colors;
    public string Description;
    public bool IsActive;
}
