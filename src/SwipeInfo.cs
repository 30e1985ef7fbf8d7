using UnityEngine;

/// <summary>
/// スワイプ情報: where a swipe started and ended on the screen, its direction and its angle in
/// degrees from the right (0) counter-clockwise, 0 to 360.
/// </summary>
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
