/*
 * Shows a green effect text by setting it and firing the Display animation trigger, then plays an
 * activation sound through ExecuteAfter with a 0.5 delay.
 */
using UnityEngine;
using UnityEngine.UI;

public class GreenEffectAlert : MonoBehaviour
{
    /// <summary>
    /// The trigger hash is computed once per instance instead of hashing the name on each SetText.
    /// </summary>
    private int _displayHash = Animator.StringToHash("Display");

    public static GreenEffectAlert Current()
    {
        return FindObjectOfType<GreenEffectAlert>();
    }

    public void SetText(string text)
    {
        GetComponent<Text>().text = text;
        GetComponent<Animator>().SetTrigger(_displayHash);
        this.ExecuteAfter(() => SoundEffectsManager.Current().Play("activation sorts vert"), 0.5f);

    }
}
