using UnityEngine;

/// <summary>In a co-op game, sends its monster's hates to the others every EmissionInterval seconds.</summary>
public class SyncHateEventEmitter : MonoBehaviour
{
	public float EmissionInterval = 1.0f;
	public Coop_Model_Hate lastPacket;

	float elapsed;

	void Update()
	{
		elapsed += Time.deltaTime;
		Character chara = GetComponent<Character>();
		if (elapsed < EmissionInterval || chara == null || !Singleton<StageManager>.IsValid())
		{
			return;
		}
		elapsed = 0.0f;
		Coop_Model_Hate packet = new Coop_Model_Hate();
		packet.HateMap.AddRange(chara.HateMap);
		packet.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(chara);
		lastPacket = packet;
	}
}
