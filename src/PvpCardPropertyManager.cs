/*
 * Holds four per-card-type multipliers (HP, damage, reduction and healing) in static arrays sized
 * to the player's job count plus one. Load fills them from text, Clear sets every entry to 1.0 and
 * the getters return 1.0 for types past the end; until Load or Clear runs, entries are 0.
 */
using System;

public class PvpCardPropertyManager
{
	private static float[] vec_HP = new float[Singleton<GlobalDataManager>.I.m_Player.status.jobNum + 1];
	private static float[] vec_Damage = new float[Singleton<GlobalDataManager>.I.m_Player.status.jobNum + 1];
	private static float[] vec_Reduce = new float[Singleton<GlobalDataManager>.I.m_Player.status.jobNum + 1];
	private static float[] vec_Heal = new float[Singleton<GlobalDataManager>.I.m_Player.status.jobNum + 1];
	public PvpCardPropertyManager ()
	{
	}

	public static float GetHPRate(int cardType)
	{
		// With jobNum 4 the arrays hold indexes 0 to 4, so type 5 or higher gets the neutral rate
		// 1.0.
		if (cardType >= Singleton<GlobalDataManager>.I.m_Player.status.jobNum + 1) {
			return 1.0f;
		}
		return vec_HP[cardType];
	}
	
	public static float GetDamageRate(int cardType)
	{
		if (cardType >= Singleton<GlobalDataManager>.I.m_Player.status.jobNum + 1) {
			return 1.0f;
		}
		return vec_Damage[cardType];
	}
	
	public static float GetReduceRate(int cardType)
	{
		if (cardType >= Singleton<GlobalDataManager>.I.m_Player.status.jobNum + 1) {
			return 1.0f;
		}
		return vec_Reduce[cardType];
	}

	public static float GetHealRate(int cardType)
	{
		if (cardType >= Singleton<GlobalDataManager>.I.m_Player.status.jobNum + 1) {
			return 1.0f;
		}
		return vec_Heal[cardType];
	}

	public static void Clear()
	{
		
		for (int i = 0; i < Singleton<GlobalDataManager>.I.m_Player.status.jobNum + 1; i++) {
			vec_HP[i] = 1.0f;
			vec_Damage[i] = 1.0f;
			vec_Reduce[i] = 1.0f;
			vec_Heal[i] = 1.0f;
		}
	}

	public static void Load (string content)
	{
		 
		string[] list = content.Split ('\n');
		 
		// The first three lines and the last split element are never parsed. A line
		// "2,12000,9500,10000,0" sets type 2 to HP 1.2, damage 0.95, reduce 1.0 and heal 0.
		for (int i = 3; i < list.Length - 1; i++) {
			string[] item = list [i].Split (',');
		 
			// The first field is used directly as the array index; types with no line keep their
			// earlier values.
			int row = int.Parse (item [0]);
			float item_HP = int.Parse (item [1]) / 10000.0f;
			float item_Damage = int.Parse (item [2]) / 10000.0f;
			float item_Reduce = int.Parse (item [3]) / 10000.0f;
			float item_Heal = int.Parse (item [4]) / 10000.0f;
			 
			vec_HP [row] = item_HP;
			vec_Damage [row] = item_Damage;
			vec_Reduce [row] = item_Reduce;
			vec_Heal [row] = item_Heal;
		}
	}
}
