/// <summary>
/// Gacha assets: UI_GachaFragmentCrystal names GachaModel.GachaAssets (as GachaAssets) and uses none
/// of its members.
/// </summary>
public class GachaModel : BaseModel
{
	public class GachaAssets
	{
	}
}
