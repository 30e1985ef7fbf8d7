/*
 * Keeps a pointer sprite over a target that may be drawn by another camera. Each frame it finds,
 * once, the first cameras whose culling masks include the target's layer and its own layer, then
 * projects the target's position to the screen and back into the world through its own camera.
 * With no target it destroys itself or does nothing.
 */
using UnityEngine;

public class UI_Finger : MonoBehaviour 
{
    public bool m_IsAutoDestroy = false;    //!< 追従先がなくなったら自動的にインスタンス破棄するか

	[SerializeField] private GameObject           m_FingerTweenTarget;		//!< 指ターゲット
    [SerializeField] private UISprite             m_SpriteFinger;           //!< 指スプライト

    public GameObject	m_ConstTarget = null;       //!< 追従対象
    public Vector3      m_ConstOffset = Vector3.zero;   //!< 追従オフセット y↑ z↑
    public Vector3      m_ConstPrevOffset = Vector3.zero;   //!< 追従オフセット y↑ z↑
    public Camera       m_ConstTargetCamera = null; //!< 追従対象用カメラ
    public Camera       m_MyCamera = null;          //!< 自分のカメラ


    /// <summary>
    /// Forwards to the sprite depth, which orders drawing among widgets.
    /// </summary>
    public int Depth
    {
        get { return m_SpriteFinger.depth; }
        set { m_SpriteFinger.depth = value; }
    }

    void OnEnable()
    {
    }

	void Start () 
	{
		// Taking the parent's layer before the first update lets the camera search find the camera
		// that draws this UI.
		if(this.transform.parent != null)
		{
			this.gameObject.layer = this.transform.parent.gameObject.layer;
		}
        this.UpdateCconstraint();
	}
	
	void Update () 
	{
        this.UpdateCconstraint();
	}


    /// <summary>
    /// 追従のコンストレイント.
    /// </summary>
    void UpdateCconstraint()
    {
        if (m_ConstTarget == null)
        {
            if (m_IsAutoDestroy) { Destroy(this.gameObject); }

            return;
        }

        // カメラを探します.
        if (m_ConstTargetCamera == null ||
            m_MyCamera == null)
        {
            // The search runs only while a camera is missing; once both are found they are kept.
            Camera[] cams = FindObjectsOfType<Camera>();

            if (cams != null && cams.Length > 0)
            {
                foreach (Camera c in cams)
                {
                    // ターゲットのレイヤーと一致するか
                    if (m_ConstTargetCamera == null && (c.cullingMask & (1 << m_ConstTarget.gameObject.layer)) != 0)
                    {
                        m_ConstTargetCamera = c;
                    }

                    // 自分のレイヤーと一致するか
                    if (m_MyCamera == null && (c.cullingMask & (1 << this.gameObject.layer)) != 0)
                    {
                        m_MyCamera = c;
                    }
                }
            }
        }

        // Without both cameras the position is left unchanged this frame.
        if (m_ConstTargetCamera == null ||
            m_MyCamera == null)
        {
            return;
        }

        // The position is now effectively controlled by the script,
        // so it will no longer animate.
        Vector3 to = m_ConstTargetCamera.WorldToScreenPoint((m_ConstTarget.transform.position + m_ConstPrevOffset));
        // m_ConstOffset is added in screen space, so x and y are pixels and z changes the distance
        // from the camera; (0, 40, 0) puts the finger 40 pixels above the target, while
        // m_ConstPrevOffset shifts the target in world units before projecting.
        this.transform.position = (m_MyCamera.ScreenToWorldPoint(to + m_ConstOffset));
    }
}
