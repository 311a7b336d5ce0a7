/*
 * Serializable record of one achievement's id and the player's progress towards it.
 */
using System;

[Serializable]
public class Achievement
{
    public string Id;
    public int Progress;
}
