/// <summary>
/// Unit select list variant that adds only a serialized total-price label.
/// </summary>
public class UI_UnitSellList : UI_UnitSelectList {
    [UnityEngine.SerializeField]
    protected UILabel m_LabelTotalPrice;
    public UI_UnitSellList() {
    }
}
