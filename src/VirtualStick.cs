using UnityEngine;

/// <summary>
/// The on-screen stick of the in-game controls: a press and drag on the lower screen sets its
/// direction, which the user's controller moves the player by.
/// </summary>
public class VirtualStick : MonoBehaviour
{
	public Vector2 StickDirection;

	bool isDisp = true;
	bool isHolding;
	Vector3 pressPosition;

	public void SetVirtualStickDisp(bool disp)
	{
		isDisp = disp;
		if (!disp)
		{
			HideMoveCircleForced();
		}
	}

	/// <summary>The stick is let go at once.</summary>
	public void HideMoveCircleForced()
	{
		isHolding = false;
		StickDirection = Vector2.zero;
	}

	void Update()
	{
		if (!isDisp)
		{
			return;
		}
		if (Input.GetMouseButtonDown(0))
		{
			isHolding = true;
			pressPosition = Input.mousePosition;
		}
		if (isHolding && Input.GetMouseButton(0))
		{
			Vector3 drag = Input.mousePosition - pressPosition;
			StickDirection = drag.magnitude > 10.0f ? new Vector2(drag.x, drag.y).normalized : Vector2.zero;
		}
		if (Input.GetMouseButtonUp(0))
		{
			HideMoveCircleForced();
		}
	}
}
