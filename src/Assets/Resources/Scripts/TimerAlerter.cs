/*
 * Flashes a red sprite and loops an alert sound while IsActive is set, and silences and hides them
 * when it is cleared.
 */
using UnityEngine;

public class TimerAlerter : MonoBehaviour
{
    public bool IsActive;

    private SpriteRenderer _image;
    private AudioSource _audioSource;
    private float _alphaComponent;
    private bool _up;

    private const float DELTA_COLOR = 0.02f;

    private void Start()
    {
        _image = GetComponent<SpriteRenderer>();
        _audioSource = GetComponent<AudioSource>();
    }

    private void Update()
    {
        if (IsActive)
        {
            _image.enabled = true;
            if (!_audioSource.isPlaying) _audioSource.Play();
            // Alpha moves by DELTA_COLOR each frame between 0 and 0.5, so one rise or fall takes
            // about 25 frames, and its speed depends on frame rate. Starting at 0 with _up false,
            // the first frame flips to rising and sets 0.02.
            if (_up)
            {
                if (_alphaComponent < 0.5f)
                {
                    _alphaComponent += DELTA_COLOR;
                }
                else
                {
                    _up = false;
                    _alphaComponent -= DELTA_COLOR;
                }
            }
            else
            {
                if (_alphaComponent > 0f)
                {
                    _alphaComponent -= DELTA_COLOR;
                }
                else
                {
                    _up = true;
                    _alphaComponent += DELTA_COLOR;
                }
            }

            _image.color = new Color(1,0,0, _alphaComponent);
        }
        else
        {
            if (_audioSource.isPlaying) _audioSource.Stop();
            if (gameObject.activeSelf)
            {
                _image.enabled = false;
                // Alpha is reset to 0, so the next activation starts from transparent.
                _alphaComponent = 0;
            }
        }
    }

}
