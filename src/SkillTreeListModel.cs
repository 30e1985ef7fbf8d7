/*
 * Holds a card's skill tree, with per-skill learn state, grid position and learn cost, plus exceed
 * costs and exceed stat bonuses. Wrapper properties over raw int fields give enum and Vector3
 * views of the data, and the list-valued aliases return the same list instances as their fields.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Network;

/// <summary>
/// スキルツリー一覧モデル.
/// </summary>
public class SkillTreeListModel : BaseModel
{
	public static string URL = "ajax/skilltree/list";

	public Param result = new Param();
	[Serializable]
	public class Param
	{
		public List<Skill> skillTree = new List<Skill>();

		public List<Skill> skills {
			get {
				return this.skillTree;
			}
		}

		public DeckUserCardDetailModel.CardDetail cardDetail = new DeckUserCardDetailModel.CardDetail();

		public List<ExceedCost> exceedCost = new List<ExceedCost>();

		public ExceedAddParam exceedAddParam = new ExceedAddParam();
	}

	[Serializable]
	public class Skill
	{
		public int no;
		public int learnStatus;

		public enum LearnStatusIndex
		{
			Lock = 0,
			Learnable = 1,
			Learned = 2,
			/// <summary>
			/// Not to be learned until the character's limit is broken.
			/// </summary>
			NotLearnTradeSeal = 3,
		}

		/// <summary>
		/// Casts both ways with no range check, so learnStatus 5 yields an unnamed enum value and
		/// IsLearned returns false for it.
		/// </summary>
		public LearnStatusIndex LearnStatus
		{
			get{ return (LearnStatusIndex)learnStatus;}
			set{ learnStatus = (int)value;}
		}

		public int type;
		public string typeName;
		public int effectType;
		public string effectTypeName;
		public int baseVal;
		public int posX;
		public int posZ;
		/// <summary>
		/// Maps posZ onto the Vector3 y axis and fixes z at 0, so posX 3 and posZ 7 give (3, 7, 0)
		/// for use on a flat 2D layout.
		/// </summary>
		public Vector3 pos {
			get {
				return new Vector3 ((float)posX, (float)posZ, 0);
			}
		}

		[Serializable]
		public class LearnCost
		{
			public int crystalNum;
			public int soul;

			public List<ItemModel.Param> itemCost = new List<ItemModel.Param>();

			/// <summary>
			/// Returns the itemCost list itself, so edits through items change itemCost.
			/// </summary>
			public List<ItemModel.Param> items {
				get {
					return this.itemCost;
				}
			}
		}

		public LearnCost learnCost = new LearnCost();

		public int prevNo;

		/// <summary>
		/// True only for learnStatus 2; Learnable, Lock and NotLearnTradeSeal all give false.
		/// </summary>
		public bool IsLearned()
		{
			return LearnStatus == LearnStatusIndex.Learned;
		}
	}

	[Serializable]
	public class ExceedCost
	{
		public int exceedType;
		public int iId;
		public string name;
		public int num;
		public string timeInfo = string.Empty;
	}

	[Serializable]
	public class ExceedAddParam
	{
		public int hp;
		public int sp;
		public int atk;
		public int def;
		public int hit;
		public int agi;
	}
}
