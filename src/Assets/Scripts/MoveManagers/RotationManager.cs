/*
 * Spins the object about the negative z axis by speed degrees each frame.
 */
using UnityEngine;

public class RotationManager : MonoBehaviour
{
    public float speed;

    private void Update()
    {
        transform.Rotate(Vector3.back, speed);
    }
}
