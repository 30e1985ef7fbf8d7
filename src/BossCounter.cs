/*
 * Each frame counts the enemies that are bosses and not dead, and writes the count to the label; a
 * null enemy list leaves the old text.
 */
using System.Collections.Generic;
using UnityEngine;

public class BossCounter : MonoBehaviour {
	[SerializeField]
	UILabel label;

	void Start()
	{
	}
	
	void Update()
	{
		int bossCount = 0;

		List<Character> list = Singleton<CharacterManager>.I.GetEnemies();
		if (list == null) {
			return;
		}
		foreach (var character in list) {
			if (!character.stageEnemyData.data.IsBoss()) continue;
			if (character.IsDead()) continue;

			++bossCount;
		}

		label.text = bossCount.ToString();
	}
}
