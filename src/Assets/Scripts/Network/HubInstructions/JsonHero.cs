/// <summary>
/// Hero id with its talents, as one slot of a player's team.
/// </summary>
public class JsonHero
{
    public int Id;
    public int[] Talents;
}
