/*
 * Holds the result of learning a skill-tree skill: the updated skills, items, cards, user status
 * and card detail, each created empty until filled.
 */
using System.Collections.Generic;
using UnityEngine;
using Network;

/// <summary>
/// スキルツリー スキル習得APIモデル.
/// </summary>
public class SkillTreeLearnSkillModel : BaseModel
{
	public static string URL = "ajax/skilltree/learnskill";

	public Param result = new Param();

	public class Param
	{
		public List<SkillTreeListModel.Skill> skillTree = new List<SkillTreeListModel.Skill>();

		/// <summary>
		/// Returns the same list instance as skillTree rather than a copy, so changes made through
		/// either name show in both.
		/// </summary>
		public List<SkillTreeListModel.Skill> skills {
			get {
				return this.skillTree;
			}
		}

		public List<ItemModel.Param> items = new List<ItemModel.Param> ();
		public List<CardModel.Param> cards = new List<CardModel.Param> ();
		public UserStatusModel.Param userStatus = new UserStatusModel.Param ();
		public DeckUserCardDetailModel.CardDetail cardDetail = new DeckUserCardDetailModel.CardDetail ();
	}
}
