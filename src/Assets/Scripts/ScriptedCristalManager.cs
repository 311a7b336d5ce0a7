/*
 * Drives the tutorial board: it fills cells from a string of letters, lets through only the swap
 * the script is waiting for, and shows or stops the HandManager hint for that swap. The expected
 * cristals filter input only while they are set, so with both null the base CristalManager rules
 * apply unchanged. SwitchCristals replays a swap by selecting the start cell, then the end cell,
 * then switching, so it passes the same filters as a player's touch.
 */
using UnityEngine;

// The tutorial's board: it can be set from a string, and while the tutorial waits for a swap
// (expectedStartCristal/expectedEndCristal) only that swap is let through.
public class ScriptedCristalManager : CristalManager
{
    public Cristal expectedStartCristal;
    public Cristal expectedEndCristal;

    public void ShowHand()
    {
        GetComponent<HandManager>().Show(expectedStartCristal.transform.position, expectedEndCristal.transform.position, true);
    }

    public override void SwitchCristalsAndCheckMatches()
    {
        if (endCristal != null)
        {
            GetComponent<HandManager>().Stop();
        }
        base.SwitchCristalsAndCheckMatches();
    }

    protected override bool SelectStartCristal(Cristal cristal)
    {
        if (expectedStartCristal != null && cristal != expectedStartCristal)
        {
            return false;
        }
        return base.SelectStartCristal(cristal);
    }

    public override bool AreCristalSwitchable(Cristal cristal1, Cristal cristal2)
    {
        if (expectedEndCristal != null && cristal1 != expectedEndCristal)
        {
            return false;
        }
        return base.AreCristalSwitchable(cristal1, cristal2);
    }

    // 49 letters (r, g, b, y, p), one per cell, row by row from the bottom left
    public void InitializeScriptedCristals(string letters)
    {
        for (int i = 0; i < letters.Length && i < columns * rows; i++)
        {
            // With 7 columns, letter 9 goes to x = 2, y = 1.
            int x = i % columns, y = i / columns;
            if (cristals[x, y] != null)
            {
                Destroy(cristals[x, y].gameObject);
            }
            // A letter other than r, g, b, y or p maps to TYPE.None, and if no prefab has that
            // type, FindIndex gives -1, which is passed on as the prefab index.
            CreateNewCristal(x, y, System.Array.FindIndex(cristalPrefabs, p => p.Type == GetType(letters[i])));
        }
    }

    private static GameManager.TYPE GetType(char letter)
    {
        switch (letter)
        {
            case 'r': return GameManager.TYPE.Red;
            case 'g': return GameManager.TYPE.Green;
            case 'b': return GameManager.TYPE.Blue;
            case 'y': return GameManager.TYPE.Yellow;
            case 'p': return GameManager.TYPE.Purple;
            default: return GameManager.TYPE.None;
        }
    }

    public void SwitchCristals(int xStart, int yStart, int xEnd, int yEnd)
    {
        SelectStartCristal(xStart, yStart);
        SelectEndCristal(xEnd, yEnd);
        SwitchCristalsAndCheckMatches();
    }
}
