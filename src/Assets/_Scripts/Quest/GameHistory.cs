/// <summary>
/// Per-game statistics with five-entry arrays indexed by colour, which the quests read through the
/// static LastGame.
/// </summary>
public class GameHistory
{
    public GameHistory()
    {
        CristalBreaks = new int[5];
        DamageDone = new float[5];
        DragonPowerGained = 0;
    }

    public static GameHistory LastGame { get; set; }

    public int[] CristalBreaks { get; set; }
    public float[] DamageDone { get; set; }
    public float DragonPowerGained { get; set; }    
}
