/*
 * Shows a short pop-up text: SetText resets it to tiny yellow text. Update then grows it and fades
 * it out until it clears itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class Cheer : MonoBehaviour
{
  private Text _textComponent;

  void Start()
  {
    _textComponent = GetComponent<Text>();
  }

  void Update()
  {
    if (!string.IsNullOrEmpty(_textComponent.text))
    {
      // Grows from 1 by 10 per frame, reaching 101 after 10 frames, then fades alpha by 0.02 per
      // frame (about 50 frames) before clearing.
      if (_textComponent.fontSize < 100)
      {
        _textComponent.fontSize += 10;
      }
      else if (_textComponent.color.a > 0)
      {
        var color = _textComponent.color;
        color.a -= .02f;
        _textComponent.color = color;
      }
      else
      {
        // Clearing makes the text empty, which stops Update until the next SetText.
        this.SetText(string.Empty);
      }
    }
  }

  public void SetText(string text)
  {
    _textComponent.text = text;
    _textComponent.fontSize = 1;
    _textComponent.color = Color.yellow;
  }

}
