/*
 * Holds one exploration's server state and derives live remaining time and progress from it,
 * measuring elapsed time from updatedTime, which defaults to when the Param is created.
 */
using System;

/// <summary>
/// ユーザー探索モデル。
/// </summary>
public class UserExploreModel : BaseModel
{
	// 結果格納オブジェクト。
	public Param result = new Param();
	
	public class Param
	{
		public int deckNo;
		public int exploreId;
		public string restTime;
		public string spendTime;
		public string endDate;
		public int status;
		public int hasQuest;
		public int questId;
		public int explorePoint;
		public DeckModel.Param deck = new DeckModel.Param();
		public QuestModel.Param questInfo = new QuestModel.Param();
		public LocationModel.Param locInfo = new LocationModel.Param();
		public DateTime updatedTime = DateTime.Now;

		public Status CurrentStatus
		{
			get { return (Status)status; }
			set { status = (int)value; }
		}

		/// <summary>
		/// クエストを持っているかどうか。
		/// </summary>
		public bool HasQuest
		{
			get
			{
				return hasQuest == 1;
			}
		}
		
		/// <summary>
		/// Null or empty restTime yields zero; otherwise "00:10:00" with 4 minutes elapsed gives 6
		/// minutes, and the result turns negative once elapsed time passes restTime.
		/// </summary>
		public TimeSpan GetRestTime()
		{
			if(string.IsNullOrEmpty(restTime)) return TimeSpan.Zero;

			TimeSpan diff = DateTime.Now - updatedTime;
			
			// サーバーから返ってきた値からdiff分を引く。
			TimeSpan restTimeSpan = TimeSpan.Parse(restTime) - diff;
			
			return restTimeSpan;
		}
		
		public float GetRestTimeRatio()
		{
			TimeSpan restTime = GetRestTime();
			TimeSpan origRestTime = TimeSpan.Parse(spendTime) + TimeSpan.Parse(this.restTime);
			// With spendTime 5 minutes, restTime 10 minutes and 4 minutes elapsed, this is 1 -
			// 6/15 = 0.6.
			float ratio = 1 - ((float)restTime.Ticks / (float)origRestTime.Ticks);
			return ratio;
		}
		
		// 探索ステータス
		public enum Status
		{
			End			= 0,	// 終了(成功・失敗)
			Progress	= 1,	// 進行中
			Complete	= 2,	// 完了(残りギフトを受け取る)
			MapKeep		= 3,	// マップ開放(10階毎)
		}
	}
}
