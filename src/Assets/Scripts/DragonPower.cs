/*
 * Base dragon power and its factory. AttachPower adds the subclass chosen by data.Id to the
 * player's GameObject, then stores it and its cost on the player. Subclasses use the Player cached
 * in Start.
 */
using System;
using UnityEngine;
using Random = System.Random;

public class DragonPower : MonoBehaviour
{
  protected Player _player;

  protected virtual void Start()
  {
    _player = GetComponent<Player>();
  }
  
  public virtual void TriggerPower(Action callBack)
  {
    callBack();
  }

  static public void AttachPower(DragonPowerData data, Player player)
  {
    DragonPower dragonPower;
    switch (data.Id)
    {
      case 1:
        dragonPower = player.gameObject.AddComponent<DragonBomb>();
        break;
      
      case 2:
        dragonPower = player.gameObject.AddComponent<Pressure>();
        break;
      
      case 3:
        dragonPower = player.gameObject.AddComponent<Ubiquity>();
        break;
      
      case 4:
        dragonPower = player.gameObject.AddComponent<Rotation>();
        break;
      
      case 5:
        dragonPower = player.gameObject.AddComponent<Sniper>();
        break;
      
      default:
        // An unknown Id throws before any component is added or any player field changes.
        throw new NotImplementedException();
    }

    player.dragonPower = dragonPower;
    player.maxPower = data.Cost;
  }
}
