/*
 * Player whose team, dragon power, color and item come from a JsonPlayer record, used for both
 * sides of a network match. isPlayer marks the local player, the only instance that runs the base
 * Update.
 */
using System;
using System.Linq;
using UnityEngine;

public class NetworkPlayer : Player
{
    public bool isPlayer;

    protected override void Update()
    {
        // The low-time warning shows whenever less than 10 seconds remain, on either player's
        // instance.
        _timeAlerter.IsActive = timer.currentTimeLeft < 10;
        if (isPlayer) { base.Update(); }
    }

    /// <summary>
    /// The parameterless setup does nothing; setup goes through Initialize(JsonPlayer).
    /// </summary>
    public override void Initialize() { }

    public void Initialize(JsonPlayer player)
    {
        // Heroes
        var heroesData = new HeroData[4];
        // The record must hold at least four team entries, and each id must match exactly one
        // known hero, or the indexing or Single throws.
        for (var i = 0; i < 4; i++)
        {
            heroesData[i] = PlayerInfo.PlayerData.AllHeroes.Single(h => h.Id == player.Team[i].Id).Clone();
            // Every network hero is forced to level 100 with the talents from the record.
            heroesData[i].Level = 100;
            heroesData[i].NewTalents = player.Team[i].Talents;
        }

        // Dragon power
        AttachDragonPower(PlayerInfo.PlayerData.AllDragonsPower.Single(p => p.Id == player.DragonPower));

        // Dragon color
        AttachDragonColor(PlayerInfo.PlayerData.AllDragonsColor.Single(p => p.Id == player.DragonColor));

        // Item
        AttachItem(player.Item);

        heroManager.InitializeHeroes(ref heroesData);
        cristalManager.InitializeCristals(heroesData);

        // Initializing life bar value
        lifeManager.maxValue = maxHealth = 2 * (int)heroesData.Average(h => h.MaxLife);
        currentHealth = (float)Math.Floor(maxHealth * 3f / 4f);
        lifeManager.value = currentHealth;

        UpdatePowerIcon();
    }

    public override void TriggerPower()
    {
        if (currentPower >= maxPower && state == Player.STATE.Ready)
        {
            // Busy is set first so a second call during the power cannot trigger it again.
            state = Player.STATE.Busy;

            var gameManager = GetComponentInParent<NetworkGameManager>();
            // Only the local player's power use is sent to the server.
            if (!gameManager.IsNetworkListening)
            {
                TalkingHub.Current().UseDragonPower();
            }

            PowerAction();
        }
    }

    public override void UseItem()
    {
        var networkGameManager = GetComponentInParent<NetworkGameManager>();

        if (!networkGameManager.IsNetworkListening)
        {
            TalkingHub.Current().UseItem();
        }

        _item?.TryTriggerEffect();
    }
}
