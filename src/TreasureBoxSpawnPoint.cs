/*
 * Spawn point that places a treasure box for in-game treasure data. The data's rarity 0 to 2 picks
 * a placement object, and the box is placed at this point's pose and event ID, then tagged with
 * treasureId and the data.
 */
using UnityEngine;

public class TreasureBoxSpawnPoint : StageEvent
{
	[System.Serializable]
	public class SaveData : StageEvent.SaveData
	{
		/// <summary>
		/// -1 marks an unset treasure ID.
		/// </summary>
		public int treasureId = -1;
	}
	
	public SaveData CreateSaveData()
	{
		SaveData data = new SaveData();
		data.SetParam(this);
		data.treasureId = treasureId;
		return data;
	}
	
	public int treasureId = -1;

	public TreasureBox PopTreasureBox(InGameManager.TreasureBox data)
	{
		TreasureBox treasureBox = null;

		// Rarities outside 0 to 2 give no box. A rarity of 2 maps to placement type 3.
		if (data.data.rarity < 0 || data.data.rarity > 2) {
			return null;
		}
		// A placement that is not a TreasureBox turns into null here and is then rejected.
		treasureBox = StageManager.I.PopPlacementObject(data.data.rarity + 1, myTransform.position, myTransform.rotation, myTransform.localScale, EventID) as TreasureBox;
		if(treasureBox == null) {
			return null;
		}
		treasureBox.treasureId = treasureId;
		treasureBox.inGameTreasureBox = data;
		
		return treasureBox;
	}

}
