/*
 * Network variant of the cristal board that reports the local player's swaps to the server and
 * skips refilling until the match has started.
 */
using System;
using UnityEngine;

public class NetworkCristalManager : CristalManager
{
    protected override void Start()
    {
        base.Start();
    }

    public override void SwitchCristalsAndCheckMatches()
    {
        if (endCristal != null)
        {
            var networkGameManager = GetComponentInParent<NetworkGameManager>();

            // When the manager is listening, the swap came from the opponent, so it is not sent
            // back.
            if (!networkGameManager.IsNetworkListening)
            {
                TalkingHub.Current().SwitchCristals(startCristal.X, startCristal.Y, endCristal.X, endCristal.Y);
            }
        }

        base.SwitchCristalsAndCheckMatches();
    }

    public override void FillHoles(Action callback = null)
    {
        // Before the match starts, no refill happens and the callback is never invoked.
        if (GetComponentInParent<NetworkGameManager>()?.HasStarted == true)
        {
            base.FillHoles(callback);
        }
    }
}
