using UnityEngine;

/// <summary>A round shadow on the ground under its parent (a bone of the character).</summary>
public class CircleShadow : MonoBehaviour
{
	[System.NonSerialized]
	public Transform Parent;

	void LateUpdate()
	{
		if (Parent == null)
		{
			return;
		}
		Vector3 position = Parent.position;
		position.y = transform.parent != null ? transform.parent.position.y + 0.01f : 0.01f;
		transform.position = position;
	}
}
