using System;

/// <summary>
/// Another player as the server lists him: a friend, a quest helper, a guild member or applicant,
/// a ranking row. The unit shown for him is his card with his weapon.
/// </summary>
[Serializable]
public class FriendInfo
{
	public UserInfoModel.Param userInfo = new UserInfoModel.Param();
	public UserStatusModel.Param userStatus = new UserStatusModel.Param();
	public CardModel.Param card;
	public WeaponModel.Param weapon;
	/// <summary>
	/// The unit built from card and weapon on first read of Unit, or the one set in its place.
	/// </summary>
	public UnitModel.Param equipment;

	public bool following;
	public bool follower;
	public int noReadNum;
	/// <summary>
	/// 1 on the "no helper" row of a helper list.
	/// </summary>
	public int nobodyState;
	public int isPermitted;
	public int forceLeaderSkill;

	public bool IsNobody { get { return nobodyState > 0; } }
	public bool IsPermitted { get { return isPermitted != 0; } }
	public bool ForceLeaderSkill { get { return forceLeaderSkill != 0; } }

	public UnitModel.Param Unit
	{
		get
		{
			if (equipment == null && card != null)
			{
				equipment = new UnitModel.Param();
				equipment.Card = card;
				equipment.Weapon = weapon;
			}
			return equipment;
		}
		set { equipment = value; }
	}
}
