/*
 * Strikes a random living hero of the opposing player with thunder, dealing damage equal to its
 * full Health.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using Random = System.Random;


public class Sniper : DragonPower
{
    public Sniper()
  {
  }


  public override void TriggerPower(System.Action callBack)
  {
    if (_player.cristalManager is AICristalManager)
    {
      (_player.cristalManager as AICristalManager).NextMove = null;
    }

    // Ordering by random keys shuffles the living heroes. First throws if none has Health above 0.
    var target = GameManager.InactivePlayer.GetComponentInChildren<HeroManager>().Getheroes()
      .Where(h => h.Health > 0)
      .OrderBy(h => GameManager.Random.Next()).First();

    StartCoroutine(DisplayEffect(target, callBack));
  }

  IEnumerator DisplayEffect(Hero target, Action callBack)
  {
    var thunder = Instantiate(Resources.Load("Prefabs/Effects/Thunder"), target.transform.position, Quaternion.identity) as GameObject;
    
    yield return new WaitForSeconds(0.467f);
    
    target.Damage(target.Health);
    
    // The callback runs before the thunder is removed, so play resumes while the effect lingers.
    callBack();
    
    yield return new WaitForSeconds(0.6f);
    
    Destroy(thunder);
  }
}
