using System.Collections.Generic;
using UnityEngine;
using Network;

/// <summary>
/// シリアル入力結果モデル.
/// </summary>
public class SerialInputModel : BaseModel
{
	/// <summary>
	/// Starts non-null so callers reading the message before a reply get an empty Param rather than
	/// a crash.
	/// </summary>
	public Param result = new Param();

	public class Param
	{
		public string message;
	}

	/// <summary>
	/// リクエスト.
	/// </summary>
	public class Request
	{
		public static string URL = "ajax/serial/input";

		/// <summary>
		/// シリアルID.
		/// </summary>
		public int id;
		/// <summary>
		/// シリアルコード.
		/// </summary>
		public string code;
	}
}

/// <summary>
/// シリアル入力結果モデル.
/// </summary>
public class SerialGiftInputModel : BaseModel
{
	/// <summary>
	/// The gift code path sits on this class itself and not on its Request type as in
	/// SerialInputModel.
	/// </summary>
	public static string URL = "ajax/campaign/inputgiftcode";

	// シリアル報酬アイテム情報
	public class GiftItem
	{
		// 報酬アイテム名
		public string name = string.Empty;
		// 個数
		public int num;
	}

	// パラメータ本体
	public class Param
	{
		// 成功したか
		public int success;
		// シリアルの名前
		public string name = string.Empty;
		// 報酬アイテムリスト
		public List<GiftItem> rewards = new List<GiftItem>();
	}
	public Param result = new Param();

	/// <summary>
	/// リクエスト.
	/// </summary>
	public class Request
	{
		/// <summary>
		/// シリアルコード.
		/// </summary>
		public string giftCode = string.Empty;
	}
}
