/*
 * Flies an energy cristal from the player's power icon to one board cristal and blows up the 3x3
 * block around it. It sets the player's power from the number of cristals hit. It then waits out
 * the cristal manager's destruction and fall durations before collapsing the board and rechecking
 * matches.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = System.Random;


public class DragonBomb : DragonPower
{
  public GameObject bombPrefab;

  public DragonBomb()
  {
  }


  public void TriggerPower(int index, Action callBack)
  {
    if (_player.cristalManager is AICristalManager)
    {
      (_player.cristalManager as AICristalManager).NextMove = null;
    }

    var bomb = PrefabManager.Instantiate<GameObject>("Prefabs/GameCristals/CristalEnergy", new Vector3(_player.powerIcon.transform.position.x, _player.powerIcon.transform.position.y, 0), Quaternion.identity)
      .GetComponent<GravityManager>();
    bomb.transform.localScale = bomb.transform.localScale * 3;

    // Cast flattens the 2D grid in row order and the filter drops empty cells, so index counts
    // only cristals that are present.
    var cristals = _player.cristalManager.cristals.Cast<Cristal>().Where(c => c != null).ToArray();
    
    var explodingCristal = cristals[index];
    bomb.MoveTo(explodingCristal.gameObject, () =>
    {
      Destroy(bomb);

      StartCoroutine(MakeCristalExplode(explodingCristal.gameObject.transform.position, explodingCristal.X, explodingCristal.Y));
    });
  }

  public override void TriggerPower(Action callBack)
  {
    var cristals = _player.cristalManager.cristals.Cast<Cristal>().Where(c => c != null).ToArray();

    TriggerPower(GameManager.Random.Next(0, cristals.Length), callBack);
  }

  IEnumerator MakeCristalExplode(Vector3 position, int x, int y)
  {
    var explosion = PrefabManager.Instantiate<GameObject>("Prefabs/DragonPowers/BombExplosion", position, Quaternion.identity);
    Destroy(explosion, 0.533f);

    yield return new WaitForSeconds(0.15f);

    var xMax = _player.cristalManager.cristals.GetLength(0);
    var yMax = _player.cristalManager.cristals.GetLength(1);

    _player.cristalManager.dragonPowerMultiplier = 1;

    var destroyedCristalCount = 0;
    // The loop clips to the grid bounds: for x = 0, y = 0 only cells (0..1, 0..1) are visited.
    for (var i = x - 1; i <= x + 1; i++) 
    for (var j = y - 1; j <= y + 1; j++)
    {
      if (0 <= i && i < xMax
          && 0 <= j && j < yMax)
      {
        // A Unity object tests false when it is null or destroyed, so empty cells neither count
        // nor get destroyed.
        if(_player.cristalManager.cristals[i, j])
        {
          destroyedCristalCount++;
          _player.cristalManager.DestroyCristal(i, j);
        }
      }
    }
    // For example, 4 hits with maxPower 100 give currentPower 60.
    _player.currentPower = _player.maxPower - 10 * destroyedCristalCount;
    _player.UpdatePowerIcon();

    yield return new WaitForSeconds(_player.cristalManager.destructionDuration);
    _player.cristalManager.CollapseAll();

    yield return new WaitForSeconds(_player.cristalManager.fallDuration);
    StartCoroutine(_player.cristalManager.CheckMatches());
  }
}
