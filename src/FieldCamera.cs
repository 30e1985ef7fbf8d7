using UnityEngine;

/// <summary>A point around a centre: distance, elevation above the ground plane and azimuth, in degrees.</summary>
[System.Serializable]
public struct Polar
{
	public float distance;
	public float elevation;
	public float azimuth;

	public Polar(float distance, float elevation, float azimuth)
	{
		this.distance = distance;
		this.elevation = elevation;
		this.azimuth = azimuth;
	}

	/// <summary>The offset from the centre to the point.</summary>
	public Vector3 ToVector()
	{
		float e = elevation * Mathf.Deg2Rad;
		float a = azimuth * Mathf.Deg2Rad;
		return new Vector3(Mathf.Cos(e) * Mathf.Sin(a), Mathf.Sin(e), Mathf.Cos(e) * Mathf.Cos(a)) * distance;
	}

	public static Polar Lerp(Polar from, Polar to, float t)
	{
		return new Polar(Mathf.Lerp(from.distance, to.distance, t), Mathf.Lerp(from.elevation, to.elevation, t), Mathf.LerpAngle(from.azimuth, to.azimuth, t));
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

	public StageObject TargetCharacter;
	public StageObject ForcedLookTarget;
	public LookMode lookMode = LookMode.PolarCenter;
	public Polar endPolar = new Polar(10.0f, 45.0f, 180.0f);
	public float zoomLerpTime = defaultZoomLerpTime;
	public bool isVerticalAvoidance = true;
	public Vector2 obliqueness;
	public bool isIgnoreShake;
	public bool IsSlideValid = true;

	Polar currentPolar = new Polar(10.0f, 45.0f, 180.0f);
	Polar forcedPolar;
	float forcedTime;
	float forcedElapsed;

	public bool IsForced { get; private set; }

	/// <summary>The polar from high above, for looking over the whole field.</summary>
	public Polar GetHighPolar()
	{
		return new Polar(endPolar.distance, 70.0f, endPolar.azimuth);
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
		transform.position = center + currentPolar.ToVector();
		Vector3 lookAt = (lookMode == LookMode.LookTarget && ForcedLookTarget != null) ? ForcedLookTarget.transform.position : center;
		transform.LookAt(lookAt);
	}
}
