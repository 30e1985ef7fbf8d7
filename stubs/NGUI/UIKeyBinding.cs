// Stand-in for NGUI's UIKeyBinding: a key (the back key, Escape) that taps its button.
using UnityEngine;

public class UIKeyBinding : MonoBehaviour
{
	public KeyCode keyCode = KeyCode.None;

	void Update()
	{
		if (keyCode != KeyCode.None && Input.GetKeyUp(keyCode))
			gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
	}
}
