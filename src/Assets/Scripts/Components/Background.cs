/*
 * Empty marker component that lets BackgroundLoader find selectable background objects among its
 * children.
 */
using UnityEngine;

public class Background : MonoBehaviour
{
}
