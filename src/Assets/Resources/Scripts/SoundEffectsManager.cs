using UnityEngine;

// Plays the game's sound effects: one AudioSource child per sound, named after it; a sound with no
// clip plays nothing. Kept across scenes.
public class SoundEffectsManager : MonoBehaviour
{
    public int volume = 3;

    public static SoundEffectsManager Current()
    {
        return FindObjectOfType<SoundEffectsManager>();
    }

    void Start()
    {
        volume = PlayerInfo.PlayerData.SfxVolume ?? volume;
    }

    public void Play(string sound)
    {
        if (string.IsNullOrEmpty(sound) || volume == 0)
        {
            return;
        }
        transform.Find(sound)?.GetComponent<AudioSource>()?.Play();
    }
}
