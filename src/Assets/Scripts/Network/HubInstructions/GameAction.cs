/*
 * Serializable game move. Each instance gets its own new Guid, an action kind, and optional start
 * and end grid coordinates.
 */
using System;

[Serializable]
public class GameAction
{
    public Guid Guid { get; set; } = Guid.NewGuid();
    public ACTION Action { get; set; }
    public int? XStart { get; set; }
    public int? YStart { get; set; }
    public int? YEnd { get; set; }
    public int? XEnd { get; set; }

    public enum ACTION
    {
        SwitchCristals = 1,
        SwitchHeroes = 2,
        UseDragonPower = 3,
        UseItem = 4,
        EndTurn = 5,
        Quit = 6
    }
}
