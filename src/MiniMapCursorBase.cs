using UnityEngine;

/// <summary>
/// ミニマップのカーソルの基底: 追う物の位置を地図の上へ写す.
/// </summary>
public class MiniMapCursorBase : MonoBehaviour
{
	public MiniMap parentMap;		// 親となっているミニマップ
	public bool isHide = false;		// 隠しているか
	/// <summary>
	/// Null if the object carries no exSprite.
	/// </summary>
	protected exSprite spr;

	protected virtual void Awake()
	{
		spr = GetComponent<exSprite>();
	}

	/// <summary>
	/// 追う物の位置を地図の中心からの差に直し, 大きさと回転を合わせて置く. 地図の外は縁に留める.
	/// </summary>
	protected void UpdatePosture(GameObject target)
	{
		Vector3 diff = target.transform.position - parentMap.targetPosition;
		// The world's x and z become the map's x and y, and height is dropped.
		Vector3 pos = new Vector3(diff.x, diff.z, 0);
		Vector2 valSize = parentMap.GetSize();
		// For example, a map 256 wide over a field 512 wide at zoom 2 gives 1 map unit per world
		// unit.
		pos.x = pos.x * (valSize.x / parentMap.fieldSize.x * parentMap.zoom);
		pos.y = pos.y * (valSize.y / parentMap.fieldSize.y * parentMap.zoom);
		pos = Quaternion.Euler(0, 0, parentMap.samplingRotation) * pos;
		// Both axes are clamped by half the width, so y uses the width too.
		float d = valSize.x * 0.5f;
		transform.localPosition = new Vector3(Mathf.Clamp(pos.x, -d, d), Mathf.Clamp(pos.y, -d, d), -5);
	}
}
