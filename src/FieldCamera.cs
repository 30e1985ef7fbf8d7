using UnityEngine;

/// <summary>A point around a centre: distance d, pitch v above the ground plane and yaw h, in degrees.</summary>
[System.Serializable]
public struct Polar
{
	public float d;
	public float v;
	public float h;

	public Polar(float d, float v, float h)
	{
		this.d = d;
		this.v = v;
		this.h = h;
	}

	/// <summary>The polar of an offset from the centre.</summary>
	public Polar(Vector3 offset)
	{
		d = offset.magnitude;
		v = d > 0.0f ? Mathf.Asin(offset.y / d) * Mathf.Rad2Deg : 0.0f;
		h = Mathf.Atan2(-offset.x, -offset.z) * Mathf.Rad2Deg;
	}

	/// <summary>The offset from the centre to the point: back from it by d, turned by v and h.</summary>
	public Vector3 ToVector()
	{
		return Quaternion.Euler(v, h, 0.0f) * (Vector3.back * d);
	}

	public static Polar Lerp(Polar from, Polar to, float t)
	{
		return new Polar(Mathf.Lerp(from.d, to.d, t), Mathf.Lerp(from.v, to.v, t), Mathf.LerpAngle(from.h, to.h, t));
	}
}

/// <summary>
/// The camera of the field: it stands at a polar offset from the character it follows and looks at
/// it (PolarCenter) or at a forced target (LookTarget). A forced polar overrides the offset until it
/// is returned.
/// </summary>
public class FieldCamera : MonoBehaviour
{
	public enum LookMode
	{
		PolarCenter,
		LookTarget,
	}

	public static float defaultZoomLerpTime = 0.5f;

	[System.NonSerialized]
	public StageObject TargetCharacter;
	[System.NonSerialized]
	public StageObject ForcedLookTarget;
	public LookMode lookMode = LookMode.PolarCenter;
	public Polar endPolar = new Polar(10.0f, 45.0f, 180.0f);
	public float zoomLerpTime = defaultZoomLerpTime;
	public bool isVerticalAvoidance = true;
	public Vector2 obliqueness;
	public bool isIgnoreShake;
	public bool IsSlideValid = true;
	public float minDistance = 5.0f;
	public float maxDistance = 15.0f;

	Polar currentPolar = new Polar(10.0f, 45.0f, 180.0f);
	Polar forcedPolar;
	float forcedTime;
	float forcedElapsed;

	public bool IsForced { get; private set; }

	Vector3 shakeAmount;
	float shakeTime;

	/// <summary>
	/// The camera starts on the target: at the angles and distance given, within its bounds. It is the
	/// game's 3D camera (what the field shows on the screen and the UI, as the heal figures' places).
	/// </summary>
	public void Init(StageObject target, float degH, float degV, float distance, float minDistance, float maxDistance, Vector3 offset)
	{
		Singleton<CameraManager>.I.root3D = camera;
		TargetCharacter = target;
		this.minDistance = minDistance;
		this.maxDistance = maxDistance;
		endPolar = new Polar(distance, degV, degH);
		currentPolar = endPolar;
		IsForced = false;
		shakeTime = 0.0f;
	}

	/// <summary>The camera shakes by the amount for the time (not while shakes are ignored, unless forced).</summary>
	public void Shake(Vector3 amount, float time, bool isForced = false)
	{
		if (isIgnoreShake && !isForced)
		{
			return;
		}
		shakeAmount = amount;
		shakeTime = time;
	}

	/// <summary>The polar from high above, for looking over the whole field.</summary>
	public Polar GetHighPolar()
	{
		return new Polar(endPolar.d, 70.0f, endPolar.h);
	}

	public void ForcedPolar(Polar polar, float time)
	{
		forcedPolar = polar;
		forcedTime = time;
		forcedElapsed = 0.0f;
		IsForced = true;
	}

	public void ReturnPolarFromForced()
	{
		ReturnPolarFromForced(zoomLerpTime);
	}

	public void ReturnPolarFromForced(float time)
	{
		IsForced = false;
		forcedTime = time;
		forcedElapsed = 0.0f;
	}

	void LateUpdate()
	{
		if (TargetCharacter == null)
		{
			return;
		}
		Polar goal = IsForced ? forcedPolar : endPolar;
		forcedElapsed += Time.deltaTime;
		float t = forcedTime > 0.0f ? Mathf.Clamp01(forcedElapsed / forcedTime) : 1.0f;
		currentPolar = Polar.Lerp(currentPolar, goal, t);
		Vector3 center = TargetCharacter.transform.position;
		currentPolar.d = Mathf.Clamp(currentPolar.d, minDistance, maxDistance);
		transform.position = center + currentPolar.ToVector();
		if (shakeTime > 0.0f)
		{
			shakeTime -= Time.deltaTime;
			transform.position += Vector3.Scale(shakeAmount, new Vector3(Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f)));
		}
		Vector3 lookAt = (lookMode == LookMode.LookTarget && ForcedLookTarget != null) ? ForcedLookTarget.transform.position : center;
		transform.LookAt(lookAt);
	}
}
