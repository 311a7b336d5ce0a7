/*
 * Pulls a Rigidbody2D toward an attractor given through MoveTo. The object is destroyed, after
 * invoking the optional callback, once it comes within 1 unit or drifts beyond 20 units.
 */
using System;
using UnityEngine;

public class GravityManager : MonoBehaviour
{
    public float attractionMagnitude;
    private GameObject _attractor;
    private bool _initialized;
    private Action _callBack;

    private void FixedUpdate()
    {
        if (_attractor != null)
        {
            var distance = _attractor.transform.position - transform.position;
            // Only the x/y offset matters because the motion is 2D.
            distance.z = 0;

            //Each star begin with a random orientation
            if (!_initialized)
            {
                var randomDirection = UnityEngine.Random.insideUnitCircle;
                //flip star up or down (depending which side if from)
                if (transform.position.y > 0)
                {
                    randomDirection.y = Math.Abs(randomDirection.y);
                }
                else
                {
                    randomDirection.y = -Math.Abs(randomDirection.y);
                }

                // The first kick has twice the attraction strength, with its vertical part
                // pointing away from y = 0 so the object starts outward on its own side.
                GetComponent<Rigidbody2D>().AddRelativeForce(2 * attractionMagnitude * randomDirection);
                _initialized = true;
            }

            var velocity = GetComponent<Rigidbody2D>().velocity;
            // Speed is capped at 10 units per second.
            if (velocity.magnitude > 10)
            {
                GetComponent<Rigidbody2D>().velocity = velocity.normalized * 10;
            }

            // The pull strength compounds by 1% every fixed step, so the object eventually arrives
            // even after a wide first swing.
            attractionMagnitude *= 1.01f;

            if (distance.magnitude > 20)
            {
                _callBack?.Invoke();
                Destroy(gameObject);
            }
            else if (distance.magnitude > 5)
            {
                // Between 5 and 20 units the force falls off with distance: at 10 units it is
                // attractionMagnitude × fixedDeltaTime × 60 / 10. Inside 5 units the force stays
                // at full strength.
                GetComponent<Rigidbody2D>().AddRelativeForce(attractionMagnitude * Time.fixedDeltaTime * 60 * distance.normalized / distance.magnitude);
            }
            else if (distance.magnitude > 1)
            {
                GetComponent<Rigidbody2D>().AddRelativeForce(attractionMagnitude * Time.fixedDeltaTime * 60 * distance.normalized);
            }
            else
            {
                _callBack?.Invoke();
                Destroy(gameObject);
            }
        }
    }

    public void MoveTo(GameObject attractor, Action callBack = null)
    {
        _callBack = callBack;
        _attractor = attractor;
    }
}
