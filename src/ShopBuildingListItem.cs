using UnityEngine;

/// <summary>
/// ショップの建物リストの一項目: 建物の名前と値段 (倉庫なら預けている数とレベル).
/// </summary>
public class ShopBuildingListItem : MonoBehaviour
{
	[SerializeField] private UILabel nameLabel = null;
	[SerializeField] private UILabel valueLabel = null;

	public int BuildingId { get; private set; }								// 建物ID
	public TownModel.BuiltBuildingInfo BuiltBuilding { get; private set; }	// 倉庫から出す建物 (倉庫以外は null)
	public ShopMenu.Category Category { get; private set; }

	public void Setup(ShopMenu.Category category, BuildingModel.Param param, TownModel.BuiltBuildingInfo built, int num)
	{
		Category = category;
		BuildingId = param.bId;
		BuiltBuilding = built;
		nameLabel.text = param.name;
		if (built != null)
		{
			// A kept building shows the CMN_LV text, its level and how many are kept, e.g. level 3
			// and num 2 give the text then "3 x2".
			valueLabel.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_LV) + built.bLevel + " x" + num;
		}
		else
		{
			BuildingModel.BuildingInfo info = param.cityBuildlingLevelMasterArr.Find(o => o.bLevel == 1);
			// A shop item shows its level 1 price: crystals when above zero, else money. With no
			// level 1 entry the label is empty.
			valueLabel.text = (info == null) ? string.Empty : (0 < info.crystal ? info.crystal.ToString() : info.money.ToString());
		}
	}
}
