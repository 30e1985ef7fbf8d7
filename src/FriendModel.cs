using System;
using System.Collections.Generic;

/// <summary>
/// One page of the friend list, and the follow, unfollow and follower deletion answers that
/// change one entry of it.
/// </summary>
public class FriendModel : BaseModel
{
	public Param result = new Param();

	/// <summary>A page of the players the player follows (FollowURL) or is followed by (FollowerURL).</summary>
	public class RequestFriendList
	{
		public static string FollowURL = "ajax/friend/followlist";
		public static string FollowerURL = "ajax/friend/followerlist";
		public int page;
	}

	[Serializable]
	public class Param
	{
		public int pageNumMax;
		public List<FriendInfo> friendInfoList = new List<FriendInfo>();
	}
}

public class FriendFollowSendParam
{
	public int friendUserId;
}

public class FriendUnfollowSendParam
{
	public int friendUserId;
}

public class FriendFollowModel : BaseModel
{
	public static string URL = "ajax/friend/follow";
}

public class FriendUnfollowModel : BaseModel
{
	public static string URL = "ajax/friend/unfollow";
}

public class FriendDeleteFollowModel : BaseModel
{
	public static string URL = "ajax/friend/deletefollower";
}
