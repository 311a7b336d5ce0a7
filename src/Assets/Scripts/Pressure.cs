/*
 * Adds one to the opposing player's isPressured count, then calls back.
 */
using UnityEngine;
using Random = System.Random;


public class Pressure : DragonPower
{


  public override void TriggerPower(System.Action callBack)
  {
    GameManager.InactivePlayer.isPressured += 1;

    callBack();
  }
}
