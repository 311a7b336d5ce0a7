/*
 * Reveals fullText over time: SetText resets to nothing shown, each Update adds lettersPerSecond ×
 * deltaTime letters, and DisplayAll jumps straight to the end.
 */
using UnityEngine;
using UnityEngine.UI;

// A text that types itself letter by letter; DisplayAll shows the rest at once.
public class TypingText : Text
{
    public string fullText = string.Empty;
    public float lettersPerSecond = 50f;

    /// <summary>
    /// A fractional count, so slow speeds still progress; at 50 letters per second and 0.02 s
    /// frames, one letter appears per frame.
    /// </summary>
    private float _shown;

    public bool isAllDisplayed => text == fullText;

    public void SetText(string newText)
    {
        fullText = newText ?? string.Empty;
        text = string.Empty;
        _shown = 0;
    }

    public void DisplayAll()
    {
        _shown = fullText.Length;
        text = fullText;
    }

    void Update()
    {
        if (!isAllDisplayed)
        {
            _shown = Mathf.Min(fullText.Length, _shown + lettersPerSecond * Time.deltaTime);
            text = fullText.Substring(0, (int)_shown);
        }
    }
}
