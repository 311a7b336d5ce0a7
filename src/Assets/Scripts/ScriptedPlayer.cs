/*
 * Subclass of Player that, while a tutorial level is active, replaces the power and color passed
 * in with fixed entries of PlayerInfo.PlayerData, picking them by whether the parent Player object
 * is named "Player1". It also controls the item that gets attached and scripts the power action of
 * tutorial level 1.
 */
using DragonEntity;
using Entity;
using UnityEngine;

public class ScriptedPlayer : Player
{
    /// <summary>
    /// The requested itemName is ignored: only Player1 at tutorial level 2 receives an item, and it
    /// is always WhiteFeatherItem.
    /// </summary>
    protected override void AttachItem(string itemName)
    {
        //Add swap item for test2
        if (AIManager.TutorialLevel == 2 && GetComponentInParent<Player>().name == "Player1" )
            base.AttachItem("WhiteFeatherItem");
    }

    protected override void AttachDragonPower(DragonPowerData dpd)
    {
        if (AIManager.TutorialLevel > 0)
        {
            if (GetComponentInParent<Player>().name == "Player1")
                dpd = PlayerInfo.PlayerData.AllDragonsPower[0];
            else
                dpd = PlayerInfo.PlayerData.AllDragonsPower[2];
        }
        base.AttachDragonPower(dpd);
    }

    protected override void AttachDragonColor(DragonColorData dcd)
    {
        if (AIManager.TutorialLevel > 0)
        {
            if (GetComponentInParent<Player>().name == "Player1")
                dcd = PlayerInfo.PlayerData.AllDragonsColor[1];
            else
                dcd = PlayerInfo.PlayerData.AllDragonsColor[0];
        }
        base.AttachDragonColor(dcd);
    }

    protected override void PowerAction()
    {
        switch (AIManager.TutorialLevel)
        {
            case 1:
                timer.Pause(true);
                currentPower = 0;
                UpdatePowerIcon();
                (dragonPower as DragonBomb).TriggerPower(22, delegate()
                {
                    state = STATE.Ready;
                    timer.Pause(false);
                });
                break;
            default:
                state = STATE.Ready;
                break;
        }
    }
}
