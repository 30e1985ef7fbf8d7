using UnityEngine;


/// <summary>
/// The check and send endpoints share this class; SendParam is the body for SendURL.
/// </summary>
public class CheckChatModel : BaseModel
{
	public static string URL = "/ajax/chat/check";
	public static string SendURL = "/ajax/chat/send";

	public Param result = new Param();
    public class SendParam
    {
        /// <summary>
        /// The crystal count the client holds when sending.
        /// </summary>
        public int crystal = 0;
    }

	public class Param
	{
		/// <summary> 現在の残り無料回数 </summary>
		public int restFreeTimes = 0;
		/// <summary> 前回の有料チャット回数 </summary>
		public int nextCostNumber = 0;
		/// <summary> 現在の次回料金消費タイミングの回数 </summary>
		public int nextChatInterval = 0;
		/// <summary> 現在のユーザースターポイント </summary>
		public int currCrystal = 0;
	};
}
