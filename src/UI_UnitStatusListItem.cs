/// <summary>
/// Status card for one unit: Open writes the unit's level and six stats into labels and builds a
/// unit icon inside a parent slot. A click on the icon goes to the caller's icon callback. A long
/// press creates an enhance tree under this card, and the tree destroys itself when its close
/// callback runs. A click on the child named Button invokes the weapon callback with this card, and
/// the caller reads m_Unit from it.
/// </summary>
public class UI_UnitStatusListItem : UnityEngine.MonoBehaviour {
    [UnityEngine.SerializeField]
    private UILabel m_LabelLevel;
    [UnityEngine.SerializeField]
    private UILabel m_LabelHP;
    [UnityEngine.SerializeField]
    private UILabel m_LabelSP;
    [UnityEngine.SerializeField]
    private UILabel m_LabelAtk;
    [UnityEngine.SerializeField]
    private UILabel m_LabelDef;
    [UnityEngine.SerializeField]
    private UILabel m_LabelHit;
    [UnityEngine.SerializeField]
    private UILabel m_LabelAgi;
    [UnityEngine.SerializeField]
    private UnityEngine.GameObject m_UnitListItemParent;
    [UnityEngine.SerializeField]
    public UIButton m_ButtonWeaponEquip;
    /// <summary>
    /// Set by Open; if null, the button click does nothing.
    /// </summary>
    private System.Action<UI_UnitStatusListItem> m_OnButtonWeapon;
    private UI_UnitListItem m_UnitListItem;
    /// <summary>
    /// Unit shown by this card; the list reads it to report centering and button clicks.
    /// </summary>
    public UnitModel.Param m_Unit;
    public UI_UnitStatusListItem() {
    }
    public void Open(UnitModel.Param unit, System.Action<UI_UnitStatusListItem> onButtonWeapon, System.Action<UI_UnitListItem> onButtonIcon) {
        this.m_Unit = unit;
        this.m_OnButtonWeapon = onButtonWeapon;
        this.m_LabelLevel.text = this.m_Unit.Level.ToString();
        this.m_LabelHP.text = this.m_Unit.HP.ToString();
        this.m_LabelSP.text = this.m_Unit.SP.ToString();
        this.m_LabelAtk.text = this.m_Unit.Atk.ToString();
        this.m_LabelDef.text = this.m_Unit.Def.ToString();
        this.m_LabelHit.text = this.m_Unit.Hit.ToString();
        this.m_LabelAgi.text = this.m_Unit.Agi.ToString();
        // The icon comes from its own prefab and is parented at unit scale at the slot's origin.
        UnityEngine.GameObject itemObj = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Resources_CN/UI/Prefabs/UI_UnitListItem_Valet")) as UnityEngine.GameObject;
        itemObj.transform.parent = this.m_UnitListItemParent.transform;
        itemObj.transform.localScale = UnityEngine.Vector3.one;
        itemObj.transform.localPosition = UnityEngine.Vector3.zero;
        this.m_UnitListItem = itemObj.GetComponent<UI_UnitListItem>();
        this.m_UnitListItem.Open(this.m_Unit, UI_UnitListItem.ParamShowType.None, false, false);
        this.m_UnitListItem.m_OnClick = onButtonIcon;
        // Each long press creates a new tree at y −1500 with zero scale, and nothing in this
        // method scales or moves it afterwards. The tree's m_OnClose destroys only that tree.
        this.m_UnitListItem.m_OnLongPress = delegate(UI_UnitListItem item) {
            UnityEngine.GameObject treeObj = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("UI/Prefabs/SoulBoard/UI_UnitEnhanceTree")) as UnityEngine.GameObject;
            treeObj.transform.parent = this.transform;
            treeObj.transform.localScale = UnityEngine.Vector3.zero;
            treeObj.transform.localPosition = new UnityEngine.Vector3(0f, -1500f, 0f);
            UI_UnitEnhanceTree tree = treeObj.GetComponent<UI_UnitEnhanceTree>();
            tree.m_OnClose = delegate {
                UnityEngine.Object.Destroy(tree.gameObject);
            };
        };
    }
    /// <summary>
    /// Handles clicks by object name; only the name Button is handled.
    /// </summary>
    private void OnButton(UnityEngine.GameObject buttonObj) {
        switch (buttonObj.name) {
            case "Button":
                if (this.m_OnButtonWeapon != null) {
                    this.m_OnButtonWeapon(this);
                }
                break;
        }
    }
}
