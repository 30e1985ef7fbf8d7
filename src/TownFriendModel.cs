/*
 * Holds one page of the town friend list together with the page count; the request sends the page
 * number to fetch.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Network;

/// <summary>
/// 街の友人リスト.
/// </summary>
public class TownFriendModel : BaseModel
{
	public Param result = new Param();

	[Serializable]
	public class Param
	{
		public int pageNumMax;						///< 最大ページ数.
		public List<FriendInfo> friendInfoList = new List<FriendInfo>();
	}

	public class RequestFriendList
	{
		public static string path = "ajax/city/friendlist";			//< リクエストパス.
		public int page;								//< ページ.
	}
}
