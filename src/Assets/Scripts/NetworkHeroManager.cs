/*
 * Network variant of HeroManager that posts the local player's hero swap, by line, to the server
 * before performing it; opponent swaps replayed while listening are not sent back.
 */
using UnityEngine;

public class NetworkHeroManager : HeroManager
{
    private NetworkGameManager _gameManager;

    protected override void Start()
    {
        _gameManager = GameObject.Find("GameManager").GetComponent<NetworkGameManager>();
        base.Start();
    }

    protected override void SwitchHeroes()
    {
        var networkGameManager = GetComponentInParent<NetworkGameManager>();

        if (!networkGameManager.IsNetworkListening)
        {
            TalkingHub.Current().SwitchHeroes(startHero.Line, endHero.Line);
        }

        base.SwitchHeroes();
    }
}
