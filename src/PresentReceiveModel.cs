using System;
using System.Collections.Generic;

/// <summary>
/// Answer to receiving presents: how many were received, the player's status after it, and what
/// the presents granted (cards, weapons, accessories, units, retinues and the gift boxes to open).
/// </summary>
public class PresentReceiveModel : BaseModel
{
	public static string URL = "ajax/present/receive";

	public Param result = new Param();

	public class Param
	{
		public int receivePresentNum;
		public UserStatusModel.Param userStatus = new UserStatusModel.Param();
		public List<CardModel.Param> userCards = new List<CardModel.Param>();
		public List<WeaponModel.Param> userWeapons = new List<WeaponModel.Param>();
		public List<AccessoryModel.Param> userAccessories = new List<AccessoryModel.Param>();
		public List<UnitModel.Param> units = new List<UnitModel.Param>();
		public List<RetinueModel.Param> userRetinues = new List<RetinueModel.Param>();
		public List<PackageModel.Param> giftBoxItems = new List<PackageModel.Param>();
		public FragmentInfo fragment_info = new FragmentInfo();

		/// <summary>
		/// The player's fragments: how many character and weapon fragments are held (the menus
		/// show a badge while either is above 0).
		/// </summary>
		[Serializable]
		public class FragmentInfo
		{
			public int card_count;
			public int weapon_count;
		}
	}
}
