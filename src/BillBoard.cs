using UnityEngine;

/// <summary>
/// Keeps a sprite turned to face m_Camera every frame; without a camera it stays as it is.
/// </summary>
public class BillBoard : MonoBehaviour
{
	public Camera m_Camera;

	void LateUpdate()
	{
		if (m_Camera == null)
			return;
		transform.rotation = m_Camera.transform.rotation;
	}
}
