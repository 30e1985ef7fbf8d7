/*
 * Holds the reply of the random quest generation call: the quest info plus the card and weapon
 * lists that make up its units. The units list is built on demand from those two lists.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 「ダウンロードクエスト自動生成」API
/// </summary>
public class DownLoadQuestGenerateModel : BaseModel
{ 
	public  const  string 	DL_ADDRS     = "ajax/randquest/genrandquest";
	public DownLoadQuestGenerateModel.Param result  = new DownLoadQuestGenerateModel.Param();
	//クエスト確認用パラメータ
    [System.Serializable]
    public class Param
    {
		public QuestGenerateModel.Param questinfo = null;
		private List<UnitModel.Param> _units;
		
		public List<CardModel.Param> cards = new List<CardModel.Param>();
		public List<WeaponModel.Param> weapons = new List<WeaponModel.Param>();
		
		public List<UnitModel.Param> units
		{
			get
			{
				// Built once and cached; later edits to cards or weapons are not reflected.
				if(_units == null)
				{
					_units = new List<UnitModel.Param>();
					for(int i = 0, n = cards.Count; i < n; i ++)
					{
						UnitModel.Param unit = new UnitModel.Param();
						unit.m_CachedCard 	 = cards[i];
						// Pairs cards and weapons by index, so weapons needs at least as many
						// entries as cards or the indexer throws.
						unit.m_CachedWeapon  = weapons[i];
						unit.m_CachedTownParam = new UnitModel.Param.TownParamInfo();
						_units.Add(unit);
					}
				}
				 return _units;
			}
		}
		
		public Param() {}
    }
}
