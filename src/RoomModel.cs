/*
 * Describes the data exchanged for a multiplayer room. The result Param nests the lobby, its slots
 * and each member's user info and gear, while every Request class pairs a static relative path
 * with the fields to send. Four of the join requests share the "ajax/coop/apply" path and differ
 * only in which fields they carry, so the field set chooses the kind of join. UserInfo's lookup
 * methods scan their arrays by id string and return the first match.
 */
using System.Collections.Generic;
using UnityEngine;
using Network;
using Quest;

/// <summary>
/// マルチ 部屋データモデル.
/// </summary>
public class RoomModel : BaseModel
{
	/// <summary>
	/// Created empty so result is not null before a response fills it, though the nested references
	/// such as userLobby stay null until then.
	/// </summary>
	public Param result = new Param();

	public class Param
	{
		public UserLobby userLobby;
		public QuestModel.Param questInfo;
		public LocationModel.Param locationInfo;
		public bool isUseMessagePack;
		public PublishInfo publishInfo;
	}

	public class UserLobby
	{
		public string id;
		public int hostUserId;
		public List<SlotInfo> slotInfos;
		public int status;
		public int questId;
		public string wsHost;
		public List<int> wsPorts;
		public int expiredAt;
		public string partyNumber;
		public int createPartyVersion;
		public int questSyncVersion;
		public string inviteLink;
		/// <summary>
		/// Starts as an empty string, unlike the other strings here, which stay null until set.
		/// </summary>
		public string imeRoom = string.Empty;
		public string notice;
		public string message;
		public int openTwitter;
		public int hard;
		public int eventFlag;

		/// <summary>
		/// Any version of 1 or more counts as synced, so 0 or a negative value gives false; for
		/// example, 2 gives true.
		/// </summary>
		public bool isQuestSync { get { return this.questSyncVersion >= 1; } }
		/// <summary>
		/// True only when hard is exactly 1, so a value such as 2 reads as not hard; isEvent
		/// applies the same rule to eventFlag.
		/// </summary>
		public bool isHard { get { return this.hard == 1; } }
		public bool isEvent { get { return this.eventFlag == 1; } }

		/// <summary>
		/// Values the int status field may hold; the field stays a plain int and is not checked
		/// against these names.
		/// </summary>
		public enum Status
		{
			WAITING = 10,	//	入室直後
			APPLIED = 20,	//	入場希望
			CANCELED = 30,	//	退室済
			PLAYING = 100,	//	遊戯中
			ENDED = 200,	//	終了
		}

		/// <summary>
		/// A null or empty inviteLink counts as absent, while a whitespace-only link counts as
		/// present.
		/// </summary>
		public bool isExistInviteLink()
		{
			return !(string.IsNullOrEmpty(this.inviteLink));
		}
	}

	public class SlotInfo
	{
		public int status;
		public UserInfo userInfo;

		public enum Status
		{
			WAITING = 10,	//	入室直後
			APPLIED = 20,	//	入場希望
		}
	}

	public class UserInfo
	{
		public int userId;
		public string token;
		public string name;
		public int level;
		public string bpName;
		public int vipLevel;
		public List<RetinueModel.Param> retinueSlots = new List<RetinueModel.Param>();
		public List<FriendRetinueModel.Param> equipedRetinues = new List<FriendRetinueModel.Param>();
		public int followInfo;
		public string seq;
		public Equipment equipment;
		public CardModel.Param card;
		public WeaponModel.Param weapon;
		public AccessoryModel.Param accessory;
		public UserStatusModel.AddParameter addParameter;
		public Equipment[] equipments;
		public CardModel.Param[] cards;
		public WeaponModel.Param[] weapons;
		public AccessoryModel.Param[] accessories;

		/// <summary>
		/// Scans weapons in order and returns the first entry whose uwId equals the given id. When
		/// the array is null or nothing matches, it returns WeaponModel.GetDefaultWeapon for
		/// weaponType rather than null here.
		/// </summary>
		public WeaponModel.Param GetWeapon(string uwId, Refer.WeaponType weaponType)
		{
			if (weapons != null)
			{
				foreach (WeaponModel.Param paramWeapon in weapons)
				{
					if (paramWeapon.uwId == uwId)
					{
						return paramWeapon;
					}
				}
			}
			return WeaponModel.GetDefaultWeapon(weaponType);
		}

		/// <summary>
		/// Works like GetWeapon but returns null on a miss or when accessories is null, so callers
		/// must null-check the result; GetCard does the same for cards.
		/// </summary>
		public AccessoryModel.Param GetAccessory(string uaId)
		{
			if (accessories != null)
			{
				foreach (AccessoryModel.Param paramAccessory in accessories)
				{
					if (paramAccessory.uaId == uaId)
					{
						return paramAccessory;
					}
				}
			}
			return null;
		}

		public CardModel.Param GetCard(string ucId)
		{
			if (cards != null)
			{
				foreach (CardModel.Param paramCard in cards)
				{
					if (paramCard.ucId == ucId)
					{
						return paramCard;
					}
				}
			}
			return null;
		}
	} // end class UserInfo

	public class Equipment
	{
		public string eid;
		public string ucid;
		public string uwid;
		public string uaid;
	}

	public class PublishInfo
	{
		public int slotState1;
		public int slotState2;
		public int slotState3;
		public int availableNum;
	}


	public class RequestCreate
	{
		public static string path = "ajax/coop/create";

		public int questId;
		public string token;
		public int gt;
		/// <summary>
		/// An alias for gt, so reading or writing gameType reads or writes the same field.
		/// </summary>
		public int gameType{ get{return gt;} set{gt=value;} }
		public int hard;
	}

	public class RequestJoin
	{
		/// <summary>
		/// This path is shared with RequestJoinWithCode and both random-join requests, so which
		/// request object is sent decides the join mode.
		/// </summary>
		public static string path = "ajax/coop/apply";

		public int questId;
		public string partyNumber;
		public int gt;
		public int gameType{ get{return gt;} set{gt=value;} }
	}

	public class RequestAutoJoin
	{
		public static string path = "ajax/coop/autoapply";

		public int questId;
	}

	public class RequestOpenRoom
	{
		public static string path = "ajax/coop/publish";

		public string id;
	}

	public class RequestJoinWithCode
	{
		public static string path = "ajax/coop/apply";

		public string inviteMultiCode;
		public int gt;
		public int gameType{ get{return gt;} set{gt=value;} }
	}

	public class RequestJoinRandomDifficulty
	{
		public static string path = "ajax/coop/apply";

		public bool isRandom;
		public int locationId;
		public int difficulty;
		public int gt;
		public int gameType{ get{return gt;} set{gt=value;} }
	}

	public class RequestJoinRandomQuest
	{
		public static string path = "ajax/coop/apply";

		public bool isRandom;
		public bool isMutualFollow;
		public int hard;
		public int questId;
		public int gt;
		public int gameType{ get{return gt;} set{gt=value;} }
	}

	public class RequestRoomInfo
	{
		public static string path = "ajax/coop/server";

		public string id;
		public int gt;
		public int gameType{ get{return gt;} set{gt=value;} }
	}

	public class RequestLeave
	{
		public static string path = "ajax/coop/cancel";

		public string id;
		public int gt;
		public int gameType{ get{return gt;} set{gt=value;} }
	}
}
