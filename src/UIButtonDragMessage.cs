using UnityEngine;

/// <summary>
/// While its object is dragged, sends functionName, with itself, to the target object (its own
/// object when none is set); Direction holds the drag's last movement on the screen.
/// </summary>
public class UIButtonDragMessage : MonoBehaviour
{
	public GameObject target;
	public string functionName;

	public Vector2 Direction { get; private set; }

	void OnDrag(Vector2 delta)
	{
		if (!enabled || string.IsNullOrEmpty(functionName)) return;
		Direction = delta;
		GameObject go = target != null ? target : gameObject;
		go.SendMessage(functionName, this, SendMessageOptions.DontRequireReceiver);
	}
}
