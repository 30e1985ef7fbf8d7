/*
 * Each frame shows on the label how many flag switches the stage manager reports as invalid,
 * skipping the frame when there is no stage manager or no list.
 */
using System.Collections.Generic;
using UnityEngine;

public class FlagCounter : MonoBehaviour {
	[SerializeField]
	UILabel label;

	void Start()
	{
	}

	void Update()
	{
		if (!Singleton<StageManager>.IsValid()) {
			return;
		}

		List<FlagSwitch> list = Singleton<StageManager>.I.GetInvalidFlagSwitchObject();
		if (list == null) {
			return;
		}

		label.text = list.Count.ToString();
	}
}
