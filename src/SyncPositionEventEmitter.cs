using UnityEngine;

/// <summary>In a co-op game, sends its stage object's place to the others every EmissionInterval seconds.</summary>
public class SyncPositionEventEmitter : MonoBehaviour
{
	public float EmissionInterval = 0.2f;
	public Coop_Model_Position lastPacket;

	float elapsed;

	void Update()
	{
		elapsed += Time.deltaTime;
		if (elapsed < EmissionInterval || !Singleton<StageManager>.IsValid())
		{
			return;
		}
		elapsed = 0.0f;
		Coop_Model_Position packet = new Coop_Model_Position();
		packet.position = transform.position;
		packet.direction = transform.eulerAngles.y;
		packet.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(GetComponent<StageObject>());
		lastPacket = packet;
	}
}
