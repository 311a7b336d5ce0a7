/// <summary>
/// Game record holding an id, seed and two players. Get returns the player with the given
/// connection id, and Other returns that player's opponent. Any id that is not FirstPlayer's
/// resolves to SecondPlayer.
/// </summary>
public class JsonGame
{
    public string GameId { get; set; }
    public string Seed { get; set; }
    public JsonPlayer FirstPlayer { get; set; }
    public JsonPlayer SecondPlayer { get; set; }

    public JsonPlayer Get(string connectionId)
    {
        if (FirstPlayer.PlayerId == connectionId)
            return FirstPlayer;

        return SecondPlayer;
    }

    public JsonPlayer Other(string connectionId)
    {
        if (FirstPlayer.PlayerId == connectionId)
            return SecondPlayer;

        return FirstPlayer;
    }
}
