using UnityEngine;

/// <summary>
/// 街のカメラ. FieldCamera の極座標 (endPolar) で注視点 (DragEndPos) を見下ろし,
/// 編集・散歩・完成演出のモードを切り替える.
/// </summary>
public class TownCamera : FieldCamera
{
	public const float kMaxDistance = 60f;			// 引きの最大距離
	public const float defaultDistance = 30f;		// 既定の距離
	public const float defaultRotationH = 45f;		// 既定の水平角
	public const float maxRotationH = 90f;			// 水平角の最大
	public const float defaultRotationV = 45f;		// 既定の仰角
	public const float defaultFovY = 30f;			// 既定の画角

	public float endFovY = defaultFovY;				// 画角の目標
	public Vector3 DragEndPos = Vector3.zero;		// 注視点の目標
	public Vector3 lookPositionEnd = Vector3.zero;	// 編集モードで見ていた位置
	public bool IsEnableMove = true;				// ドラッグで動かせるか
	public bool IsEnableZoom = true;				// ピンチで寄れるか

	public Polar GetCurrentModePolar()
	{
		return endPolar;
	}

	public void SetRotateH(float h)
	{
		endPolar.h = h;
		Apply();
	}

	public void SetDistance(float d)
	{
		endPolar.d = Mathf.Min(d, kMaxDistance);
		Apply();
	}

	/// <summary>
	/// 既定の距離・角度・画角に戻す.
	/// </summary>
	public void SetDefault()
	{
		endPolar.d = defaultDistance;
		endPolar.h = defaultRotationH;
		endPolar.v = defaultRotationV;
		endFovY = defaultFovY;
		Apply();
	}

	/// <summary>
	/// 編集モード: 指定した位置を見下ろす.
	/// </summary>
	public void SetupEditMode(Vector3 position)
	{
		TargetCharacter = null;
		IsEnableMove = true;
		IsEnableZoom = true;
		DragEndPos = position;
		lookPositionEnd = position;
		Apply();
	}

	/// <summary>
	/// 散歩モード: 自キャラを追う.
	/// </summary>
	public void SetupWalkMode(Character chara)
	{
		TargetCharacter = chara;
		IsEnableMove = false;
		DragEndPos = chara.transform.position;
		Apply();
	}

	/// <summary>
	/// 建設完了演出: 建物に寄る. 編集モードで見ていた位置は lookPositionEnd に残る.
	/// </summary>
	public void SetupCompleteMode(Building target)
	{
		IsEnableMove = false;
		IsEnableZoom = false;
		DragEndPos = target.transform.position;
		Apply();
	}

	/// <summary>
	/// 目標の極座標と注視点にカメラを置く.
	/// </summary>
	public void Apply()
	{
		Vector3 look = (TargetCharacter != null) ? TargetCharacter.transform.position : DragEndPos;
		Quaternion rot = Quaternion.Euler(endPolar.v, endPolar.h, 0f);
		transform.position = look + rot * (Vector3.back * endPolar.d);
		transform.LookAt(look);
		if (camera != null)
		{
			camera.fieldOfView = endFovY;
		}
	}
}
