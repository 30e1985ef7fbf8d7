/*
 * Receives the explore-deck update response: result holds refreshed explore entries and card data,
 * both starting as empty lists.
 */
using System.Collections.Generic;

/// <summary>
/// 隊列更新モデル。
/// </summary>
public class UpdateExploreDeck : BaseModel
{
	// 結果格納オブジェクト。
	public Param result = new Param();
	
	/// <summary>
	/// URL取得。
	/// </summary>
	public static string URL = "ajax/explore/updatedeck";

	public class Param
	{
		public List<UserExploreModel.Param> userExplores = new List<UserExploreModel.Param>();
		public List<CardModel.Param> cards = new List<CardModel.Param>();
	}

}
