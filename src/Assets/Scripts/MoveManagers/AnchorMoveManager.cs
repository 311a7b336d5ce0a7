/*
 * One-shot animator that slides a RectTransform's anchors toward target anchors during
 * FixedUpdate. It then invokes the callback and removes itself.
 */
using System;
using UnityEngine;

public class AnchorMoveManager : MonoBehaviour
{
    private Vector2 _targetMinAnchor;
    private Vector2 _targetMaxAnchor;
    private float _speedMin;
    private float _speedMax;
    private RectTransform _transform;
    private bool _activated;
    public Action callback;

    private void Awake()
    {
        _transform = GetComponent<RectTransform>();
        // Targets start at the current anchors so that SetDelta offsets relative to them. Repeated
        // SetDelta calls accumulate.
        _targetMinAnchor = _transform.anchorMin;
        _targetMaxAnchor = _transform.anchorMax;
    }

    private void FixedUpdate()
    {
        if (_activated)
        {
            _transform.anchorMin = Vector2.MoveTowards(_transform.anchorMin, _targetMinAnchor, _speedMin);
            _transform.anchorMax = Vector2.MoveTowards(_transform.anchorMax, _targetMaxAnchor, _speedMax);

            if (_transform.anchorMin == _targetMinAnchor && _transform.anchorMax == _targetMaxAnchor)
            {
                callback?.Invoke();
                Destroy(this);
            }
        }
    }

    public void SetDelta(Vector2 delta, float speed)
    {
        // The step per fixed update is speed times the move length, so a move takes about 1/speed
        // steps whatever its size. For example, a delta of (0.5, 0) with speed 0.1 moves 0.05 per
        // step and takes 10 steps.
        _speedMin = _speedMax = speed * delta.magnitude;
        _targetMinAnchor += delta;
        _targetMaxAnchor += delta;
        _activated = true;
    }

    public void SetNewAnchors(Vector2 targetMinAnchor, Vector2 targetMaxAnchor, float speed)
    {
        // Each corner gets its own step size, so both corners arrive together even when they
        // travel different distances.
        _speedMin = speed * (targetMinAnchor - _targetMinAnchor).magnitude;
        _speedMax = speed * (targetMaxAnchor - _targetMaxAnchor).magnitude;
        _targetMinAnchor = targetMinAnchor;
        _targetMaxAnchor = targetMaxAnchor;
        _activated = true;
    }
}
