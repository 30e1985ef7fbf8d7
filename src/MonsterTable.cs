using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>The monsters of the quest: model, skills, resistances and races, by monster id.</summary>
public class MonsterTable
{
	public class Data
	{
		public int id;
		public int modelId;
		public List<int> skills = new List<int>();
		public float height = 1.0f;
		public int race;
		public int race2;
		public int race3;
		public int fireBlock;
		public int waterBlock;
		public int thunderBlock;
		public int darkBlock;
		public int lightBlock;
		public int slashBlock;
		public int stabBlock;
		public int beatBlock;
		public int magicBlock;
		public int knockBack1;
		public int knockBack2;
		public int knockBack3;
		public int faint;
		public int flame;
		public int slow;
		public int shock;
		public int poison;
		public int dark;
		public int freeze;
		public int sleep;
	}

	/// <summary>
	/// This table is shared by the whole game, and each Setup or Load replaces its contents.
	/// </summary>
	public static Dictionary<int, Data> Datas = new Dictionary<int, Data>();

	/// <summary>The monsters of the quest as the server sent them.</summary>
	public static void Setup(QuestGenerateModel.Param quest)
	{
		// Cleared first, so no monster from an earlier quest stays.
		Datas.Clear();
		foreach (QuestGenerateModel.Monster monster in quest.monsters)
		{
			// With a duplicate id, the later entry wins.
			Datas[monster.id] = monster;
		}
	}

	public static void Load(string path)
	{
		Datas.Clear();
		TextAsset text = Resources.Load(path) as TextAsset;
		// A missing or non-text resource leaves the table empty.
		if (text == null)
		{
			return;
		}
		foreach (Data data in JsonConvert.DeserializeObject<List<Data>>(text.text))
		{
			Datas[data.id] = data;
		}
	}
}
