// Stand-in for NGUI's UIRoot: the top of the UI, scaled so that the screen is manualHeight units
// tall: its world scale is 2/manualHeight, so the UI's world coordinates lie in about [-1, 1].
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public int manualHeight = 720;

	void Start()
	{
		Update();
	}

	void Update()
	{
		float s = 2f / manualHeight;
		transform.localScale = new Vector3(s, s, s);
	}
}
