using UnityEngine;

/// <summary>
/// ミニマップ: targetPosition を中心に, フィールドの大きさ fieldSize を地図の大きさへ縮めて (zoom 倍)
/// samplingRotation だけ回して, キャラやゴールのカーソルを置く.
/// </summary>
public class MiniMap : MonoBehaviour
{
	public Vector2 fieldSize = new Vector2(100f, 100f);	// 地図に収めるフィールドの大きさ
	public float zoom = 1f;								// 拡大率
	public float samplingRotation = 0f;					// 地図の回転 (度)
	public Vector3 targetPosition = Vector3.zero;		// 地図の中心になる位置
	[SerializeField] private Vector2 size = new Vector2(200f, 200f);	// 地図の大きさ (UI)

	public Vector2 GetSize()
	{
		return size;
	}

	/// <summary>
	/// キャラのカーソルを地図から外す.
	/// </summary>
	public void RemoveCharacter(Character chara)
	{
		foreach (CharaPosCursor cursor in GetComponentsInChildren<CharaPosCursor>(true))
		{
			if (cursor.ParentCharacter == chara)
			{
				Destroy(cursor.gameObject);
			}
		}
	}
}
