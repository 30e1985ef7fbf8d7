using UnityEngine;

/// <summary>
/// The mark shown over a character that was touched just in time: it follows the character on the
/// 2D screen for a moment, then removes itself (as ExclamationIcon does when its jump ends).
/// </summary>
public class JustTouchIcon : MonoBehaviour
{
	// Seconds the mark stays on screen.
	const float DisplayTime = 1.0f;

	float time;

	public Transform parent {
		get; set;
	}

	void Update()
	{
		time += Singleton<TimeManager>.I.DeltaTime3D;
		if (parent == null || DisplayTime <= time) {
			Destroy(this.gameObject);
			return;
		}

		Vector3 pos = Singleton<CameraManager>.I.root3D.camera.WorldToScreenPoint(parent.position);
		pos.z = 0;
		this.transform.position = Singleton<CameraManager>.I.root2D.camera.ScreenToWorldPoint(pos);
		this.transform.localScale = Vector3.one;
	}
}
