/*
 * Fades the sprite in by 0.1 alpha per frame until opaque, waits, then fades it out by 0.05 per
 * frame until invisible, and waits again.
 */
using System.Collections;
using UnityEngine;

public class MountainEyes : MonoBehaviour
{
    SpriteRenderer _sprite;
    bool _show;
    bool _waiting;

    void Start()
    {
        _sprite = GetComponent<SpriteRenderer>();
    }

    void Update()
    {
        if (_show)
        {
            if (_sprite.color.a < 1)
            {
                Color color = _sprite.color;
                color.a += 0.1f;
                _sprite.color = color;
            }
            else if (!_waiting)
            {
                _waiting = true;
                // _waiting keeps a single wait coroutine running at a time.
                StartCoroutine(WaitAndToggle());
            }
        }
        else if (!_show && _sprite.color.a > 0)
        {
            Color color = _sprite.color;
            color.a -= 0.05f;
            _sprite.color = color;
        }
        else if (!_waiting)
        {
            _waiting = true;
            StartCoroutine(WaitAndToggle());
        }
    }

    private IEnumerator WaitAndToggle()
    {
        // The integer overload gives a whole-second pause from 0 to 14.
        yield return new WaitForSeconds(Random.Range(0, 15));
        _waiting = false;
        _show = !_show;
    }
}
