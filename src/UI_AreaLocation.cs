/*
 * Shows one location marker on the area map, drawn as a texture when one is given and as a sprite
 * icon otherwise, with a status badge, an optional lock icon and a tutorial finger. Open stores
 * the location and status, picks the mode, adjusts depths and position, and picks the badge and
 * icon sprite names from status, secrecy and saved difficulty. The New badge pulse and the base
 * scale pulse loop through iTween oncomplete callbacks that start the next cycle until stopped by
 * name. Presses from the button or from trigger go to the callback given to Open.
 */
using System.Collections.Generic;
using UnityEngine;

public class UI_AreaLocation : MonoBehaviour
{
    [SerializeField]
    private UISprite m_UISprite;

    [SerializeField]
    private UITexture m_UITexture;

    [SerializeField]
    private UISprite m_SpriteMarkSprite;

    [SerializeField]
    private UISprite m_SpriteMarkTexture;

    [SerializeField]
    private UISpriteAnimation m_SpriteMarkSpriteShine;

    [SerializeField]
    private UISpriteAnimation m_SpriteMarkTextureShine;

    [SerializeField]
    private CameraDistanceScale m_CameraDistanceScale;

    [SerializeField]
    private UISprite m_SpriteLockIcon;

    [SerializeField]
    private List<BillBoard> m_BillBoards = new List<BillBoard>();

    public LocationModel.Param m_Location;

    [SerializeField]
    private UISprite lockIcon;

    private QuestModel.Param.Status m_Status;

    private bool m_IsSecret;

    private bool m_IsTextureMode;

    [SerializeField]
    private bool m_IsEventIcon;
    public bool IsEventLocation
    {
        get
        {
            return m_IsEventIcon;
        }
    }

    /// <summary>
    /// Receives this marker on each press; when null, presses do nothing.
    /// </summary>
    private System.Action<UI_AreaLocation> m_OnButton;

    private GameObject m_FingerObj;

    [HideInInspector]
    public bool isLock;

    public float m_iconScale;

    /// <summary>
    /// Restarts the New badge pulse each time the object becomes active.
    /// </summary>
    void OnEnable()
    {
        NewAnimation();
    }

    public void Open(
        LocationModel.Param location,
        QuestModel.Param.Status status,
        bool isCompletedAndSubMissionComplete,
        bool isSecret,
        Texture2D tex,
        Camera cam,
        float iconScale,
        System.Action<UI_AreaLocation> onButton = null,
        UI_Area.MapInfo mapinfo = null)
    {
        m_iconScale = iconScale;

        m_OnButton = onButton;
        m_Location = location;

        m_Status = status;
        m_IsSecret = isSecret;

        m_IsTextureMode = tex != null;
        m_UITexture.mainTexture = tex;
        // A non-negative iconDepth moves the texture to that depth and keeps the badge and lock
        // sprites at their old offsets above it; e.g. texture 10, badge 12, lock 13 with iconDepth
        // 50 gives 50, 52 and 53.
        if(location != null && location.iconDepth >= 0)
        {
            int texDepth = m_SpriteMarkTexture.depth - m_UITexture.depth;
            int lockDepth = m_SpriteLockIcon.depth - m_UITexture.depth;

            m_UITexture.depth = location.iconDepth;
            m_SpriteMarkTexture.depth = location.iconDepth + texDepth;
            m_SpriteLockIcon.depth = location.iconDepth + lockDepth;
        }

        m_UITexture.gameObject.SetActive(m_IsTextureMode);
        m_UISprite.gameObject.SetActive(!m_IsTextureMode);

        // Xmas-area maps get no camera for distance scaling, while the billboards below still
        // receive cam.
        m_CameraDistanceScale.m_Camera = (mapinfo != null && mapinfo.IsXmasArea) ? null : cam;    // デフォルトスケール設定
        foreach (BillBoard bill in m_BillBoards)
        {
            bill.m_Camera = cam;                    // BillBoardスプライトカメラ設定
        }

        // Texture markers are lowered by half their height; e.g. a texture 128 tall moves the
        // marker down 64.
        if (m_IsTextureMode)
        {
            Vector3 pos = transform.localPosition;
            pos.y -= m_UITexture.localSize.y / 2;
            transform.localPosition = pos;
        }

        // Lock hides every badge, Normal shows one only for secret locations, and New and both
        // cleared states show one; the sprite or texture badge is chosen to match the mode.
        switch (m_Status)
        {
            case QuestModel.Param.Status.Lock:
                m_SpriteMarkSprite.gameObject.SetActive(false);
                m_SpriteMarkSpriteShine.gameObject.SetActive(false);
                m_SpriteMarkTexture.gameObject.SetActive(false);
                m_SpriteMarkTextureShine.gameObject.SetActive(false);
                break;
            case QuestModel.Param.Status.Normal:
                m_SpriteMarkSprite.gameObject.SetActive(m_IsSecret && !m_IsTextureMode);
                m_SpriteMarkSpriteShine.gameObject.SetActive(m_IsSecret && !m_IsTextureMode);
                m_SpriteMarkTexture.gameObject.SetActive(m_IsSecret && m_IsTextureMode);
                m_SpriteMarkTextureShine.gameObject.SetActive(m_IsSecret && m_IsTextureMode);
                break;
            case QuestModel.Param.Status.New:
            case QuestModel.Param.Status.ClearedHalfway:
            case QuestModel.Param.Status.ClearedComplete:
                m_SpriteMarkSprite.gameObject.SetActive(!m_IsTextureMode);
                m_SpriteMarkSpriteShine.gameObject.SetActive(!m_IsTextureMode);
                m_SpriteMarkTexture.gameObject.SetActive(m_IsTextureMode);
                m_SpriteMarkTextureShine.gameObject.SetActive(m_IsTextureMode);
                break;
        }

        // markSprite is the texture badge itself, so both badges get the same sprite name.
        UISprite markSprite = m_SpriteMarkTexture;
        // ClearedComplete gives txt_complete when the sub-missions are also done and txt_cleared
        // otherwise; ClearedHalfway gives txt_cleared_question; any other status gives txt_secret
        // or txt_new.
        string spriteName = (m_Status == QuestModel.Param.Status.ClearedComplete) ? (isCompletedAndSubMissionComplete ? "txt_complete" : "txt_cleared") : ((m_Status == QuestModel.Param.Status.ClearedHalfway) ? "txt_cleared_question" : (m_IsSecret ? "txt_secret" : "txt_new"));
        m_SpriteMarkSprite.spriteName = spriteName;
        markSprite.spriteName = spriteName;

        // Each badge is sized to its sprite's pixel size and then halved with integer division;
        // e.g. 96 by 41 becomes 48 by 20.
        m_SpriteMarkSprite.MakePixelPerfect();
        m_SpriteMarkSprite.width /= 2;
        m_SpriteMarkSprite.height /= 2;
        m_SpriteMarkTexture.MakePixelPerfect();
        m_SpriteMarkTexture.width /= 2;
        m_SpriteMarkTexture.height /= 2;

        if (!m_IsTextureMode)
        {
            // Both cleared statuses share the cleared icon. On Hard or Nightmare a suffix selects
            // the variant sprite and the size is fixed at 48 by 48, while Normal keeps the base
            // name and size.
            m_UISprite.spriteName = (m_Status == QuestModel.Param.Status.ClearedComplete) ? "icn_questsign_cleared" : ((m_Status == QuestModel.Param.Status.ClearedHalfway) ? "icn_questsign_cleared" : (m_IsSecret ? "icn_questsign_secret" : "icn_questsign_new"));

            switch (Singleton<GlobalDataManager>.I.m_CommonSaveData.LastQuestDifficulty)
            {
                case AreaModel.Param.Difficulty.Normal:
                    break;
                case AreaModel.Param.Difficulty.Hard:
                    m_UISprite.spriteName += "_hard";
                    m_UISprite.width = 48;
                    m_UISprite.height = 48;
                    break;
                case AreaModel.Param.Difficulty.Nightmare:
                    m_UISprite.spriteName += "_nightmare";
                    m_UISprite.width = 48;
                    m_UISprite.height = 48;
                    break;
            }
        }

        //bpが足りない場合ロックアイコンを出す。
        if(m_Location != null && Singleton<GlobalDataManager>.I.m_Player.status.bpLevel < m_Location.lockBpLv)
        {
            isLock = true;
        }
        if (lockIcon != null)
        {
            lockIcon.gameObject.SetActive(isLock);
        }
        // Called again because OnEnable can run before m_Status is set, and its call then used the
        // old status.
        NewAnimation();
    }

    /// <summary>
    /// Switches both the sprite and the texture buttons and their colliders, whichever mode is
    /// active, so both objects need a collider and a UIButton.
    /// </summary>
    public void SetButtonEnable(bool enable)
    {
        UIButton tButton1 = m_UISprite.GetComponent<UIButton>();
        bool tInputEnable1 = enable;
        m_UISprite.collider.enabled = tInputEnable1;
        tButton1.isEnabled = tInputEnable1;

        UIButton tButton2 = m_UITexture.GetComponent<UIButton>();
        bool tInputEnable2 = enable;
        m_UITexture.collider.enabled = tInputEnable2;
        tButton2.isEnabled = tInputEnable2;
    }

    public void SetTutorialFingerEnable(bool enable)
    {
        if (m_FingerObj != null)
        {
            m_FingerObj.SetActive(enable);
        }
    }

    public void NewAnimation()
    {
        // Only the New status pulses, and the first cycle waits 1 second.
        if (m_Status == QuestModel.Param.Status.New)
        {
            NewAnimation(
                m_IsTextureMode ? m_SpriteMarkTexture.gameObject : m_SpriteMarkSprite.gameObject,
                m_IsTextureMode ? m_SpriteMarkTextureShine : m_SpriteMarkSpriteShine,
                1f
            );
        }
    }

    public void PlayAnimation()
    {
        PlayBaseAnimation(m_IsTextureMode ? m_UITexture.gameObject : m_UISprite.gameObject);
    }

    public void StopAnimation()
    {
        StopBaseAnimation(m_IsTextureMode ? m_UITexture.gameObject : m_UISprite.gameObject);
    }

    private void PlayBaseAnimation(GameObject obj)
    {
        // Stops any running pulse and resets the scale first, so repeated calls never stack
        // tweens.
        StopBaseAnimation(obj);
        Vector3 startScale = new Vector3(1.1f, 1.1f, 1f);

        System.Action nextPlay = () =>
        {
            System.Action __ = ()=> PlayBaseAnimation(obj);

            obj.transform.localScale = startScale;
            iTween.ScaleTo(obj,
                iTween.Hash(
                "name", "BaseAnimation",
                "scale", Vector3.one, "islocal", true,
                "time", 3f,
                "easetype", iTween.EaseType.linear,
                "oncomplete", __
                ));
        };

        // One cycle grows the marker to 1.1 over 3 seconds, shrinks it back to 1 over 3 seconds,
        // then calls PlayBaseAnimation again, repeating every 6 seconds until StopBaseAnimation.
        iTween.ScaleTo(obj,
            iTween.Hash(
            "name", "BaseAnimation",
            "scale", startScale, "islocal", true,
            "time", 3f,
            "easetype", iTween.EaseType.linear,
            "oncomplete", nextPlay
            ));
    }

    private void StopBaseAnimation(GameObject obj)
    {
        iTween.StopByName(obj, "BaseAnimation");
        obj.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// Each cycle waits delay seconds, snaps to a squashed 1.25 by 0.5 scale in 0.01 seconds,
    /// springs back to 1 over 0.75 seconds with an elastic ease, then calls itself with a 1.75
    /// second delay; after the first cycle the pulse repeats about every 2.51 seconds.
    /// </summary>
    public void NewAnimation(GameObject obj, UISpriteAnimation spriteAnimation, float delay)
    {
        // Restarts the shine animation with each cycle so it stays in step with the squash.
        spriteAnimation.Reset();

        // Stopping by name first keeps repeated calls from running two loops at once.
        iTween.StopByName(obj, "NewAnimation");
        Vector3 startScale = new Vector3(1.25f, 0.5f, 1f);
        System.Action nextPlay = () =>
        {
            System.Action __ = () => NewAnimation(obj, spriteAnimation, 1.75f);

            obj.transform.localScale = startScale;
            iTween.ScaleTo(obj,
                iTween.Hash(
                "name", "NewAnimation",
                "scale", Vector3.one, "islocal", true,
                "time", 0.75f,
                "easetype", iTween.EaseType.easeOutElastic,
                "oncomplete", __
                ));
        };

        iTween.ScaleTo(obj,
            iTween.Hash(
            "name", "NewAnimation",
            "scale", startScale, "islocal", true,
            "time", 0.01f,
            "delay", delay,
            "oncomplete", nextPlay
            ));
    }

    /// <summary>
    /// Creates the finger once and returns the same object on later calls; a texture marker offsets
    /// it 64 units up, and a sprite marker uses no offset.
    /// </summary>
    public GameObject CreateTutorialFinger(GameObject parent, int depth)
    {
        if (m_FingerObj == null)
        {
            m_FingerObj = Instantiate(Resources.Load("UI/Prefabs/UI_Finger")) as GameObject;
            m_FingerObj.transform.parent = parent.transform;
            m_FingerObj.transform.localScale = Vector3.one;
            UI_Finger uiFinger = m_FingerObj.GetComponent<UI_Finger>();
            uiFinger.m_ConstTarget = gameObject;
            uiFinger.m_ConstOffset = m_IsTextureMode ? Vector3.up * 64f : Vector3.zero;
            uiFinger.m_IsAutoDestroy = true;
            uiFinger.Depth = depth;
        }
        return m_FingerObj;
    }

    /// <summary>
    /// The pressed object is ignored; the callback always receives this marker.
    /// </summary>
    void OnButton(GameObject buttonObj)
    {
        if (m_OnButton != null)
        {
            m_OnButton(this);
        }
    }

    /// <summary>
    /// Lets other code press the marker; behaves the same as OnButton.
    /// </summary>
    public void trigger()
    {
        if (m_OnButton != null)
        {
            m_OnButton(this);
        }
    }
}
