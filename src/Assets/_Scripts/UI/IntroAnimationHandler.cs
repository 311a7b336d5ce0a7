/*
 * Marks the intro animation as over after 13 seconds, or at once on any key press, which also sets
 * the animator speed to 1000. WaitForEndOfAnimation lets a coroutine poll once per frame until
 * then.
 */
using System.Collections;
using UnityEngine;

public class IntroAnimationHandler : MonoBehaviour
{
    private bool _isAnimationOver;
    private Animator _animator;

    public IEnumerator WaitForEndOfAnimation()
    {
        while (!_isAnimationOver)
        {
            yield return null;
        }
    }

    private void Start()
    {
        _animator = GetComponent<Animator>();
        StartCoroutine(SetAnimationOver());
    }

    private IEnumerator SetAnimationOver()
    {
        yield return new WaitForSeconds(13.0f);
        _isAnimationOver = true;
    }

    private void Update()
    {
        if (_isAnimationOver == false && Input.anyKey)
        {
            _animator.speed = 1000;
            _isAnimationOver = true;
        }
    }
}
