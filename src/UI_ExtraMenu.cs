/*
 * Drives an expandable icon menu. Open fills a list of MenuIconData entries, each pairing a
 * texture name with a click action and with delegates for enabled state, badge count, alert and
 * sweep. The first expand, through ExpandExtraMenu or OnButton, creates one icon object per entry
 * in a five-wide grid, and later expands only refresh them. Update polls every delegate each frame
 * to drive the icon badges, the menu badge and the tutorial finger pointers, while Gesture touch
 * events close the menu when a press and its release both fall outside the cover collider's screen
 * rectangle. Icon click handlers close the menu and open scenes, dialogs or panels that load data
 * over the network.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class UI_ExtraMenu : UIController
{
    //============================================
    // [SerializeField] properties
    [SerializeField] private UnityEngine.GameObject m_CoverCollider = null;

    [SerializeField] private UnityEngine.GameObject m_ExpandButton = null;

    [SerializeField] private UnityEngine.GameObject m_ShrinkButton = null;

    /// <summary>
    /// m_IconPanel is the object placed at either m_ShrinkPositionObj's or m_ExpandTargetObject's
    /// world position, and m_PanelIconList is the parent that new icon objects are attached to.
    /// </summary>
    [SerializeField] private UnityEngine.GameObject m_IconPanel = null;

    [SerializeField] private UIPanel m_PanelIconList = null;

    [SerializeField] private UnityEngine.GameObject m_ExpandTargetObject = null; 

    [SerializeField] private UnityEngine.GameObject m_ShrinkPositionObj = null;

    /// <summary>
    /// Only the local x of this object is read; InitializeIcons copies it into m_ItemPosOffset.x
    /// each time it runs, so moving it shifts the whole grid sideways.
    /// </summary>
    [SerializeField] private UnityEngine.GameObject m_PositionReference = null; 

    /// <summary>
    /// Turned on whenever any entry reports a badge count above zero or an alert, and checked every
    /// frame in Update.
    /// </summary>
    [SerializeField] private UIController.UIBadge m_BadgeMenu;

    //============================================
    // local property
    private bool m_ExtraMenuExpanded = false;

    /// <summary>
    /// When EaseMenuMotion finds this true on entry, it snaps the panel straight to its target and
    /// clears the flag.
    /// </summary>
    private bool m_ExtraMenuMoving = false;

    /// <summary>
    /// Icons per grid row: an icon's row is index / 5 and its sideways step is index % 5 - 2, so
    /// steps run from -2 to 2 and each row is centred on m_ItemPosOffset.
    /// </summary>
    private int m_ItemColNum = 5;

    /// <summary>
    /// Base local position of the grid centre; y stays 58, while x is replaced from
    /// m_PositionReference whenever the icons are built.
    /// </summary>
    private Vector3 m_ItemPosOffset = new Vector3(0f, 58f, 0f);

    /// <summary>
    /// Spacing between neighbours in a row; step -2 puts an icon 260 units left of the centre.
    /// </summary>
    private Vector3 m_ItemPosMarginX = Vector3.right * 130f;

    /// <summary>
    /// Drop per row, so for index 7 (row 1, step 0) the local position is offset + (0, -118, 0).
    /// </summary>
    private Vector3 m_ItemPosMarginY = Vector3.down * 118f;

    /// <summary>
    /// Icon objects in the same order as m_ListIconsData, except that the chat entry is left out
    /// while chat is off, so list and data indices can differ by one after that entry.
    /// </summary>
    protected List<UI_ExtraMenuIcon> m_ListIcons = new List<UI_ExtraMenuIcon>();

    /// <summary>
    /// Rebuilt in a fixed order by UpdateExtraMenuIcons and holds every entry, including any left
    /// out of the grid.
    /// </summary>
    protected List<MenuIconData> m_ListIconsData = new List<MenuIconData>();

    /// <summary>
    /// Recorded by OnFinishedDisplayPanel; EaseMenuMotion returns early when collapsing if this
    /// equals the shrink position, because the panel is already there.
    /// </summary>
    private Vector3 m_PrevPanelPosition = Vector3.zero;

    /// <summary>
    /// Stays false until the first expand builds the icons; until then Update holds the panel at
    /// the shrink position, and UpdateExtraMenuIcons rebuilds icons only once this is true.
    /// </summary>
    private bool m_ExtraMenuInitialized = false;

    /// <summary>
    /// Black market panel created by OnClickBlackMarketIcon and cleared by OnCloseBlackMarket.
    /// </summary>
    private UI_BlackMarket m_BlackMarketTab = null;

    /// <summary>
    /// Top and bottom menu visibility as it was before the black market opened; OnCloseBlackMarket
    /// uses both values to put the menus back.
    /// </summary>
    private bool m_OriginTopMenuState;

    private bool m_OriginBottomMenuState;

    /// <summary>
    /// Finger pointer on the expand button, shown during the extra-menu tutorial while the menu is
    /// collapsed.
    /// </summary>
    private UnityEngine.GameObject m_OuterFingerObject = null;

    /// <summary>
    /// Finger pointer on one menu icon, shown during the extra-menu tutorial while the menu is
    /// expanded.
    /// </summary>
    private UnityEngine.GameObject m_InnerFingerObject = null;

    /// <summary>
    /// Looked up from UIManager's system GUI camera the first time a touch handler needs it.
    /// </summary>
    private Camera m_GUICamera = null;

    /// <summary>
    /// Set by OnTouchDown when a press lands outside the cover rectangle while the menu is
    /// expanded; OnTouchUp reads it and then clears it on every release, so closing needs both the
    /// press and the release outside.
    /// </summary>
    private bool m_TouchOutside = false;

    /// <summary>
    /// One-shot guard: while it is set and the menu is expanded, the next non-forced HideExtraMenu
    /// only clears it.
    /// </summary>
    private bool m_ResistTouchClose = false;

    private DebrisMasterData m_MasterData;
    /// <summary>
    /// Fetches DebrisMasterData.I on the first read and returns the cached reference afterwards.
    /// </summary>
    private DebrisMasterData MasterData {
      get{
        if(m_MasterData == null){
          m_MasterData = DebrisMasterData.I;
        }
        return m_MasterData;
      }
    }
    /// <summary>
    /// One menu entry. The constructor fills omitted delegates with defaults: enabled returns true,
    /// badge count returns 0 and alert returns false. The sweep delegate always starts as false and
    /// can only be replaced through SetDispAlertSweep.
    /// </summary>
    public class MenuIconData
    {
        public string iconUseTex;
        public System.Action OnClickIconCallBack;
        public System.Func<bool> checkIconFunc;
        public System.Func<int> iconDispNum;
        public System.Func<bool> iconDispAlert;
        public System.Func<bool> iconDispAlertSweep;


        public MenuIconData(string texName, System.Action callBack,
            System.Func<bool> checkFunc = null, System.Func<int> dispNum = null, System.Func<bool> dispAlert = null)
        {
            this.iconUseTex = texName;
            this.OnClickIconCallBack = callBack;
            if (checkFunc != null) {
              this.checkIconFunc = checkFunc;
            } else {
              this.checkIconFunc = AlwaysCheckEnabled;
            }

            if (dispNum != null) {
              this.iconDispNum = dispNum;
            } else {
              this.iconDispNum = AlwaysDispZero;
            }

            if (dispAlert != null) {
              this.iconDispAlert = dispAlert;
            } else {
              this.iconDispAlert = AlwaysCheckDisabled;
            }
            this.iconDispAlertSweep = AlwaysCheckDisabled;
        }

        public bool AlwaysCheckDisabled() {
            return false;
        }

        public bool AlwaysCheckEnabled() {
            return true;
        }
        public int AlwaysDispZero() {
            return 0;
        }
        /// <summary>
        /// The only way to set the sweep delegate, because the constructor takes no parameter for
        /// it; the growth-foundation entry uses it.
        /// </summary>
        public void SetDispAlertSweep(System.Func<bool> dispAlertSweep){                
            this.iconDispAlertSweep = dispAlertSweep;
        }
				
    }// End of MenuIconData

    /// <summary>
    /// Removes the handlers added in Awake, so the static Gesture events stop calling into a
    /// destroyed menu.
    /// </summary>
    public void OnDestroy() {
        Gesture.onTouchUpE -= OnTouchUp;
        Gesture.onTouchDownE -= OnTouchDown;
    }

    /// <summary>
    /// Calls every entry's delegates each frame for the menu badge, the finger pointers and the
    /// built icons, so any side effects inside them, such as the saved timers being reset in the
    /// alert checks, also run every frame.
    /// </summary>
    private void Update()
    {
        if (m_BadgeMenu != null) m_BadgeMenu.SetBadgeVisible(GetExistVisibleBadge());
        DisplayGuideArrow();

        // Before the first expand the panel is held at the shrink position every frame, whatever
        // else has moved it.
        if (!m_ExtraMenuInitialized && m_IconPanel != null)
        {
            if (!m_IconPanel.transform.position.Equals(m_ShrinkPositionObj.transform.position))
            {
                m_IconPanel.transform.position = m_ShrinkPositionObj.transform.position;
            }
        }

        RefreshIconDisplay();
    }

    /// <summary>
    /// Returns the end the panel leaves from: the shrink position when expanding, and the expand
    /// target when collapsing, falling back to the shrink position if no target is set.
    /// </summary>
    private Vector3 GetPanelStartPosition()
    {
        Vector3 movePosition = m_ShrinkPositionObj.transform.position;
        if (m_ExtraMenuExpanded)
        {
            movePosition = m_ShrinkPositionObj.transform.position;
        }
        else
        {
            if (m_ExpandTargetObject != null)
            {
                movePosition = m_ExpandTargetObject.transform.position;
            }

        }

        return movePosition;
    }

    /// <summary>
    /// Returns the end the panel goes to: the expand target when expanded and a target is set,
    /// otherwise the shrink position.
    /// </summary>
    private Vector3 GetPanelTargetPosition()
    {
        Vector3 movePosition = m_ShrinkPositionObj.transform.position;
        if (m_ExtraMenuExpanded)
        {
            if (m_ExpandTargetObject != null)
            {
                movePosition = m_ExpandTargetObject.transform.position;
            }
            else
            {
                movePosition = m_ShrinkPositionObj.transform.position;
            }
           
        }
        else
        {
            movePosition = m_ShrinkPositionObj.transform.position;
        }

        return movePosition;
    }

    /// <summary>
    /// Places the panel for the current m_ExtraMenuExpanded value. It does nothing without a panel
    /// or before the first expand, so hiding before any expand changes no positions or buttons.
    /// </summary>
    private void EaseMenuMotion()
    {
        if (m_IconPanel == null)
        {
            return;
        }

        if (!m_ExtraMenuInitialized)
        {
            return;
        }

        // Store and Calculate Next Animation Position
        Vector3 movePosition = GetPanelTargetPosition();

        // When Panel is moving, force move position
        if (m_ExtraMenuMoving)
        {
            m_IconPanel.transform.position = movePosition;
            // Finishes the same way as the normal path, so the buttons and the cover collider
            // match the new state.
            OnFinishedDisplayPanel();
            m_ExtraMenuMoving = false;
            return;
        }

        // When panel is not expanded and the position is equal with previous position
        if (!m_ExtraMenuExpanded && m_PrevPanelPosition == m_ShrinkPositionObj.transform.position)
        {
            return;
        }

        
        // The cover collider stays on while the panel is placed; OnFinishedDisplayPanel switches
        // it off again.
        m_CoverCollider.SetActive(true);

        m_ExtraMenuMoving = true;
        float timeVal = 0.4f;
        iTween.EaseType easeType = iTween.EaseType.easeInOutSine;
        
        if (m_ExtraMenuExpanded)
        {
            easeType = iTween.EaseType.easeInOutSine;
        }
        else
        {
            easeType = iTween.EaseType.easeInOutSine;
        }

        // The panel is set to the start position and then to the target within this call, after
        // which OnFinishedDisplayPanel swaps the buttons and records the new position.
        m_IconPanel.transform.position = GetPanelStartPosition();
        m_ExtraMenuMoving = false;
        m_IconPanel.transform.position = movePosition;
        OnFinishedDisplayPanel();
        
    }

    /// <summary>
    /// Subscribes to the static touch events; OnDestroy removes the same handlers.
    /// </summary>
    private void Awake() {
        Gesture.onTouchUpE += OnTouchUp;
        Gesture.onTouchDownE += OnTouchDown;
    }

    /// <summary>
    /// The cover rectangle's corners are the collider position plus and minus half of the collider
    /// size after transforming it by the GUI camera's transform, projected with WorldToScreenPoint;
    /// a point left of, below, right of or above that rectangle counts as outside.
    /// </summary>
    private void OnTouchUp(Vector2 pos) {
        if(m_TouchOutside) {
            if(m_GUICamera == null) {
                m_GUICamera = Singleton<UIManager>.I.SystemGUICamera.gameObject.GetComponent<Camera>();
            }
            if(m_GUICamera != null) {
                BoxCollider collider = m_CoverCollider.GetComponent<BoxCollider>();
                Vector3 colliderSize = m_GUICamera.gameObject.transform.TransformPoint(collider.size);
                Vector3 colliderPos = m_CoverCollider.gameObject.transform.position;
                Vector3 corner1 = colliderPos - (colliderSize * 0.5f);
                Vector3 corner2 = colliderPos + (colliderSize * 0.5f);
				
                Vector3 screenCorner1 = m_GUICamera.WorldToScreenPoint(corner1);
                Vector3 screenCorner2 = m_GUICamera.WorldToScreenPoint(corner2);
				
                if(pos.x < screenCorner1.x || pos.y < screenCorner1.y || pos.x > screenCorner2.x || pos.y > screenCorner2.y) {
                    // Not forced, so an armed SetExtraMenuResistHideOnce keeps the menu open this
                    // one time.
                    HideExtraMenu();
                }
            }
        }     
        
        m_TouchOutside = false;
    }

    /// <summary>
    /// Only a press made while the menu is expanded can start an outside tap; it uses the same
    /// rectangle test as OnTouchUp.
    /// </summary>
    private void OnTouchDown(Vector2 pos) {
        
        if(m_ExtraMenuExpanded) {
            if(m_GUICamera == null) {
                m_GUICamera = Singleton<UIManager>.I.SystemGUICamera.gameObject.GetComponent<Camera>();
            }
            if(m_GUICamera != null) {
                BoxCollider collider = m_CoverCollider.GetComponent<BoxCollider>();
                Vector3 colliderSize = m_GUICamera.gameObject.transform.TransformPoint(collider.size);
                Vector3 colliderPos = m_CoverCollider.gameObject.transform.position;
                Vector3 corner1 = colliderPos - (colliderSize * 0.5f);
                Vector3 corner2 = colliderPos + (colliderSize * 0.5f);
                
                Vector3 screenCorner1 = m_GUICamera.WorldToScreenPoint(corner1);
                Vector3 screenCorner2 = m_GUICamera.WorldToScreenPoint(corner2);
                
                if(pos.x < screenCorner1.x || pos.y < screenCorner1.y || pos.x > screenCorner2.x || pos.y > screenCorner2.y) {
                    m_TouchOutside = true;
                }
            }
        }
        
    }

    /// <summary>
    /// Must run before the first expand, because it builds the entry list; without it the first
    /// expand creates no icons. It then calls OnFinishedDisplayPanel so the buttons match the
    /// current state.
    /// </summary>
    public void Open()
    {
        if (m_IconPanel == null)
        {
            return;
        }

        // Refresh Menu Icons
        UpdateExtraMenuIcons();

        OnFinishedDisplayPanel();
    }

    /// <summary>
    /// True while the tutorial reports the extra-menu tutorial as active.
    /// </summary>
    public bool GetDisplayGuideArrow()
    {
        bool disp = Singleton<GlobalDataManager>.I.m_Tutorial.IsExtraMenuTutorial();
        return disp;
    }

    /// <summary>
    /// Creates each finger pointer lazily and keeps at most one of each. Once the tutorial is no
    /// longer active, both are destroyed and the references cleared, so they can be created again
    /// later.
    /// </summary>
    public void DisplayGuideArrow()
    {
        if (GetDisplayGuideArrow())
        {
            if (!m_ExtraMenuExpanded)
            {
                // Outer Finger
                if (m_OuterFingerObject == null)
                {
                    m_OuterFingerObject = Instantiate(Resources.Load("UI/Prefabs/UI_Finger")) as UnityEngine.GameObject;
                    m_OuterFingerObject.transform.parent = m_ExpandButton.transform;
                    m_OuterFingerObject.transform.localScale = Vector3.one;
                    m_OuterFingerObject.transform.localPosition = Vector3.left * 20f;
                }
            }
            else
            {
                // Index 5 is the main task icon; when chat is off the chat entry at data index 4
                // is left out of the grid, so the main task icon moves to index 4. The count check
                // below means the inner finger is only created on a later frame, once that many
                // icons exist.
                int iconPos = 5;
                if (Singleton<GameCommunication>.IsValid())
                {
                    if (Singleton<GameCommunication>.I.IsChatTotalOff() || Singleton<GameCommunication>.I.IsAllChannelFuncOff())
                    {
                        iconPos = 4;
                    }
                }
                // Inner Finger
                if (m_InnerFingerObject == null && m_ListIcons.Count > iconPos)
                {
                    m_InnerFingerObject = Instantiate(Resources.Load("UI/Prefabs/UI_Finger")) as UnityEngine.GameObject;
                    m_InnerFingerObject.transform.parent = m_ListIcons[iconPos].gameObject.transform;
                    m_InnerFingerObject.transform.localScale = Vector3.one;
                    m_InnerFingerObject.transform.localPosition = Vector3.up * 15f;
                    m_InnerFingerObject.gameObject.SetActive(true);
                }
            }

            // Keeps the outer finger visible only while collapsed, and calls SetActive only when
            // the current state differs.
            if (m_OuterFingerObject != null &&  m_OuterFingerObject.gameObject.activeSelf == m_ExtraMenuExpanded)
            {
                m_OuterFingerObject.gameObject.SetActive(!m_ExtraMenuExpanded);
            }

            if (m_InnerFingerObject != null && m_InnerFingerObject.gameObject.activeSelf != m_ExtraMenuExpanded)
            {
                m_InnerFingerObject.gameObject.SetActive(m_ExtraMenuExpanded);
            }
        }else{
            // Delete outer finger and inner finger objs
            // Outer Finger
            if (m_OuterFingerObject != null)
            {
                Destroy(m_OuterFingerObject.gameObject);
                m_OuterFingerObject = null;
            }
            // Inner Finger
            if (m_InnerFingerObject != null)
            {
                Destroy(m_InnerFingerObject.gameObject);
                m_InnerFingerObject = null;
            }
        }
    }

    /// <summary>
    /// Destroys any existing icon objects, then creates one per visible entry, attaches it to
    /// m_PanelIconList and gives it its grid slot.
    /// </summary>
    private void InitializeIcons()
    {
        // Clean previous list items
        foreach (UI_ExtraMenuIcon listItem in m_ListIcons)
        {
            UnityEngine.Object.Destroy(listItem.gameObject);
        }
        m_ListIcons.Clear();

        // Adjust icon position with x Pos of Position Reference.
        m_ItemPosOffset.x = m_PositionReference.transform.localPosition.x;

        int index = 0;

        // The chat entry is skipped while chat is fully off or every channel function is off;
        // index does not advance for it, so the later icons close the gap.
        foreach (MenuIconData iconData in m_ListIconsData)
        {
            // Check for hide chat menu
            if (Singleton<GameCommunication>.IsValid()
                && (Singleton<GameCommunication>.I.IsChatTotalOff() || Singleton<GameCommunication>.I.IsAllChannelFuncOff())
                && iconData.iconUseTex.Equals("menu_sidebar_5"))
            {
                // do nothing
            }
            else
            {
                // Example: index 6 gives row 1 and step 6 % 5 - 2 = -1, so the icon lands at
                // offset + (-130, -118, 0).
                int iconColumnIdx = index / m_ItemColNum;
                int iconIdxWithinColumn = index % m_ItemColNum - 2;

                GameObject listItemObj = Instantiate(Resources.Load("Resources_CN/UI/Prefabs/UI_ExtraMenuIcon")) as UnityEngine.GameObject;
                listItemObj.transform.parent = m_PanelIconList.transform;
                listItemObj.transform.localScale = Vector3.one;
                listItemObj.transform.localPosition = m_ItemPosOffset + (m_ItemPosMarginX * iconIdxWithinColumn) + (m_ItemPosMarginY * iconColumnIdx);


                UI_ExtraMenuIcon listItem = listItemObj.GetComponent<UI_ExtraMenuIcon>();
                SetIconRelatedData(ref listItem, iconData);

                m_ListIcons.Add(listItem);
                index++;
            }
        }
    }

    /// <summary>
    /// Must skip entries by the same rule as InitializeIcons so that index lines up with
    /// m_ListIcons; if no icons have been built yet, the count check makes this do nothing.
    /// </summary>
    public void RefreshIconDisplay()
    {
        int index = 0;

        foreach (MenuIconData iconData in m_ListIconsData)
        {
            if (Singleton<GameCommunication>.IsValid()
                && (Singleton<GameCommunication>.I.IsChatTotalOff() || Singleton<GameCommunication>.I.IsAllChannelFuncOff())
                && iconData.iconUseTex.Equals("menu_sidebar_5"))
            {
                // do nothing
            }
            else
            {
                if (m_ListIcons.Count > index)
                {
                    UI_ExtraMenuIcon listItem = m_ListIcons[index];

                    listItem.SetIconStatus(iconData.checkIconFunc());

                    listItem.SetBadgeDispInfo(iconData.iconDispNum(), iconData.iconDispAlert());
					
                    listItem.SetSweep(iconData.iconDispAlertSweep());

                    index++;
                }
            }

        }
    }


    /// <summary>
    /// Fills an icon from its entry in this order: texture, enabled state, click action, Open, then
    /// badge count and alert. A null icon, as GetComponent returns when the prefab lacks
    /// UI_ExtraMenuIcon, is left untouched.
    /// </summary>
    private void SetIconRelatedData(ref UI_ExtraMenuIcon listItem, MenuIconData iconData)
    {

        if (listItem == null)
        {
            return;
        }

        listItem.SetIconUseTexture(iconData.iconUseTex);

        // Check Display
        listItem.SetIconStatus(iconData.checkIconFunc());

        // Check Touch Event
        listItem.OnPushItem = iconData.OnClickIconCallBack;

        // Open Icon
        listItem.Open();

        // Cluster Badge
        listItem.SetBadgeDispInfo(iconData.iconDispNum(), iconData.iconDispAlert());

    }

    /// <summary>
    /// Stops at the first entry with a badge count above zero or an alert. The chat entry is
    /// checked even while it is left out of the grid, and sweep is not checked.
    /// </summary>
    private bool GetExistVisibleBadge()
    {
        bool badgeFlag = false;

        foreach (MenuIconData iconData in m_ListIconsData)
        {
            if (iconData.iconDispNum() > 0 || iconData.iconDispAlert())
            {
                badgeFlag = true;
                break;
            }
        }

        return badgeFlag;
    }

    /// <summary>
    /// Builds the icons on the first call and refreshes them afterwards; the expanded state and the
    /// panel position stay as they are.
    /// </summary>
    private void OnButton(GameObject buttonObj)
    {
        if (!m_ExtraMenuInitialized)
        {
            m_ExtraMenuInitialized = true;
            InitializeIcons();
        }
        else
        {
            RefreshIconDisplay();
        }
    }

    /// <summary>
    /// Arms the one-shot guard that HideExtraMenu checks; passing false disarms it.
    /// </summary>
    public void SetExtraMenuResistHideOnce(bool beResist = true)
    {
        m_ResistTouchClose = beResist;
    }

    /// <summary>
    /// Sets the menu to collapsed and places the panel, unless the guard is armed while expanded,
    /// in which case only the guard is cleared. forceClose clears the guard first, so forced calls
    /// always close. Example: after SetExtraMenuResistHideOnce(), the first outside tap leaves the
    /// menu open and the second one closes it.
    /// </summary>
    public void HideExtraMenu(bool forceClose = false)
    {
        if (forceClose)
        {
            m_ResistTouchClose = false;
        }

        if (m_ResistTouchClose && m_ExtraMenuExpanded)
        {
            m_ResistTouchClose = false;
        }
        else
        {
            m_ExtraMenuExpanded = false;
            EaseMenuMotion();            
        }
    }

    /// <summary>
    /// Does nothing while already expanded. The icons are built on the first expand, or refreshed
    /// on later ones, before the panel is placed.
    /// </summary>
    public void ExpandExtraMenu()
    {       
        if (!m_ExtraMenuExpanded)
        {
            if (!m_ExtraMenuInitialized)
            {
                m_ExtraMenuInitialized = true;
                InitializeIcons();
            }
            else
            {
                RefreshIconDisplay();
            }
            
            m_ExtraMenuExpanded = true;
            EaseMenuMotion();

            // OnFinishedDisplayPanel deactivates the icons on every collapse, so they are switched
            // back on after placing.
            foreach (UI_ExtraMenuIcon listItem in m_ListIcons)
            {
                listItem.gameObject.SetActive(true);
            }            
        }
    }

    /// <summary>
    /// Ends every placement: it shows the shrink button when expanded and the expand button
    /// otherwise, switches off the cover collider and records the panel position that
    /// EaseMenuMotion compares against.
    /// </summary>
    private void OnFinishedDisplayPanel()
    {
        m_ShrinkButton.SetActive(m_ExtraMenuExpanded);
        m_ExpandButton.SetActive(!m_ExtraMenuExpanded);
        m_CoverCollider.SetActive(false);
        m_PrevPanelPosition = this.m_IconPanel.gameObject.transform.position;

        if (!m_ExtraMenuExpanded)
        {
            foreach (UI_ExtraMenuIcon listItem in m_ListIcons)
            {
                listItem.gameObject.SetActive(false);
            }
        }

        // During the extra-menu tutorial, the first expanded placement shows the tutorial talk;
        // the saved location-talk flag stops it from showing again.
        if (Singleton<GlobalDataManager>.I.m_Tutorial != null)
        {
            if (Singleton<GlobalDataManager>.I.m_Tutorial.IsExtraMenuTutorial() && m_ExtraMenuExpanded)
            {
                if (!Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsLocationTalk("ShowTASK_TUTO_EXTRA_MENU_OPENED"))
                {
                    UI_Area.current_ui_area.ShowTASK_TUTO_EXTRA_MENU_OPENED();
                    Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetLocationTalk("ShowTASK_TUTO_EXTRA_MENU_OPENED");
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds the entry list from scratch in a fixed order. The order matters to
    /// DisplayGuideArrow, which points at index 5, or 4 without chat.
    /// </summary>
    private void UpdateExtraMenuIcons()
    {
        // Clean previous icons
        if (m_ListIcons.Count > 0)
        {
            foreach (UI_ExtraMenuIcon listItem in m_ListIcons)
            {
                Destroy(listItem.gameObject);
            }
            m_ListIcons.Clear();
        }
		
        m_ListIconsData.Clear();

        // Create Icons and add them in a List
        // 0.Find by particle
        m_ListIconsData.Add(new MenuIconData("menu_sidebar_1", OnClickParticleIcon, null, null, isDebrisAlert));
        // 1.Black SmithIcon
        m_ListIconsData.Add(new MenuIconData("menu_sidebar_2", OnClickBlackSmithIcon));
        // 2.Event Task Icon
        m_ListIconsData.Add(new MenuIconData("menu_sidebar_3", OnClickEventTaskIcon));
        // 3.Black MarketIcon
        m_ListIconsData.Add(new MenuIconData("menu_sidebar_6", OnClickBlackMarketIcon, null, null, IsBlackMarketDispAlert));
        // 4.New MessageIcon
        m_ListIconsData.Add(new MenuIconData("menu_sidebar_5", OnClickIMMessageIcon, null, null, IsNewMessageAlert));
        // 5.Main Task Icon
        m_ListIconsData.Add(new MenuIconData("menu_sidebar_4", OnClickMainTaskIcon, null, null, IsMainTaskDispAlert));
        // 6.GuildIcon
        m_ListIconsData.Add(new MenuIconData("menu_sidebar_7", OnClickGuildIcon));
        // 7.GrowthFoundationIcon
        var growthFoundationdata = new MenuIconData("menu_sidebar_11", OnClickGrowFoundIcon, null, null,IsGrowthFoundationDispAlert);
        growthFoundationdata.SetDispAlertSweep(IsGrowthFoundationDispSweep);
        m_ListIconsData.Add(growthFoundationdata);
        // 8.PvpIcon
        m_ListIconsData.Add(new MenuIconData("menu_sidebar_8", OnClickPvpIcon, CheckPvpIconEnabled, null, IsPvpIconAlert));

        // Rebuild the icons from the new data when the menu was already built once
        if (m_ExtraMenuInitialized)
        {
            InitializeIcons();
        }
    }
	
    // check Particle
    public bool isDebrisAlert(){
      // Returns true when the player holds at least one card fragment or one weapon fragment,
      // according to the counts in fragment_info.
      bool frag_card_badge = (Singleton<GlobalDataManager>.I.m_Player.status.fragment_info.card_count > 0);
      bool frag_weapon_badge = (Singleton<GlobalDataManager>.I.m_Player.status.fragment_info.weapon_count > 0);
      return frag_card_badge || frag_weapon_badge;
    }

    /// <summary>
    /// Returns true when the saved refresh countdown is zero, or when the seconds since the saved
    /// start, stored as DateTime ticks text, exceed the countdown; in that case the countdown is
    /// zeroed so later calls take the first branch. Example: a start 100 seconds ago with 60
    /// remaining gives 100 &gt; 60, so it zeroes and returns true. A negative countdown or an empty
    /// start gives false, and long.Parse throws if the stored text is not a number.
    /// </summary>
    public bool IsBlackMarketDispAlert()
    {
        if (Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.getBlackMarketRefreshRemainSeconds == 0)
        {
            return true;
        }
        else if (Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.getBlackMarketRefreshRemainSeconds > 0)
        {
            if (!string.IsNullOrEmpty(Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.getBlackMarketAlertStartTime))
            {
                long lastTime = !string.IsNullOrEmpty(Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.getBlackMarketAlertStartTime) ?
                    long.Parse(Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.getBlackMarketAlertStartTime) : 0;

                TimeSpan ts = new TimeSpan(System.DateTime.Now.Ticks - lastTime);

                if (ts.TotalSeconds > Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.getBlackMarketRefreshRemainSeconds)
                {
                    Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.getBlackMarketRefreshRemainSeconds = 0;
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Passes through the task data's check for whether a reward can be collected.
    /// </summary>
    public bool IsMainTaskDispAlert()
    {
        return Singleton<GlobalDataManager>.I.m_Task.canGetReward();
    }

    /// <summary>
    /// Returns false when no model is loaded or the foundation is not bought. Otherwise it returns
    /// true if any reward in an unreached, reached or unreceived status has a level the player has
    /// reached; for example, player level 20 with a reached reward at level 15 gives true.
    /// </summary>
    public bool IsGrowthFoundationDispAlert()
    {
        if (Singleton<GlobalDataManager>.I.growthFoundationListModel == null)
            return false;
        if (!Singleton<GlobalDataManager>.I.growthFoundationListModel.result.bought)
            return false;
        foreach (var reward in Singleton<GlobalDataManager>.I.growthFoundationListModel.result.foundationRewards)
        {
            var status = (GrowthFoundationStatus)reward.status;
            if ((status == GrowthFoundationStatus.GROWTH_FOUNDATION_STATUS_UNREACHED) ||
                (status == GrowthFoundationStatus.GROWTH_FOUNDATION_STATUS_REACHED) ||
                (status == GrowthFoundationStatus.GROWTH_FOUNDATION_STATUS_UNRECEIVED)
                )
            {
                if (Singleton<GlobalDataManager>.I.m_Player.status.level >= reward.level)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// True only when a model is loaded and the foundation is not bought, so whenever a model
    /// exists this and the alert are never true together.
    /// </summary>
    public bool IsGrowthFoundationDispSweep()
    {
        if (Singleton<GlobalDataManager>.I.growthFoundationListModel == null)
            return false;
        return !Singleton<GlobalDataManager>.I.growthFoundationListModel.result.bought;
    }

    /// <summary>
    /// Force-closes the menu, creates the black market under the system GUI parent, saves the top
    /// and bottom menu visibility, opens the panel with true passed for both hide flags, and sets
    /// OnCloseBlackMarket as its close callback.
    /// </summary>
    public void OnClickBlackMarketIcon(){
        // Hide opened extra menu panel
        this.HideExtraMenu(true);

        // Spawn Black Market with current data
        UnityEngine.GameObject blackMarketTabObj = Instantiate(Resources.Load("Resources_CN/UI/Prefabs/UI_BlackMarket")) as UnityEngine.GameObject;
        blackMarketTabObj.transform.parent = Singleton<UIManager>.I.SystemGUIParent.transform;
        blackMarketTabObj.transform.localScale = Vector3.one;
        blackMarketTabObj.transform.localPosition = Vector3.zero;

        m_OriginTopMenuState = Singleton<OutGameManager>.I.Menu.IsActiveTopMenu();
        m_OriginBottomMenuState = Singleton<OutGameManager>.I.Menu.IsActiveBottomMenu();

        m_BlackMarketTab = blackMarketTabObj.GetComponent<UI_BlackMarket>();
        m_BlackMarketTab.Open();
        m_BlackMarketTab.setIsHideMenu(true, true);

        m_BlackMarketTab.OnClose = OnCloseBlackMarket;
    }

    /// <summary>
    /// Passes the negated saved states so the menus return to how they were before opening, then
    /// destroys the panel; a second call finds the field null and does nothing.
    /// </summary>
    void OnCloseBlackMarket(bool ret)
    {
        if (m_BlackMarketTab != null)
        {
            m_BlackMarketTab.setIsHideMenu(!m_OriginTopMenuState, !m_OriginBottomMenuState);
	
            Destroy(m_BlackMarketTab.gameObject);
            m_BlackMarketTab = null;
        }
    }
	
    public void OnClickParticleIcon()
    {
        HideExtraMenu(true);
        SceneManager.ChangeOutGame(OutGameManager.Scene.Debris);
    }
	
    /// <summary>
    /// Force-closes the menu and opens the VIP detail through a coroutine, which may first fetch
    /// the VIP data.
    /// </summary>
    public void OnClickVipIcon()
    {
        HideExtraMenu(true);
		
        StartCoroutine(OpenVipDetail_Impl());
    }

    /// <summary>
    /// FrontalCollider stays on for the whole coroutine, including any network wait. An existing
    /// panel is found by the "(Clone)" suffix Unity adds to instantiated objects and is
    /// reactivated; otherwise a new one is appended under the system GUI camera and destroyed by
    /// its own close callback.
    /// </summary>
    private IEnumerator OpenVipDetail_Impl()
    {
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

        if(Singleton<GlobalDataManager>.I.m_VipInfoCache == null)
        {
            yield return StartCoroutine(RequestVipInfo());
        }
        
        bool isExist = false;
        if (Singleton<UIManager>.IsValid())
        {
            foreach (Transform childT in Singleton<UIManager>.I.SystemGUIParent.transform)
            {
                if (childT.name.CompareTo("UI_VipDetail(Clone)") == 0)
                {
                    isExist = true;
                    childT.gameObject.SetActive(true);
                    break;
                }
            }

            if (!isExist)
            {
                UI_VipDetail detail = CNFeatureManager.I.AppendUI<UI_VipDetail>("UI_VipDetail", Singleton<UIManager>.I.SystemGUICamera.transform);
                detail.Open(Singleton<GlobalDataManager>.I.m_VipInfoCache, null, ret =>
                {
                    Destroy(detail.gameObject);
                });
            }
        }

        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
    }

    /// <summary>
    /// Fetches VIP info and caches it on success. On error, a Yes/No dialog either starts the
    /// request again in a new coroutine or switches to the fatal scene. This coroutine ends right
    /// after opening the dialog, so a caller waiting on it resumes without the cache being set.
    /// </summary>
    private IEnumerator RequestVipInfo()
    {
        VipInfoModel ret = null;
        yield return StartCoroutine(Singleton<NetworkManager>.I.RequestCoroutine<VipInfoModel>(VipInfoModel.URL, (r) => { ret = r; }));
        if(ret.Error != App.Network.Error.NOERROR)
        {
            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (Dialog.Result sel) =>
            {
                if (sel == Dialog.Result.Yes) {
                    StartCoroutine(RequestVipInfo());
                }
                else
                {
                    SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                }
                return;
            });

            yield break;
        }

        Singleton<GlobalDataManager>.I.m_VipInfoCache = ret;
    }

    /// <summary>
    /// Extra Menu List Main Task Button
    /// </summary>
    public void OnClickMainTaskIcon()
    {
        // Force-closes the menu, then opens the task dialog.
        HideExtraMenu(true);
        UI_Task.OpenTaskDialog();
    }

    /// <summary>
    /// Extra Menu List Event Task Button
    /// </summary>
    public void OnClickEventTaskIcon()
    {
        // Sets the flag that asks the area scene to open event quests, then changes scene.
        HideExtraMenu(true);
        Singleton<GlobalDataManager>.I.m_Environment.autoOpenEventQuest = true;
        SceneManager.ChangeOutGame(OutGameManager.Scene.Area);
    }

    public void OnClickBlackSmithIcon()
    {
        // Works the same way: the flag asks the inn scene to open the weapon screen.
        HideExtraMenu(true);
        Singleton<GlobalDataManager>.I.m_Environment.autoOpenWeapon = true;
        SceneManager.ChangeOutGame(OutGameManager.Scene.Inn);
    }

    /// <summary>
    /// Reconnects chat if the communication singleton exists, then requests guild info for the
    /// player's guild. A failed request clears the cached guild model, and the IM board opens in
    /// its public state either way.
    /// </summary>
    public void OnClickIMMessageIcon()
    {
        if (Singleton<GameCommunication>.IsValid())
        {
            Singleton<GameCommunication>.I.CheckAndReconnect();
        }
        
        HideExtraMenu(true);

        GuildInfoModel.GuildInfoSendParam param = new GuildInfoModel.GuildInfoSendParam();
        param.guildId = Singleton<GlobalDataManager>.I.m_Player.guildData.userGuildStatus.guildId;
        Singleton<NetworkManager>.I.Request<GuildInfoModel.GuildInfoSendParam, GuildInfoModel>(
                      "ajax/guild/guildinfo",
						param,
						(ret) =>
						{
                            if (ret.Error != App.Network.Error.NOERROR)                        {
                                Singleton<GlobalDataManager>.I.guildInfoModel = null;
							}
                            else {
                                Singleton<GlobalDataManager>.I.guildInfoModel = ret;
                            }
                            Singleton<OutGameManager>.I.IMBoard.Open(null, UI_IMBoard.STATE.PUBLIC);
						}
					);
	} //end of fun OnClickIMMessageIcon()

    public void OnClickGuildIcon()
    {
        // Changes straight to the guild scene.
        SceneManager.ChangeOutGame(OutGameManager.Scene.Guild);
    }
    public void OnClickGrowFoundIcon()
    {
        // On error, a Yes/No dialog either retries by calling this method again or goes to the
        // fatal scene. On success the menu closes without forcing, the model is cached for the
        // badge delegates and the panel coroutine starts; its callback stores the model it
        // finishes with.
        Singleton<NetworkManager>.I.Request<GrowthFoundationListModel>(GrowthFoundationListModel.URL, (ret) =>
        {
            if (ret.Error != App.Network.Error.NOERROR)
            {
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (Dialog.Result sel) =>
                {
                    if (sel == Dialog.Result.Yes)
                    {
                        OnClickGrowFoundIcon();
                    }
                    else
                    {
                        SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                    }
                    return;
                });

            }
            else
            {
                HideExtraMenu(false);
                Singleton<GlobalDataManager>.I.growthFoundationListModel = ret;
                StartCoroutine(
                UI_GrowthFoundation.OpenGrowthFoundation(ret, lastRet =>
                {
                    Singleton<GlobalDataManager>.I.growthFoundationListModel = lastRet;
                }));
            }

        });
    }

    /// <summary>
    /// Returns false when PvP is disabled or its tutorial is running. Otherwise the alert is ready
    /// when the saved interval is zero, or when challenges remain and the seconds since the saved
    /// start ticks reach the interval; that zeroes the interval and clears the displayed flag.
    /// Example: interval 300 with a start 400 seconds ago gives 400 &gt;= 300, so the alert is
    /// ready.
    /// </summary>
    public bool IsPvpIconAlert()
    {
        bool flag = true;
        bool alertReady = false;

        if (!CheckPvpIconEnabled())
        {
            return false;
        }

        if (Singleton<GlobalDataManager>.I.m_Tutorial != null)
        {
            if (Singleton<GlobalDataManager>.I.m_Tutorial.IsPvpTutorial())
            {
                return false;
            }
        }

        // An interval of 0 means the cooldown is already over, so the alert is ready.
        alertReady = (Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.pvpChallengeInterval == 0);

        //has left pvp times
        bool hasLeftPvPFlag = (Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.hasLeftPvpTimes == flag);
        if (hasLeftPvPFlag && !alertReady)
        {                      
            if (!string.IsNullOrEmpty(Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.getPvpAlertStartTime))
            {
                long lastTime = !string.IsNullOrEmpty(Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.getPvpAlertStartTime) ?
                    long.Parse(Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.getPvpAlertStartTime)
                    : 0;

                DateTime nowTime = System.DateTime.Now;
                TimeSpan ts = new TimeSpan(nowTime.Ticks - lastTime);

                if (ts.TotalSeconds >=
                    Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.pvpChallengeInterval)
                {
                    Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.pvpChallengeInterval = 0;
                    Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.isPvpAlertDisplayed = false;

                    alertReady = true;
                }
            }
        }

        // Compares today's local date text with the saved alert date. On a different day the
        // displayed flag is cleared and readiness is returned as is, whether or not challenges
        // remain; on the same day, an alert already displayed or no challenges left gives false.
        string localDataStr = System.DateTime.Now.ToString("yyyy-MM-dd");
        bool InLocalDateFlag = localDataStr.Equals(Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.getPvpAlertDate);

        if (!InLocalDateFlag)
        {
            Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.isPvpAlertDisplayed = false;
            return alertReady;
        }

        bool isPvpAlertDisplayedFlag = Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.isPvpAlertDisplayed;

        if (isPvpAlertDisplayedFlag || !hasLeftPvPFlag)
        {
            return false;
        }
        else
        {
            return alertReady;
        }
    }

    /// <summary>
    /// Returns true exactly when the tutorial reports the PvP function as enabled.
    /// </summary>
    public bool CheckPvpIconEnabled() {
      bool flag = true;

      return (Singleton<GlobalDataManager>.I.m_Tutorial.IsEnablePvpFunction() == flag);
    }

    public void OnClickPvpIcon()
    {
        // Sets the flag that asks the area scene to open PvP, then changes scene.
        Singleton<GlobalDataManager>.I.m_Environment.autoOpenPvp = true;
        SceneManager.ChangeOutGame(OutGameManager.Scene.Area);
    }
	
    /// <summary>
    /// Returns the communication singleton's flag for a new official message.
    /// </summary>
    public bool IsNewMessageAlert()
    {
        return Singleton<GameCommunication>.I.HasNewOfficalMessage;		
    }
}
