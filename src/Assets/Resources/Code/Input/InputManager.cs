/*
 * Turns left-mouse or touch input into one screen position per frame, or null when there is none.
 * Mouse input is checked first, so it wins over touches.
 */
using System.Linq;
using UnityEngine;

public static class InputManager
{
	public static Vector3? GetButtonDownPosition()
	{
		if (Input.GetMouseButtonDown(0))
		{
			return Input.mousePosition;
		}
		else if (Input.touches.Any(t => t.phase == TouchPhase.Began))
		{
			var touch = Input.touches.First(t => t.phase == TouchPhase.Began);
			return touch.position;
		}
		return null;
	}

	public static Vector3? GetMovingPosition()
	{
		if (Input.GetMouseButton(0))
		{
			return Input.mousePosition;
		}
		else if (Input.touches.Any(t => t.phase == TouchPhase.Moved))
		{
			// No move is reported in a frame in which any touch ended.
			if (!Input.touches.Any(t => t.phase == TouchPhase.Ended))
			{
				var touch = Input.touches.Last(t => t.phase == TouchPhase.Moved);
				return touch.position;
			}
		}
		return null;
	}
}
