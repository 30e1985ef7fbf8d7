/*
 * Describes the response listing all of a player's decks, cards, weapons, accessories, items and
 * pvp decks. Each list starts empty, so missing keys leave empty lists rather than null.
 */
using UnityEngine;
using System.Collections.Generic;

public class DeckAllListModel : BaseModel
{
	[System.Serializable]
	public class Param
	{
		public List<DeckModel.Param> decks = new List<DeckModel.Param>();
		public List<CardModel.Param> cards = new List<CardModel.Param>();
		public List<WeaponModel.Param> weapons = new List<WeaponModel.Param>();
		public List<AccessoryModel.Param> accessories = new List<AccessoryModel.Param>();
		public List<ItemModel.Param> items = new List<ItemModel.Param>();
		public List<PVPModel.PVPItem.Target.Opp_Pvp_Deck> pvp_deck = new List<PVPModel.PVPItem.Target.Opp_Pvp_Deck>();
	}
	
	public Param result = new Param();
	public static new string URL = "ajax/deck/alllist";
}
