// Stand-in for NGUI's UIRoot: the top of the UI, scaled so that the screen is manualHeight units
// tall.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public int manualHeight = 720;
}
