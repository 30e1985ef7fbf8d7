// Stands in for the touch-gesture library's swipe event data: what Gesture.onSwipe… hands to its
// listeners (where the swipe started and ended in screen pixels, its direction, and its angle in
// degrees counter-clockwise from the right, 0 to 360).
using UnityEngine;

public class SwipeInfo
{
	public Vector2 startPoint;
	public Vector2 endPoint;
	public Vector2 direction;
	public float angle;

	public SwipeInfo(Vector2 start, Vector2 end)
	{
		startPoint = start;
		endPoint = end;
		direction = end - start;
		angle = Mathf.Repeat(Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg, 360f);
	}
}
