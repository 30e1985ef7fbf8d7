/*
 * Screen-space exclamation mark above a parent transform. It pops in with a scale tween, jumps up
 * and falls back under gravity, and starts fading at the top of the jump. It is clamped inside the
 * screen edges. It destroys itself once the parent is gone, lies behind the camera, or the jump
 * lands.
 */
using UnityEngine;

public class ExclamationIcon : MonoBehaviour {
	[SerializeField]
	exSprite spr;

	float velY;
	float jumpY;
	bool isAlpha;

	public Transform parent {
		get; set;
	}

	void Start()
	{
		velY = 200f;
		spr.scale = new Vector2(1.0f, 0.0f);
		iTween.ValueTo(spr.gameObject, iTween.Hash(
			"from", new Vector2(1.0f, 0.0f), "to", Vector2.one,
			"time", 0.75f,
			"easetype", iTween.EaseType.easeOutBack,
			"onupdate", (System.Action<Vector2>)((v) => {
				spr.scale = v;
			})
		));
		this.transform.localScale = Vector3.one;
	}

	void Update()
	{
		bool result = UpdatePosition();
		if (!result) {
			OnCompleteExclamation();
		}
	}

	bool UpdatePosition()
	{
		if (parent == null) {
			return false;
		}

		Vector3 pos = Singleton<CameraManager>.I.root3D.camera.WorldToScreenPoint(parent.position);
		if (pos.z < 0) {
			return false;
		}

		// Starting at 200 with gravity 500, the jump peaks 40 units up after 0.4 seconds and lands
		// after 0.8 seconds.
		velY += -500f * Singleton<TimeManager>.I.DeltaTime3D;

		// The 0.5-second fade starts once, at the peak, when the velocity first turns
		// non-positive.
		if (!isAlpha && velY <= 0f) {
			System.Action<float> action = (v) => {
				var color = spr.color;
				color.a = v;
				spr.color = color;
			};
			iTween.ValueTo(this.gameObject, iTween.Hash("from", 1f, "to", 0f, "time", 0.5f, "onupdate", action));
			isAlpha = true;
		}
		
		jumpY += velY * Singleton<TimeManager>.I.DeltaTime3D;
		if (jumpY < 0f) {
			jumpY = 0f;
			return false;
		}
		pos += new Vector3(0f, jumpY, 0f);

		// Keeps the icon at least 16 pixels inside each screen edge.
		float diff = 16f;
		if (pos.x < diff) {
			pos.x = diff;
		} else if (Screen.width - diff < pos.x) {
			pos.x = Screen.width - diff;
		}
		if (pos.y < diff) {
			pos.y = diff;
		} else if (Screen.height - diff < pos.y) {
			pos.y = Screen.height - diff;
		}
		pos.z = 0;
		this.transform.position = Singleton<CameraManager>.I.root2D.camera.ScreenToWorldPoint(pos);
		this.transform.localScale = Vector3.one;

		return true;
	}

	void OnUpdateExclamation(float value)
	{
	}
	void OnCompleteExclamation()
	{
		Destroy(this.gameObject);
	}
}
