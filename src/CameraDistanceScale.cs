using UnityEngine;

/// <summary>
/// Scales an object with its distance from m_Camera, so it keeps its size on screen: at
/// m_BaseDistance it has its own scale. Without a camera the object keeps its default scale.
/// </summary>
public class CameraDistanceScale : MonoBehaviour
{
	public Camera m_Camera;
	public float m_BaseDistance = 1000f;

	private Vector3 m_DefaultScale;

	void Awake()
	{
		m_DefaultScale = transform.localScale;
	}

	void LateUpdate()
	{
		if (m_Camera == null)
		{
			transform.localScale = m_DefaultScale;
			return;
		}
		float distance = Vector3.Distance(m_Camera.transform.position, transform.position);
		transform.localScale = m_DefaultScale * (distance / m_BaseDistance);
	}
}
