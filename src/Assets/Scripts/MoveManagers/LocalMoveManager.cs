/*
 * Moves the object's local position toward a target each fixed step, optionally accelerating. On
 * arrival it restores the initial speed and runs a one-shot callback.
 */
using System;
using UnityEngine;

public class LocalMoveManager : MonoBehaviour
{
    public float Speed;
    public bool IsAccelerated;
    private Action OnDestinationAction;
    private Vector3? TargetPosition;
    private float _initialSpeed;

    private void Start()
    {
        _initialSpeed = Speed;
    }

    private void FixedUpdate()
    {
        if (TargetPosition != null)
        {
            if (IsAccelerated)
            {
                Speed = Speed * 1.05f;
            }

            // Speed is distance per 60 Hz frame, since it is scaled by fixedDeltaTime × 60. An
            // accelerated move grows it by 5% per step.
            transform.localPosition = Vector3.MoveTowards(transform.localPosition, TargetPosition.Value, Speed * Time.fixedDeltaTime * 60);

            if (transform.localPosition == TargetPosition)
            {
                TargetPosition = null;
                IsAccelerated = false;
                Speed = _initialSpeed;
                if (OnDestinationAction != null)
                {
                    var action = OnDestinationAction;
                    // The callback is cleared first, so it can issue a new Move.
                    OnDestinationAction = null;
                    action();
                }
            }
        }
    }

    public void Move(Vector3 target, bool accelerated = false)
    {
        // Passes no callback and keeps the current speed. Any callback from an earlier move is
        // discarded.
        Move(target, default, default, accelerated);
    }

    public void Move(Vector3 target, Action callBack, float? speed = null, bool accelerated = false)
    {
        OnDestinationAction = callBack;
        if (speed != null)
        {
            _initialSpeed = Speed = speed.Value;
        }
        IsAccelerated = accelerated;
        TargetPosition = target;
    }
}
