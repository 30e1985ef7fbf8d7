/*
 * Slides an emotion picker panel between a closed local position and an open x position using
 * iTween, and turns the menu button half a turn as it goes. A click on the menu button calls Open
 * or Close unless a move is still in progress. The iTween oncomplete messages OnCompleteOpen and
 * OnCompleteClose then set isOpen, clear isMoving and snap the button to its final angle. Clicking
 * an emotion button passes its type to EmotionCallBack and may close the panel. SetupPosition
 * mirrors the layout for the left or right side and resets both flags.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UI_EmotionMenu : MonoBehaviour
{
    /// <summary>
    /// Tween names; OnClickEmotion checks the running tween's _name against the open name to tell
    /// an opening move from a closing one.
    /// </summary>
    private static readonly String ITOpenEmotion  = "OpenEmotion";
    private static readonly String ITCloseEmotion = "CloseEmotion";
    [HideInInspector] public UI_InGame                                       inGameUI;
    [SerializeField]  protected GameObject                                   menuButton;
    [SerializeField]  protected GameObject                                   menuIcon;
    [SerializeField]  protected GameObject                                   bg;
    [SerializeField]  protected List<GameObject>                             buttons;
    /// <summary>
    /// Open target x. It is 640 until SetupPosition sets it to 425 on the left or -425 on the
    /// right.
    /// </summary>
    protected           Int32        endX             = 640;
    public              Action<Refer.EmotionType> EmotionCallBack;

    /// <summary>
    /// Closed target x. Start captures it from the scene placement, and SetupPosition overwrites
    /// it.
    /// </summary>
    protected   Vector3 basePosition;
    public      Boolean isAutoClose = true;
    private     Boolean isOpen;
    /// <summary>
    /// True from Open or Close until the matching oncomplete handler runs. While it is true, menu
    /// button clicks are ignored.
    /// </summary>
    private     Boolean isMoving;

    //exsprite
    [SerializeField]  protected exSprite menuButtonSprite;
    [SerializeField]  protected exSpriteBorder bgSpriteBorder;
    [SerializeField]  private   BoxCollider   bgCollider;
    /// <summary>
    /// Set in Awake when a menu button sprite is assigned. SetupPosition then mirrors through
    /// sprite scale instead of transform scale.
    /// </summary>
    private           Boolean          useEx2d;

    private void Awake()
    {
        if (this.menuButtonSprite != null)
        {
            this.useEx2d = true;

            // With ex2d, mirroring goes through sprite scale, so the transform scales start at
            // one.
            this.bg.transform.localScale = Vector3.one;
            this.menuButton.transform.localScale = Vector3.one;
        }
    }

    private void Start()
    {
        this.basePosition = this.transform.localPosition;
    }

    private void Update()
    {
        if (this.menuIcon != null)
        {
            // Counters the button's rotation each frame so the icon stays upright in world space.
            this.menuIcon.transform.rotation = Quaternion.identity;
        }
    }

    private void OnClickMenuButton()
    {
        if (this.isMoving)
            return;

        if (this.isOpen)
        {
            this.Close();
        }
        else
        {
            this.Open();
        }
    }

    public Action m_OnPreOpen;

    private void Open()
    {
        if (this.m_OnPreOpen != null)
            this.m_OnPreOpen();

        // Cancels any tween already on the panel so the new MoveTo does not compete with it.
        iTween.Stop(this.gameObject);
        iTween.MoveTo(this.gameObject, iTween.Hash("name", ITOpenEmotion, "x", endX, "islocal", true, "time", 0.25f, "easetype", iTween.EaseType.easeOutQuad, "oncomplete", "OnCompleteOpen"));

        if (this.menuButton != null)
        {
            // The button is only turned when it sits at z 0. Adding -180 then takes it to the 180
            // orientation that OnCompleteOpen snaps to.
            if (Math.Abs(this.menuButton.transform.eulerAngles.z) == 0)
            {
                String easeType = iTween.EaseType.easeOutQuad.ToString();
                iTween.RotateAdd(this.menuButton.gameObject, iTween.Hash("z", -180f, "islocal", true, "time", 0.25f, "easetype", easeType));
            }
        }

        this.isMoving = true;
    }

    public Action m_OnPostClose;

    public void Close()
    {
        iTween.Stop(this.gameObject);
        iTween.MoveTo(this.gameObject, iTween.Hash("name", ITCloseEmotion, "x", this.basePosition.x, "islocal", true, "time", 0.25f, "easetype", iTween.EaseType.easeOutQuad, "oncomplete", "OnCompleteClose"));

        if (this.menuButton != null)
        {
            // Snapping to 180 before adding -180 makes the closing turn end at exactly 0, even if
            // the open turn was cut short.
            if (Math.Abs(this.menuButton.transform.eulerAngles.z) != 0)
            {
                this.menuButton.transform.localRotation = Quaternion.Euler(0, 0, 180);
                String easeType = iTween.EaseType.easeOutQuad.ToString();
                iTween.RotateAdd(this.menuButton.gameObject, iTween.Hash("z", -180f, "islocal", true, "time", 0.25f, "easetype", easeType));
            }
        }

        this.isMoving = true;
    }

    /// <summary>
    /// After 0.25 s the panel reaches endX. The button's rotate tween is stopped, and the button is
    /// set to exactly 180 so no leftover angle remains.
    /// </summary>
    private void OnCompleteOpen()
    {
        if (this.menuButton != null)
        {
            this.isOpen = true;
            this.isMoving = false;
            iTween.Stop(this.menuButton);
            this.menuButton.transform.localRotation = Quaternion.Euler(0, 0, 180);
        }
    }

    private void OnCompleteClose()
    {
        if (this.menuButton != null)
        {
            this.isOpen = false;
            this.isMoving = false;
            iTween.Stop(this.menuButton);
            this.menuButton.transform.localRotation = Quaternion.identity;
        }

        // Runs after every completed close, whether or not a menu button exists.
        if (this.m_OnPostClose != null)
            this.m_OnPostClose();
    }

    private void OnClickEmotion(GameObject clickedButton)
    {
        // The clicked object must carry a UI_EmotionButton for its emotion type to be read.
        UI_EmotionButton emotionButton = clickedButton.GetComponent<UI_EmotionButton>();
        if (this.EmotionCallBack != null)
        {
            this.EmotionCallBack(emotionButton.emotionType);
        }

        iTween it = this.gameObject.GetComponent<iTween>();
        if (this.isAutoClose == true)
        {
            // Closes when the panel has no iTween component, which means it is at rest, or when
            // the open tween is still running. A click during a closing move does not restart
            // Close.
            if (it == null || (it.isRunning && it._name == UI_EmotionMenu.ITOpenEmotion))
            {
                this.Close();
            }
        }
    }

    public void SetupPosition(Boolean isLeft)
    {
        if (isLeft)
        {
            // Left layout: closed at x 28 and opens to 425. The background is unflipped, and the
            // collider centre is moved to negative x.
            this.basePosition = new Vector3(28, 227f, -20f);
            this.transform.localPosition = this.basePosition;
            if (this.useEx2d)
            {
                this.bgSpriteBorder.scale = Vector2.one;
                this.bgCollider.center = new Vector3(-Mathf.Abs(this.bgCollider.center.x), this.bgCollider.center.y, this.bgCollider.center.z);
            }
            else
            {
                this.bg.transform.localScale = new Vector3(1f, 1f, 1f);
            }

            this.endX = 425;

            this.menuButton.transform.localPosition = new Vector3(27.5f, 156f, 0f);
            this.menuButton.transform.localScale = Vector3.one;
            if (this.useEx2d)
            {
                // The button sprite is flipped horizontally, and the icon is moved to the negative
                // x side to match.
                this.menuButtonSprite.scale = new Vector2(-1f, 1f);
                this.menuIcon.transform.localPosition = new Vector3(-Mathf.Abs(this.menuIcon.transform.localPosition.x), this.menuIcon.transform.localPosition.y,
                                                                    this.menuIcon.transform.localPosition.z);
            }
            else
            {
                this.menuButton.transform.localScale = new Vector3(-1f, 1f, 1f);
            }
            this.menuButton.transform.localRotation = Quaternion.Euler(0, 0, 0);

            // Six buttons in two columns of three rows (y 147, 5, -140). The list needs at least
            // six entries.
            this.buttons[0].transform.localPosition = new Vector3(-324.76f, 147f, -1f);
            this.buttons[1].transform.localPosition = new Vector3(-324.76f, 5f, -1f);
            this.buttons[2].transform.localPosition = new Vector3(-324.76f, -140f, -1f);

            this.buttons[3].transform.localPosition = new Vector3(-129.4f, 147f, -1f);
            this.buttons[4].transform.localPosition = new Vector3(-129.4f, 5f, -1f);
            this.buttons[5].transform.localPosition = new Vector3(-129.4f, -140f, -1f);
        }
        else
        {
            // Right layout mirrors the left: closed at x -13, opens to -425, and the background is
            // flipped through a -1 x scale.
            this.basePosition = new Vector3(-13f, 227f, -20f);
            this.transform.localPosition = this.basePosition;

            if (this.useEx2d)
            {
                this.bgSpriteBorder.scale = new Vector2(-1f, 1f);
                this.bgCollider.center = new Vector3(Mathf.Abs(this.bgCollider.center.x), this.bgCollider.center.y, this.bgCollider.center.z);
            }
            else
            {
                this.bg.transform.localScale = new Vector3(-1f, 1f, 1f);
            }

            this.endX = -425;
            this.menuButton.transform.localPosition = new Vector3(-27.5f, 156f, 0f);
            // This assignment replaces the one above, so the button ends at (-27.5, 0, -1).
            this.menuButton.transform.localPosition = new Vector3(-27.5f, 0, -1f);
            if (this.useEx2d)
            {
                this.menuButtonSprite.scale = new Vector2(1f, 1f);
                this.menuIcon.transform.localPosition = new Vector3(Mathf.Abs(this.menuIcon.transform.localPosition.x), this.menuIcon.transform.localPosition.y,
                                                                    this.menuIcon.transform.localPosition.z);
            }
            else
            {
                this.menuButton.transform.localScale = new Vector3(1f, 1f, 1f);
            }
            this.menuButton.transform.localRotation = Quaternion.Euler(0, 0, 0);

            // Columns sit at positive x, mirroring the left layout's negative columns.
            this.buttons[0].transform.localPosition = new Vector3(125.3852f, 147f, -1f);
            this.buttons[1].transform.localPosition = new Vector3(125.3852f, 5f, -1f);
            this.buttons[2].transform.localPosition = new Vector3(125.3852f, -140f, -1f);

            this.buttons[3].transform.localPosition = new Vector3(329.4995f, 147f, -1f);
            this.buttons[4].transform.localPosition = new Vector3(329.4995f, 5f, -1f);
            this.buttons[5].transform.localPosition = new Vector3(329.4995f, -140f, -1f);
        }

        // Flags are cleared so the next menu click starts an Open.
        this.isOpen = false;
        this.isMoving = false;
    }
}
