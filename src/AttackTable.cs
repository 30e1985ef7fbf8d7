using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The attacks of the quest: each attack names the action it plays and the hits it deals. The quest's
/// data from the server fills it (Setup); PvP reads it from the game's resources (Load).
/// </summary>
public class AttackTable
{
	/// <summary>One hit of an attack: what it deals (value of type), to whom (target) and its effect.</summary>
	public class HitData
	{
		public int attackId;
		public int orderId;
		public int type;		// Refer.ValueType
		public int value;
		public int effect;		// Refer.Status or HitTable.HitType
		public int target;		// Refer.AttackTarget
		public int targetType;	// Refer.RaceType or a race
		public int elem;		// Refer.ElementType
		public int elemAtk;
		public int attribute;	// Refer.WeaponAttribute
		public int stat;		// Refer.AbnormalState
		public int num0;
		public int num1;
		public int num2;
		public float adjust = 1.0f;
		public int knockBackSpeed;
		public bool isLongRange;

		public int Num0
		{
			get { return num0; }
		}

		public float Num1
		{
			get { return num1; }
		}

		public bool IsLongRange
		{
			get { return isLongRange; }
		}
	}

	public class Data
	{
		public int id;
		public string actionId;
		public List<int> effectIds = new List<int>();
		public List<HitData> hitDatas = new List<HitData>();
	}

	public enum AttackEffect
	{
		ALWAYS_HIT_ATTACK = 200,
	}

	public static Dictionary<int, Data> Datas = new Dictionary<int, Data>();

	public static void Setup(QuestGenerateModel.Param quest)
	{
		Setup(quest.attacks);
	}

	/// <summary>Takes the attacks as the server sent them; each hit learns its attack and order.</summary>
	public static void Setup(List<QuestGenerateModel.Attack> attacks)
	{
		Datas.Clear();
		if (attacks == null)
		{
			return;
		}
		foreach (QuestGenerateModel.Attack attack in attacks)
		{
			Add(attack);
		}
	}

	static void Add(Data data)
	{
		if (data == null)
		{
			return;
		}
		for (int i = 0; i < data.hitDatas.Count; ++i)
		{
			data.hitDatas[i].attackId = data.id;
			data.hitDatas[i].orderId = i;
		}
		Datas[data.id] = data;
	}

	/// <summary>Reads the table from a JSON list of attacks under the game's resources.</summary>
	public static void Load(string path)
	{
		Datas.Clear();
		TextAsset text = Resources.Load(path) as TextAsset;
		if (text == null)
		{
			return;
		}
		foreach (Data data in JsonConvert.DeserializeObject<List<Data>>(text.text))
		{
			Add(data);
		}
	}

	/// <summary>PvP damage adjusts: a JSON object of attack id to the factor each of its hits deals.</summary>
	public static void LoadPvpAdjustData(string path)
	{
		TextAsset text = Resources.Load(path) as TextAsset;
		if (text == null)
		{
			return;
		}
		foreach (KeyValuePair<int, float> adjust in JsonConvert.DeserializeObject<Dictionary<int, float>>(text.text))
		{
			Data data;
			if (Datas.TryGetValue(adjust.Key, out data))
			{
				foreach (HitData hit in data.hitDatas)
				{
					hit.adjust = adjust.Value;
				}
			}
		}
	}

	/// <summary>The effects the attacks of the quest may play, each once.</summary>
	public static List<int> GetEffectIds(QuestGenerateModel.Param quest)
	{
		List<int> ids = new List<int>();
		foreach (Data data in Datas.Values)
		{
			foreach (int id in data.effectIds)
			{
				if (!ids.Contains(id))
				{
					ids.Add(id);
				}
			}
		}
		return ids;
	}
}
