/// <summary>
/// The request may name an asset; the response returns an enable flag and an asset name.
/// </summary>
public class TownTalkAssetNameModel : BaseModel
{
	public class Param
	{
		public int				enable;
		public string			assetName;
	}

	// リクエスト
	public class Request
	{
		public static string path = "ajax/city/script";
		public string				assetName;				// 指定するとenable=0指定でも取得する
	}

	public Param	result = new Param();
}
