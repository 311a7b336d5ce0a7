/*
 * Turns the object about z so that its x axis points away from target. Start puts target at the
 * object, so nothing rotates until target changes.
 */
using UnityEngine;

public class RotateTowards : MonoBehaviour
{
    public Vector3 target;

    private void Start()
    {
        target = transform.position;
    }

    private void Update()
    {
        var direction = transform.position - target;

        if (direction != Vector3.zero)
        {
            var angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
            transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
        }
    }
}
