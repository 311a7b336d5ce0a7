/*
 * Gives the player one extra action, added to both the player's and the timer's counts.
 */
using UnityEngine;
using Random = System.Random;


public class Ubiquity : DragonPower
{


  public override void TriggerPower(System.Action callBack)
  {
    _player.actionsLeft += 1;
    _player.timer.actionLeft += 1;

    callBack();
  }
}
