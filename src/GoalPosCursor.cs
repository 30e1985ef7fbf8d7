/*
 * Minimap marker that points toward a warp box. parentMap and ParentWarp must be set before Update
 * runs. The warp's XZ offset from the map target is scaled to minimap units, rotated with the map
 * and pushed onto a ring. The sprite is turned so that its up axis points at the warp.
 */
using UnityEngine;

/// <summary>
/// ゴール位置カーソル
/// </summary>
public class GoalPosCursor : MonoBehaviour
{
    /// <summary>
    /// 親となっているミニマップ
    /// </summary>
    public MiniMap parentMap;

    public MiniMap ParentMap
    {
        get
        {
            return parentMap;
        }
        set
        {
            parentMap = value;
        }
    }

	TouchWarpBox parentWarp = null;
	public TouchWarpBox ParentWarp
	{
		get
		{
			return parentWarp;
		}
		set
		{
			parentWarp = value;
		}
	}

    exSprite spr;

    protected Renderer renderer;

    /// <summary>
    /// 開始時処理
    /// </summary>
    void Start()
    {
        spr = GetComponent<exSprite>();

        renderer = GetComponent<Renderer>();
    }

    /// <summary>
    /// 更新処理
    /// </summary>
    void Update()
    {
        // オブジェクトのアクティブ状態変更
        spr.enabled = parentWarp.gameObject.activeInHierarchy;
        if (!parentWarp.gameObject.activeInHierarchy)
            return;

        // 位置更新
        Vector3 diff = parentWarp.transform.position - parentMap.targetPosition;
        // World Z becomes minimap Y, so the offset is read on the ground plane.
        Vector3 pos = new Vector3( diff.x, diff.z ,0);

        // サイズ反映
        Vector2 valSize = parentMap.GetSize();
        // Converts field units to minimap pixels by map size over field size, times zoom.
        pos.x = pos.x * (valSize.x / parentMap.fieldSize.x * parentMap.zoom);
        pos.y = pos.y * (valSize.y / parentMap.fieldSize.y * parentMap.zoom);
        
        //回転
        pos = Quaternion.Euler(0, 0, parentMap.samplingRotation) * pos;

        // ミニマップ外は外周上にクランプ
        float d = valSize.x * 0.5f * 0.8f;   // 正方形前提で固定値で参照

        // Any non-zero offset, near or far, is set to length d, so only the direction is shown; a
        // zero offset leaves the previous placement.
        if( pos.sqrMagnitude > 0.0f )
        {
            //ミニマップ外なら、外にマーカー表示
            pos = pos.normalized * d;

            //上方向を軸に回転
            spr.transform.rotation = Quaternion.Euler(0, 0, Mathf.Rad2Deg * Mathf.Atan2(-pos.x, pos.y));

            //位置もキャップをかける
            spr.transform.localPosition = new Vector3(Mathf.Clamp(pos.x, -d, d), Mathf.Clamp(pos.y, -d, d), -5);
        }

		transform.localScale = Vector3.one;
    }


    /// <summary>
    /// 表示状態の設定
    /// </summary>
    public void SetVisible( bool isShow )
    {
        // Uses the renderer cached in Start, so calls made before Start have no effect.
        if (renderer != null)
            renderer.enabled = isShow;
    }
}
