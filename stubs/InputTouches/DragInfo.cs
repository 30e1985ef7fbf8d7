// Stands in for the touch-gesture library's drag event data: what Gesture.onDragging… hands to its
// listeners (the game reads the touch position, in screen pixels).
using UnityEngine;

public class DragInfo
{
	public Vector2 pos;

	public DragInfo(Vector2 pos)
	{
		this.pos = pos;
	}
}
