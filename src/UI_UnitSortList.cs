/// <summary>
/// Sort-and-filter panel for a character list that edits a working sort type, sort order and list
/// of filter types, then hands them to a close callback. Open takes two copies of the incoming
/// values, one to edit and one to restore. It also places the cursors and draws the filter buttons
/// from those values. OnButton is driven by button object names and updates the working values and
/// visuals. OK validates and reports the working copy, and Back reports the untouched snapshot.
/// Button names carry an enum member name after a fixed prefix, so renaming a button or an enum
/// member breaks the Enum.Parse calls.
/// </summary>
public class UI_UnitSortList : UnityEngine.MonoBehaviour {
    [UnityEngine.SerializeField]
    private UISprite m_SpriteCursorType;
    [UnityEngine.SerializeField]
    private UISprite m_SpriteCursorOrder;
    [UnityEngine.SerializeField]
    private UIButton m_ButtonOrderAsc;
    [UnityEngine.SerializeField]
    private UIButton m_ButtonOrderDesc;
    [UnityEngine.SerializeField]
    private UnityEngine.GameObject m_ObjSortButtons;
    [UnityEngine.SerializeField]
    private UnityEngine.GameObject m_ObjFilterWeaponButtons;
    [UnityEngine.SerializeField]
    private UnityEngine.GameObject m_ObjButtonFilterRiderLance;
    /// <summary>
    /// Working sort type, changed by the sort buttons and reported on OK.
    /// </summary>
    private ConfigModel.Param.SortTypeCharacter m_SortType;
    private ConfigModel.Param.SortOrder m_SortOrder;
    /// <summary>
    /// Values captured in Open and reported unchanged on Back.
    /// </summary>
    private ConfigModel.Param.SortTypeCharacter m_SortTypeOld;
    private ConfigModel.Param.SortOrder m_SortOrderOld;
    /// <summary>
    /// Filter types currently toggled off; a button whose type is in this list is drawn gray with
    /// its Label OFF child shown.
    /// </summary>
    private System.Collections.Generic.List<ConfigModel.Param.FilterTypeCharacter> m_FilterTypes;
    private System.Collections.Generic.List<ConfigModel.Param.FilterTypeCharacter> m_FilterTypesOld;
    /// <summary>
    /// May be null, in which case OK and Back do nothing beyond validation.
    /// </summary>
    private System.Action<ConfigModel.Param.SortTypeCharacter, ConfigModel.Param.SortOrder, System.Collections.Generic.List<ConfigModel.Param.FilterTypeCharacter>> m_OnClose;
    public UI_UnitSortList() {
    }
    public void Open(ConfigModel.Param.SortTypeCharacter defaultSortType, ConfigModel.Param.SortOrder defaultSortOrder, System.Collections.Generic.List<ConfigModel.Param.FilterTypeCharacter> defaultFilterTypes, System.Action<ConfigModel.Param.SortTypeCharacter, ConfigModel.Param.SortOrder, System.Collections.Generic.List<ConfigModel.Param.FilterTypeCharacter>> onClose) {
        this.m_SortTypeOld = (this.m_SortType = defaultSortType);
        this.m_SortOrderOld = (this.m_SortOrder = defaultSortOrder);
        // Both lists are fresh copies, so toggling never alters the caller's list and Back can
        // return the snapshot as it was; a null defaultFilterTypes makes the List constructor
        // throw.
        this.m_FilterTypes = new System.Collections.Generic.List<ConfigModel.Param.FilterTypeCharacter>(defaultFilterTypes);
        this.m_FilterTypesOld = new System.Collections.Generic.List<ConfigModel.Param.FilterTypeCharacter>(defaultFilterTypes);
        this.m_OnClose = onClose;
        // With rider lance unlocked, its filter button is shown and, outside the Debris scene, the
        // weapon filter row is moved to y 996. In the Debris scene its current position is written
        // back unchanged.
        if (Singleton<GlobalDataManager>.I.m_Player.status.IsUnlockedRiderLance) {
            UnityEngine.Vector3 position = this.m_ObjFilterWeaponButtons.transform.localPosition;
            if (Singleton<OutGameManager>.I.GetCurrentScene() != OutGameManager.Scene.Debris) {
                position.y = 996f;
            }
            this.m_ObjFilterWeaponButtons.transform.localPosition = position;
            this.m_ObjButtonFilterRiderLance.gameObject.SetActive(true);
        }
        else {
            this.m_ObjButtonFilterRiderLance.gameObject.SetActive(false);
        }
        // This runs after the rider lance button's activation is set, so a hidden button is
        // skipped, because GetComponentsInChildren without arguments returns only components on
        // active objects.
        System.Collections.Generic.List<UIButtonMessage> buttons = new System.Collections.Generic.List<UIButtonMessage>(base.gameObject.GetComponentsInChildren<UIButtonMessage>());
        foreach (UIButtonMessage button in buttons) {
            // Sort button names are "Button Sort " plus the enum member's name; the cursor goes to
            // that button's position offset by the sort container's position.
            if (button.name == "Button Sort " + this.m_SortType) {
                this.m_SpriteCursorType.transform.localPosition = this.m_ObjSortButtons.transform.localPosition + button.transform.localPosition;
            }
            // The rest of the name must be a FilterTypeCharacter member name or Enum.Parse throws;
            // each button is drawn off when its type is in the working list.
            if (button.name.Contains("Button Filter ")) {
                string filterName = button.name.Replace("Button Filter ", string.Empty);
                ConfigModel.Param.FilterTypeCharacter filterType = (ConfigModel.Param.FilterTypeCharacter)System.Enum.Parse(typeof(ConfigModel.Param.FilterTypeCharacter), filterName);
                this.SetFilterButton(button.gameObject, !this.m_FilterTypes.Contains(filterType));
            }
        }
        // Any order other than Desc puts the order cursor on the Asc button.
        if (this.m_SortOrder == ConfigModel.Param.SortOrder.Desc) {
            this.m_SpriteCursorOrder.transform.localPosition = this.m_ObjSortButtons.transform.localPosition + this.m_ButtonOrderDesc.transform.localPosition;
        }
        else {
            this.m_SpriteCursorOrder.transform.localPosition = this.m_ObjSortButtons.transform.localPosition + this.m_ButtonOrderAsc.transform.localPosition;
        }
    }
    /// <summary>
    /// Only hides the panel; it does not invoke the close callback.
    /// </summary>
    public void Close() {
        base.gameObject.SetActive(false);
    }
    /// <summary>
    /// Exact names are handled in the switch and return; any other name falls through to the sort
    /// and filter prefix checks below.
    /// </summary>
    public void OnButton(UnityEngine.GameObject buttonObj) {
        switch (buttonObj.name) {
            case "Button OK":
                // The weapon limit is 7 when rider lance is locked and 8 when it is unlocked. If
                // that many weapon entries are in the working list (for example 8 of 8 with rider
                // lance), a notice dialog opens, the callback is not called and the panel keeps
                // its state. The rarity check works the same way against 5.
                int weaponFilterCount = !Singleton<GlobalDataManager>.I.m_Player.status.IsUnlockedRiderLance ? 7 : 8;
                if (this.CountWeaponTypeFilter() == weaponFilterCount) {
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SORT_FILTER_SELECTED_ALL), new System.Action<Dialog.Result>((Dialog.Result ret) => {
                        return;
                    }), false);
                }
                else if (this.CountRarityFilter() == 5) {
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SORT_FILTER_SELECTED_ALL_RARITY), new System.Action<Dialog.Result>((Dialog.Result ret) => {
                        return;
                    }), false);
                }
                else if (this.m_OnClose != null) {
                    // Passes the working list itself, not a copy, so later edits through this
                    // panel show in the receiver's list.
                    this.m_OnClose(this.m_SortType, this.m_SortOrder, this.m_FilterTypes);
                }
                return;
            case "Button Back":
                if (this.m_OnClose != null) {
                    // Back discards all edits by reporting the snapshot taken in Open.
                    this.m_OnClose(this.m_SortTypeOld, this.m_SortOrderOld, this.m_FilterTypesOld);
                }
                return;
            case "Button Order Asc":
                this.m_SortOrder = ConfigModel.Param.SortOrder.Asc;
                this.m_SpriteCursorOrder.transform.localPosition = this.m_ObjSortButtons.transform.localPosition + this.m_ButtonOrderAsc.transform.localPosition;
                return;
            case "Button Order Desc":
                this.m_SortOrder = ConfigModel.Param.SortOrder.Desc;
                this.m_SpriteCursorOrder.transform.localPosition = this.m_ObjSortButtons.transform.localPosition + this.m_ButtonOrderDesc.transform.localPosition;
                return;
            case "Button Reset Filter":
                // Emptying the list turns every filter on, so every active filter button is
                // redrawn white.
                this.m_FilterTypes.Clear();
                System.Collections.Generic.List<UIButtonMessage> buttons = new System.Collections.Generic.List<UIButtonMessage>(base.gameObject.GetComponentsInChildren<UIButtonMessage>());
                foreach (UIButtonMessage button in buttons) {
                    if (button.name.Contains("Button Filter ")) {
                        this.SetFilterButton(button.gameObject, true);
                    }
                }
                return;
        }
        // Changes only the working sort type and its cursor; the order cursor is untouched.
        if (buttonObj.name.Contains("Button Sort ")) {
            string sortName = buttonObj.name.Replace("Button Sort ", string.Empty);
            this.m_SortType = (ConfigModel.Param.SortTypeCharacter)System.Enum.Parse(typeof(ConfigModel.Param.SortTypeCharacter), sortName);
            this.m_SpriteCursorType.transform.localPosition = this.m_ObjSortButtons.transform.localPosition + buttonObj.transform.localPosition;
        }
        // A type already in the list is removed and its button drawn on; otherwise it is added and
        // drawn off, so clicks never add a duplicate.
        if (buttonObj.name.Contains("Button Filter ")) {
            string filterName = buttonObj.name.Replace("Button Filter ", string.Empty);
            ConfigModel.Param.FilterTypeCharacter filterType = (ConfigModel.Param.FilterTypeCharacter)System.Enum.Parse(typeof(ConfigModel.Param.FilterTypeCharacter), filterName);
            if (this.m_FilterTypes.Contains(filterType)) {
                this.m_FilterTypes.Remove(filterType);
                this.SetFilterButton(buttonObj, true);
                return;
            }
            this.m_FilterTypes.Add(filterType);
            this.SetFilterButton(buttonObj, false);
        }
    }
    /// <summary>
    /// isOn true draws the button as active (white) and hides its "Label OFF" child; false grays it
    /// and shows that label.
    /// </summary>
    private void SetFilterButton(UnityEngine.GameObject buttonObj, bool isOn) {
        UnityEngine.Color color = isOn ? UnityEngine.Color.white : UnityEngine.Color.gray;
        UISprite sprite = buttonObj.GetComponent<UISprite>();
        sprite.color = color;
        // Enumerating a Transform visits only direct children, so deeper sprites and labels keep
        // their colors.
        foreach (UnityEngine.Transform child in buttonObj.transform) {
            UISprite childSprite = child.GetComponent<UISprite>();
            if (childSprite != null) {
                childSprite.color = color;
            }
            if (child.name == "Label OFF") {
                child.gameObject.SetActive(!isOn);
            }
        }
    }
    /// <summary>
    /// Counts list entries that the weapon predicate accepts; duplicates passed in through Open are
    /// each counted.
    /// </summary>
    private int CountWeaponTypeFilter() {
        return System.Linq.Enumerable.Count<ConfigModel.Param.FilterTypeCharacter>(System.Linq.Enumerable.Where<ConfigModel.Param.FilterTypeCharacter>(this.m_FilterTypes, (ConfigModel.Param.FilterTypeCharacter w) => ConfigModel.Param.IsWeaponFilter_Of_FilterTypeCharacter(w)));
    }
    /// <summary>
    /// Same count for rarity filter types, compared with 5 on OK.
    /// </summary>
    private int CountRarityFilter() {
        return System.Linq.Enumerable.Count<ConfigModel.Param.FilterTypeCharacter>(System.Linq.Enumerable.Where<ConfigModel.Param.FilterTypeCharacter>(this.m_FilterTypes, (ConfigModel.Param.FilterTypeCharacter w) => ConfigModel.Param.IsRarityFilter_Of_FilterTypeCharacter(w)));
    }
}
