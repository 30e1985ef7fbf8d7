using UnityEngine;

/// <summary>
/// The game's cameras: the 3D camera of the field (root3D, which the scenes hand their own
/// camera) and the 2D camera of the UI (root2D); touches on the screen are cast from the 3D camera
/// into the field. It also keeps the character outline's size at the near and far distances of
/// the camera, which the scenes set for their view.
/// </summary>
public class CameraManager : Singleton<CameraManager>
{
	public Camera root3D;
	public Camera root2D;

	/// <summary>The outline's size at outlineMinDistance and at outlineMaxDistance from the camera.</summary>
	public float outlineMinDistanceSize = 0.003f;
	public float outlineMaxDistanceSize = 0.003f;
	public float outlineMinDistance;
	public float outlineMaxDistance = 1f;

	/// <summary>The distance of the camera that the outline is drawn for.</summary>
	public float CameraDist;

	/// <summary>Where a point of the field shows on the UI: its screen point seen by the 2D camera.</summary>
	public Vector3 Get2DPosition(Vector3 worldPosition)
	{
		return root2D.ScreenToWorldPoint(root3D.WorldToScreenPoint(worldPosition));
	}

	/// <summary>What the ray from the 3D camera through the screen point hits first on the layers given.</summary>
	public bool GetHitInfoAtRayCastfromScreen(Vector2 screenPos, out RaycastHit hitInfo, int layerMask)
	{
		hitInfo = new RaycastHit();
		if (root3D == null)
		{
			return false;
		}
		Ray ray = root3D.ScreenPointToRay(new Vector3(screenPos.x, screenPos.y, 0f));
		return Physics.Raycast(ray, out hitInfo, Mathf.Infinity, layerMask);
	}

	/// <summary>The point of the field (on the layers given) under the screen point, when the ray hits one.</summary>
	public bool Get3DHitPositionAtRayCastfromScreen(Vector2 screenPos, ref Vector3 position, int layerMask)
	{
		RaycastHit hitInfo;
		if (!GetHitInfoAtRayCastfromScreen(screenPos, out hitInfo, layerMask))
		{
			return false;
		}
		position = hitInfo.point;
		return true;
	}
}
