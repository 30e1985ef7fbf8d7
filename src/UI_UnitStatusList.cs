/// <summary>
/// Horizontal strip of unit status cards built from a unit list, with the current unit placed at
/// the origin. Open destroys any previous cards and creates one card per unit, spaced 320 units
/// apart on x. It wires each card's weapon button to m_OnButton and its icon to the unit detail
/// screen. When the centering component raises onStart with a card, m_OnCenter receives that card's
/// unit, and Open also raises it once for the current card.
/// </summary>
public class UI_UnitStatusList : UnityEngine.MonoBehaviour {
    [UnityEngine.SerializeField]
    private UIPanel m_UIPanel;
    [UnityEngine.SerializeField]
    private UICenterOnChild m_UICenterOfChild;
    public System.Action<UnitModel.Param> m_OnCenter;
    public System.Action<UnitModel.Param> m_OnButton;
    public System.Collections.Generic.List<UI_UnitStatusListItem> m_Items = new System.Collections.Generic.List<UI_UnitStatusListItem>();
    public bool IsValid {
        get {
            return this.m_Items.Count > 0;
        }
    }
    public UI_UnitStatusList() {
    }
    private void Awake() {
        // Subscribed in Awake and removed in OnDestroy, so the handler is detached when this
        // object is destroyed.
        this.m_UICenterOfChild.onStart += new System.Action<UnityEngine.GameObject>(this.OnCenterOfChild);
    }
    private void OnDestroy() {
        this.m_UICenterOfChild.onStart -= new System.Action<UnityEngine.GameObject>(this.OnCenterOfChild);
    }
    private void OnCenterOfChild() {
        this.OnCenterOfChild(this.m_UICenterOfChild.centeredObject);
    }
    private void OnCenterOfChild(UnityEngine.GameObject centeredObject) {
        UI_UnitStatusListItem statusItem = centeredObject.GetComponent<UI_UnitStatusListItem>();
        if (statusItem != null && this.m_OnCenter != null) {
            this.m_OnCenter(statusItem.m_Unit);
        }
    }
    public void Open(System.Collections.Generic.List<UnitModel.Param> units, int currentNo) {
        // An out-of-range index falls back to the first unit; with an empty list it becomes 0 and
        // no card is centered.
        if (currentNo >= units.Count) {
            currentNo = 0;
        }
        // Destroy takes effect at the end of the frame, so old cards can still exist while the new
        // ones are created.
        foreach (UI_UnitStatusListItem oldItem in this.m_Items) {
            UnityEngine.Object.Destroy(oldItem.gameObject);
        }
        this.m_Items.Clear();
        Util.ClearPanelScroll(this.m_UIPanel, UnityEngine.Vector3.zero);
        foreach (var entry in System.Linq.Enumerable.Select(units, (UnitModel.Param v, int i) => new { v, i })) {
            UnityEngine.GameObject obj = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("UI/Prefabs/UI_UnitStatusListItem")) as UnityEngine.GameObject;
            obj.transform.parent = this.m_UIPanel.transform;
            obj.transform.localScale = UnityEngine.Vector3.one;
            // x = 320 × (index − currentNo): with currentNo 2, unit 0 sits at −640, unit 2 at 0
            // and unit 3 at 320.
            obj.transform.localPosition = UnityEngine.Vector3.right * 320f * (entry.i - currentNo);
            UI_UnitStatusListItem statusItem = obj.GetComponent<UI_UnitStatusListItem>();
            statusItem.Open(entry.v, delegate(UI_UnitStatusListItem item) {
                if (this.m_OnButton != null) {
                    this.m_OnButton(item.m_Unit);
                }
            }, delegate(UI_UnitListItem item) {
                Singleton<OutGameManager>.I.Menu.OpenUnitDetail(item.m_Unit, null);
            });
            this.m_Items.Add(statusItem);
        }
        if (currentNo < this.m_Items.Count) {
            this.OnCenterOfChild(this.m_Items[currentNo].gameObject);
        }
    }
}
