/*
 * Movement manager for drones. While Going, it eases toward the target set by Move. On arrival it
 * switches to Stationary, runs the arrival callback once, and then bobs vertically around the
 * local position it had on arrival.
 */
using System;
using UnityEngine;

public class DroneMoveManager : MoveManager
{
    public STATE state;
    bool up;
    private float _elapsedTime;
    private Vector3? _referenceLocalPosition;

    public enum STATE
    {
        Stationary,
        Going,
    }

    protected override void FixedUpdate()
    {
        switch (state)
        {
            case STATE.Going:
                _elapsedTime += Time.deltaTime;
                // The lerp fraction is elapsed time divided by Speed, so Speed acts as a duration
                // in seconds. Once the fraction reaches 1 the drone lands exactly on the target;
                // with Speed 0.5 that happens by 0.5 s.
                transform.position = Vector3.Lerp(transform.position, TargetPosition.Value, _elapsedTime / Speed);
                if (transform.position == TargetPosition)
                {
                    state = STATE.Stationary;
                    if (OnDestinationAction != null)
                    {
                        var action = OnDestinationAction;
                        // The callback is cleared before it is invoked, so it can start a new Move
                        // without being lost or run twice.
                        OnDestinationAction = null;
                        action();
                    }
                }
                break;

            case STATE.Stationary:
                // The bob reference is captured on the first stationary step that has a parent,
                // and Move clears it, so each stop bobs around its own arrival point.
                if (_referenceLocalPosition == null)
                {
                    if (transform.parent == null)
                    {
                        return;
                    }
                    _referenceLocalPosition = transform.localPosition;
                }
                if (up)
                {
                    // Moves 0.005 per fixed step and reverses once past 0.05 above or below the
                    // reference, giving a swing of about 0.1 units.
                    if (transform.localPosition.y > _referenceLocalPosition.Value.y + 0.05f)
                    {
                        up = false;
                    }
                    else
                    {
                        transform.localPosition += 0.005f * Vector3.up;
                    }
                }
                else
                {
                    if (transform.localPosition.y < _referenceLocalPosition.Value.y - 0.05f)
                    {
                        up = true;
                    }
                    else
                    {
                        transform.localPosition += 0.005f * Vector3.down;
                    }
                }
                break;
        }
    }
    public override void Move(Vector3 target, Action callBack, float? speed = default, bool accelerated = false)
    {
        base.Move(target, callBack, speed, accelerated);
        state = STATE.Going;
        _elapsedTime = 0;
        _referenceLocalPosition = null;
    }
}
