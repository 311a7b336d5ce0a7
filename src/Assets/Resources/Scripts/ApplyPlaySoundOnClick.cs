/*
 * Adds a click listener to every child Button, inactive ones included; each listener plays the
 * sound named by soundName as read at click time.
 */
using UnityEngine;
using UnityEngine.UI;

public class ApplyPlaySoundOnClick : MonoBehaviour
{
    public string soundName;

    private void Start()
    {
        foreach (Button button in GetComponentsInChildren<Button>(true)) {
            button.onClick.AddListener(() => SoundEffectsManager.Current().Play(soundName));
        }
    }
}
