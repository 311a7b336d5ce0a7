/*
 * Turns a fast mouse or touch drag into one of four swipe events. A press records the start
 * position and time unless it lands on a 2D collider, and the release measures distance, speed and
 * angle to choose right, left, up or down.
 */
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class SwipeEvent : UnityEvent
{
}

public class SwipeDetector : MonoBehaviour {
	private const float mAngleRange = 30;

	private const float mMinSwipeDist = 50.0f;
	private const float mMinVelocity = 1500.0f;
    
	private Vector2 mStartPosition;
	private float mSwipeStartTime;

	public SwipeEvent onSwipeRight;
	public SwipeEvent onSwipeLeft;
	public SwipeEvent onSwipeTop;
	public SwipeEvent onSwipeBottom;    
    
	void Update () {
		if (Input.GetMouseButtonDown (0)) {
			var hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero, 0);
			if(hit)
			{
				return;
			}
			mStartPosition = new Vector2 (Input.mousePosition.x, Input.mousePosition.y);
			mSwipeStartTime = Time.time;
		}

		if (Input.GetMouseButtonUp (0)) {
			float swipeTime = Time.time - mSwipeStartTime;
			Vector2 endPosition = new Vector2 (Input.mousePosition.x, Input.mousePosition.y);
			Vector2 swipe = endPosition - mStartPosition;

			// Speed is in screen pixels per second: 300 pixels in 0.1 seconds gives 3000, which
			// passes the 1500 minimum.
			float swipeVelocity = swipe.magnitude / swipeTime;

			if (swipeVelocity > mMinVelocity && swipe.magnitude > mMinSwipeDist) {
				// if the swipe has enough velocity and enough distance
				swipe.Normalize ();
                                
				float angleOfSwipe = Vector2.Dot (swipe, Vector2.right);
				// The arccosine of the dot product with a unit axis gives an angle from 0 to 180
				// degrees. A swipe within 30 degrees of either end of an axis fires that
				// direction, so a 45-degree diagonal fires nothing.
				angleOfSwipe = Mathf.Acos (angleOfSwipe) * Mathf.Rad2Deg;
				// Up/Down/Left/Right
				if (angleOfSwipe < mAngleRange) {
					onSwipeRight.Invoke();
                    return;
				} else if ((180.0f - angleOfSwipe) < mAngleRange) {
					onSwipeLeft.Invoke();
                    return;
				} else {
					angleOfSwipe = Vector2.Dot (swipe, Vector2.up);
					angleOfSwipe = Mathf.Acos (angleOfSwipe) * Mathf.Rad2Deg;
					if (angleOfSwipe < mAngleRange) {
						onSwipeTop.Invoke();
                        return;
					} else if ((180.0f - angleOfSwipe) < mAngleRange) {
						onSwipeBottom.Invoke();
                        return;
					}
				}                               
			}
		}
	}  
}
