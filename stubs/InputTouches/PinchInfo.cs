// Stands in for the touch-gesture library's pinch event data.
/// <summary>
/// A pinch of two fingers as the gesture input reports it: magnitude is how far the fingers moved
/// apart (positive) or together (negative) since the last report.
/// </summary>
public class PinchInfo
{
	public float magnitude;

	public PinchInfo(float magnitude)
	{
		this.magnitude = magnitude;
	}
}
