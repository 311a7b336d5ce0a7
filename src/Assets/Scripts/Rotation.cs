/*
 * Turns the player's 7x7 board a quarter turn in 45 steps of 2 degrees, keeping each cristal
 * upright. It then rewrites the grid to match and has the cristal manager reposition the cristals
 * and collapse the board.
 */
using System;
using System.Collections;
using UnityEngine;
using Random = System.Random;


public class Rotation : DragonPower
{
  private int _rotation;
  private Transform _playerTransform;
  private Cristal[,] _playerCristals;

    public Rotation()
  {
  }


  public override void TriggerPower(System.Action callBack)
  {
    _rotation = 0;
    _playerTransform = _player.GetComponentInChildren<CristalManager>().transform;
    _playerCristals = _player.GetComponentInChildren<CristalManager>().cristals;
    _player.GetComponentInChildren<CristalManager>().dragonPowerMultiplier = 1.0f;
    StartCoroutine(Rotate());
  }

  public IEnumerator Rotate()
  {
    // Setting each cristal back to identity rotation cancels the board's turn, so the sprites stay
    // upright.
    _playerTransform.Rotate(2 * Vector3.back);

    foreach(var c in _playerCristals)
    {
      if(c != null)
      {
        c.transform.rotation = Quaternion.identity;
      }
    }
    
    _rotation++;
    
    if (_rotation < 45)
    {
      yield return new WaitForSeconds(0.005f);
      StartCoroutine(Rotate());
    }
    else
    {
      // A copy is needed because remapping in place would overwrite cells that have not been moved
      // yet.
      var tmpCristals = new Cristal[7, 7];
      for (var i = 0; i < 7; i++)
      for (var j = 0; j < 7; j++)
      {
        tmpCristals[i, j] = _playerCristals[i, j];
      }
      
      for (var i = 0; i < 7; i++)
      for (var j = 0; j < 7; j++)
      {
        // Cell (i, j) goes to (j, 6 - i): (0, 0) becomes (0, 6) and (6, 0) becomes (0, 0).
        var newI = j;
        var newJ = 6 - i;
        var cristal = tmpCristals[i, j];
        if (cristal != null)
        {
          cristal.X = newI;
          cristal.Y = newJ;
        }

        _playerCristals[newI, newJ] = cristal;
      }
      _playerTransform.rotation = Quaternion.identity;
      foreach(var c in _playerCristals)
      {
        if(c != null)
        {
          c.transform.rotation = Quaternion.identity;
        }
      }

      _player.GetComponentInChildren<CristalManager>().ResetCristalsPosition();

      StartCoroutine(_player.GetComponentInChildren<CristalManager>().TryCollapse());
    }
  }
}
