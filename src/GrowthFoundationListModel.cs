/*
 * Response model for the growth foundation list: whether it was bought, its gold cost and reward,
 * and one reward row per grade.
 */
using System.Collections.Generic;

public class GrowthFoundationListModel : BaseModel
{
	public static string URL = "ajax/growthfoundation/list";
	
	public GrowthFoundationListModel.Param result;
	public class Param
	{
		// 購入状態
		public bool bought;
		// 必要ゴールド
		public int requireGold;
		// 報酬ゴールド
		public int rewardGold;
		// 基盤報酬
		public List<FoundationReward> foundationRewards = new List<FoundationReward>();
	}
	
	public class FoundationReward
	{
		// 基盤ID
		public int grade;
		// 到達可能レベル
		public int level;
		// 報酬ゴールド
		public int gold;
		// 受取状態 0:受け取り可能 1:受け取り済み 2:受け取り不可
		public int status;
	}
}
