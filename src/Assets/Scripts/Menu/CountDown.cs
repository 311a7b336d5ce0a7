/*
 * Stores the callback given to StartCountDown and runs it once, on the next Update of this
 * component.
 */
using UnityEngine;
using UnityEngine.UI;

public class CountDown : MonoBehaviour
{
  public float fadingTime;
  public float speed;

  private Text _text;
  private System.Action _callBack;

  void Start()
  {
    _text = GetComponentInChildren<Text>();
  }

  void Update()
  {
    if (_callBack != null)
    {
      _callBack();
      // Cleared after the call so the callback runs only once.
      _callBack = null;
    }
  }

  public void StartCountDown(string text, Color color, System.Action callBack)
  {
    _callBack = callBack;
  }

}
