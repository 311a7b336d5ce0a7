/*
 * Moves the object's world position toward a target each fixed step, optionally accelerating. On
 * arrival it restores the initial speed and runs a one-shot callback. Subclasses can override both
 * the movement and Move.
 */
using System;
using UnityEngine;

public class MoveManager : MonoBehaviour
{
    public float Speed;
    public bool IsAccelerated;
    protected Action OnDestinationAction;
    public Vector3? TargetPosition;
    protected float _initialSpeed;

    private void Start()
    {
        _initialSpeed = Speed;
    }

    protected virtual void FixedUpdate()
    {
        if (TargetPosition != null)
        {
            if (IsAccelerated)
            {
                // An accelerated move compounds 5% per step: after 10 steps the speed is about
                // 1.63 times the start.
                Speed = Speed * 1.05f;
            }

            transform.position = Vector3.MoveTowards(transform.position, TargetPosition.Value, Speed * Time.fixedDeltaTime * 60);

            if (transform.position == TargetPosition)
            {
                TargetPosition = null;
                IsAccelerated = false;
                Speed = _initialSpeed;
                if (OnDestinationAction != null)
                {
                    var action = OnDestinationAction;
                    // The callback is cleared first, so it can start another Move.
                    OnDestinationAction = null;
                    action();
                }
            }
        }
    }

    public void Move(Vector3 target, bool accelerated = false)
    {
        Move(target, default, default, accelerated);
    }

    public virtual void Move(Vector3 target, Action callBack, float? speed = null, bool accelerated = false)
    {
        OnDestinationAction = callBack;
        if (speed != null)
        {
            // A new speed also becomes the value restored after arrival.
            _initialSpeed = Speed = speed.Value;
        }
        IsAccelerated = accelerated;
        TargetPosition = target;
    }
}
