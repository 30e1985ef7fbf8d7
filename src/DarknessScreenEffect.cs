/*
 * Cuts a hole of darkness around a character by placing five flat objects inside a UI panel: a
 * centre object scaled to the hole size and four strips that cover the rest of the panel on each
 * side. Start reads the panel size once. Update projects the owner's centre, and a point
 * sightDistance ahead of it, from the 3D camera into the 2D camera, measures the hole size from
 * them, and then fits the strips around the hole. OnUpdateDarkness changes the sight distance,
 * SetAlpha fades the material, and OnCompleteRemove destroys the object.
 */
using UnityEngine;

public class DarknessScreenEffect : MonoBehaviour {
	public UIPanel parentPanel;				// 暗闇演出を乗っける親になるパネル(UIパネル指定）

	public Character	owner;

	[SerializeField]
	private GameObject blackTop;
    [SerializeField]
    private GameObject blackBottom;
    [SerializeField]
    private GameObject blackLeft;
    [SerializeField]
    private GameObject blackRight;
    [SerializeField]
    private GameObject blackCenter;
    
	public float sightDistance	= 1.5f;		// キャラクターから見て視界の距離（この値で演出の穴の大きさ設定）	
	public float circleSize	    = 256.0f;	// 暗闇の穴部分を作っているオブジェクトの大きさ

    private float panelWidth = 600.0f;		// 暗闇演出を乗っける親パネルの横幅（UIパネル参照から値をもらうのでここで設定すると上書きされます）
    private float panelHeight = 800.0f;		// 暗闇演出を乗っける親パネルの縦幅（UIパネル参照から値をもらうのでここで設定すると上書きされます）

	//--------------------------------------------

	// 初期化
	void Start () {
		if ( parentPanel != null ) {
        	// The panel size is read only here, so a later change to the panel's width or height
        	// is not picked up.
        	panelWidth = parentPanel.width;
            panelHeight = parentPanel.height;			// 親パネルの大きさを取得		
		}
	}
	
	// 更新
	void Update () {
		// Without a panel nothing is laid out and the objects keep their last scale and position.
		if ( parentPanel == null ) {
			return;
		}

		// 親からの相対座標系
		Vector3 scrRelPos = Vector3.zero;


		// With no owner, scrRelPos stays at zero and circleSize keeps its inspector or last
		// computed value, so the hole sits at the panel centre.
		if ( owner != null ) {
	        Vector3 lineFrom    = owner.GetCenterPosition();      // 暗闇演出の穴の中心部分	
	        Vector3 lineTo      = owner.GetCenterPosition() + Vector3.forward * sightDistance;      // 暗闇演出の穴となる部分の右端座標
            
			// The world point goes to screen pixels through the 3D camera, then into the 2D
			// camera's world space.
			scrRelPos = Singleton<CameraManager>.I.root2D.ScreenToWorldPoint( Singleton<CameraManager>.I.root3D.WorldToScreenPoint( lineFrom ) );
	        // The centre is scaled by half the panel size while the edge point below is scaled by
	        // the full size, so the centre is brought to the full scale when measuring.
	        scrRelPos.x *= (panelWidth  / 2.0f);
	        scrRelPos.y *= (panelHeight / 2.0f);
	
	        Vector3 linePoint2  = Singleton<CameraManager>.I.root2D.ScreenToWorldPoint( Singleton<CameraManager>.I.root3D.WorldToScreenPoint( lineTo ) );
	        linePoint2.x *= panelWidth;
	        linePoint2.y *= panelHeight;
	        linePoint2.z  = scrRelPos.z;
			
	        circleSize = Vector3.Distance( new Vector3( scrRelPos.x * 2.0f, scrRelPos.y * 2.0f, scrRelPos.z ), linePoint2 );			// キャラクターのスクロール座標から上部の位置までの距離
		}

        // 整数丸めだけしてるのは、安定するので
        blackCenter.transform.localScale    = new Vector3( (int)(circleSize * 1.05f), (int)(circleSize * 1.05f), blackCenter.transform.localScale.z );
        blackCenter.transform.localPosition = new Vector3( scrRelPos.x, scrRelPos.y, 0 ); 

        // Worked example with panelHeight 800, circleSize 256 and the hole centred: topHeight is
        // (800 - 256) / 2 = 272, and the strip's centre is 400 - 272 + 136 = 264, so it spans 128
        // to 400, from the hole's top edge to the panel's top. Moving the hole up shrinks the
        // strip by the same amount.
        float topHeight = (panelHeight - circleSize) / 2.0f - scrRelPos.y;
        // The width is the panel width plus 2 units.
        blackTop.transform.localScale       = new Vector3( (int)panelWidth + 2,  (int)topHeight, blackTop.transform.localScale.z );
        blackTop.transform.localPosition    = new Vector3( 0,                   panelHeight / 2.0f - topHeight + topHeight / 2.0f, 0 );

        float bottomHeight = (panelHeight - circleSize) / 2.0f + scrRelPos.y;
        blackBottom.transform.localScale    = new Vector3( (int)panelWidth + 2,  (int)bottomHeight, blackBottom.transform.localScale.z );
        blackBottom.transform.localPosition = new Vector3( 0,                   -(panelHeight / 2.0f - bottomHeight + bottomHeight / 2.0f), 0 ); 

        float leftWidth = (panelWidth - circleSize) / 2.0f + scrRelPos.x;
        // Here the x scale takes the panel height and the y scale takes the strip width, the
        // reverse of the top and bottom strips.
        blackLeft.transform.localScale      = new Vector3( (int)panelHeight,    (int)leftWidth + 2,  blackLeft.transform.localScale.z );
        blackLeft.transform.localPosition   = new Vector3( -(panelWidth / 2.0f - leftWidth + leftWidth / 2.0f), 0, 0 );

        float rightWidth = (panelWidth - circleSize) / 2.0f - scrRelPos.x;
        blackRight.transform.localScale     = new Vector3( (int)panelHeight,    (int)rightWidth + 2, blackRight.transform.localScale.z );
        blackRight.transform.localPosition  = new Vector3( panelWidth / 2.0f - rightWidth + rightWidth / 2.0f, 0, 0 );
    }

    // レンダラに対してAlphaを設定する
    public void SetAlpha(float alpha)
    {
        // sharedMaterial changes the material asset, so every renderer that uses it takes the new
        // alpha, not only these two objects.
        Color colTop = blackTop.renderer.sharedMaterial.color;
        colTop.a = alpha;
        blackTop.renderer.sharedMaterial.color = colTop;

        Color colCenter = blackCenter.renderer.sharedMaterial.color;
        colCenter.a = alpha;
        blackCenter.renderer.sharedMaterial.color = colCenter;
    }

	// 暗闇状態に遷移したら毎フレーム呼ばれるメソッド（ステータス受信）
    private void OnUpdateDarkness(float value)
    {
		// This only changes the hole size while an owner is set, because circleSize is recomputed
		// from sightDistance only in that branch.
		sightDistance = value;
	}

    private void OnCompleteRemove()
    {
        // This destroys the whole GameObject, including the five darkness objects if they are its
        // children.
        Destroy(this.gameObject);
    }
}
