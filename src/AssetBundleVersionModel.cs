/// <summary>
/// アセットバンドルのバージョン一覧: whether the assets come in split bundles (one per asset) or in
/// the union bundle of each kind.
/// </summary>
public class AssetBundleVersionModel : BaseModel
{
	public static string URL = "ajax/assetbundle/versionlist";

	public bool useSplitBundle;
}
