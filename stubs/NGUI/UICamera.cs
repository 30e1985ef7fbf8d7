// Stand-in for NGUI's UICamera: the camera that turns touches into NGUI events. Here touches come
// from the Host's commands; this keeps what the code reads: the last hit, the hovered object and the
// raycast through the UI cameras onto colliders of the event layers.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	static List<UICamera> list = new List<UICamera>();

	/// <summary>What the last touch hit (nothing while no touch went to the UI).</summary>
	public static RaycastHit lastHit;

	/// <summary>The object under the mouse, if the UI has one.</summary>
	public static GameObject hoveredObject;

	public LayerMask eventReceiverMask = -1;

	/// <summary>Length of the raycast; 0 or less means the camera's whole depth.</summary>
	public float rangeDistance = -1f;

	// A 2D UI's camera is orthographic and sees the widgets at its own depth (NGUI's UI Root sets its
	// camera so, size 1, near -10, far 10, and scales the widgets into it); a camera no view describes
	// is given that setting.
	void Awake()
	{
		if (!gameObject.m_Placeholder) return;
		Camera c = GetComponent<Camera>();
		if (c == null) return;
		c.orthographic = true;
		c.orthographicSize = 1f;
		c.nearClipPlane = -10f;
		c.farClipPlane = 10f;
	}

	void OnEnable() { list.Add(this); }

	void OnDisable() { list.Remove(this); }

	/// <summary>Casts a ray from the screen point through each UI camera; true when one hits.</summary>
	public static bool Raycast(Vector3 inPos, out RaycastHit hit)
	{
		foreach (UICamera cam in list)
		{
			Camera c = cam.camera;
			if (c == null) continue;
			float dist = cam.rangeDistance > 0f ? cam.rangeDistance : c.farClipPlane - c.nearClipPlane;
			int mask = c.cullingMask & (int)cam.eventReceiverMask;
			if (Physics.Raycast(c.ScreenPointToRay(inPos), out hit, dist, mask)) return true;
		}
		hit = new RaycastHit();
		return false;
	}
}
