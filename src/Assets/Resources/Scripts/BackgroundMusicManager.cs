/*
 * Keeps one music AudioSource playing or stopped according to a pause flag and the player's saved
 * music volume, and passes the effects volume on to the SoundEffectsManager found in the scene.
 * Start first fills any missing saved volume with 3 and then applies both. Every volume change,
 * pause and scene load goes through Refresh, which stops the music at volume 0 or while paused and
 * otherwise restarts it if it has stopped.
 */
using UnityEngine;

// Plays the background music at the volume of the player's options. Kept across scenes.
public class BackgroundMusicManager : MonoBehaviour
{
    private AudioSource _music;
    private bool _paused;

    public static BackgroundMusicManager Current()
    {
        return FindObjectOfType<BackgroundMusicManager>();
    }

    void Start()
    {
        _music = GetComponent<AudioSource>();
        PlayerInfo.PlayerData.MusicVolume = PlayerInfo.PlayerData.MusicVolume ?? 3;
        PlayerInfo.PlayerData.SfxVolume = PlayerInfo.PlayerData.SfxVolume ?? 3;
        SetMusicVolumeTo(PlayerInfo.PlayerData.MusicVolume.Value);
        SetSfxVolumeTo(PlayerInfo.PlayerData.SfxVolume.Value);
    }

    public void WillLoadScene(string sceneName)
    {
        _music?.Stop();
        Refresh();
    }

    public void SetMusicVolumeTo(int volume)
    {
        PlayerInfo.PlayerData.MusicVolume = volume;
        if (_music != null)
        {
            // Volume 3 gives full volume 1, volume 2 gives about 0.67, and volume 0 gives silence.
            _music.volume = volume / 3f;
        }
        Refresh();
    }

    public void SetSfxVolumeTo(int volume)
    {
        var sfx = SoundEffectsManager.Current();
        if (sfx != null)
        {
            sfx.volume = volume;
        }
    }

    public void Pause(bool paused)
    {
        _paused = paused;
        Refresh();
    }

    private void Refresh()
    {
        if (_music == null)
        {
            return;
        }
        if (_paused || PlayerInfo.PlayerData.MusicVolume == 0)
        {
            _music.Stop();
        }
        else if (!_music.isPlaying)
        {
            _music.Play();
        }
    }
}
