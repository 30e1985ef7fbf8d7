/*
 * Bobs the object along local Z around its start position with amplitude 1, one sine cycle every 2
 * seconds of 3D time.
 */
using UnityEngine;

public class UI_AreaEventShip : MonoBehaviour
{
    private float timer = 0f;
    private Vector3 localBasePos;

	void Start()
	{
		this.localBasePos = transform.localPosition;
    }

	void Update()
	{
		transform.localPosition = this.localBasePos + new Vector3(0f, 0f, Mathf.Sin(Mathf.Deg2Rad * timer * 180f) * 1f);

		timer += Singleton<TimeManager>.I.DeltaTime3D;
		// 360 is a multiple of the 2-second period, so the wrap causes no jump.
		if( 360f < timer )
		{
			timer -= 360f;
		}
	}
}
