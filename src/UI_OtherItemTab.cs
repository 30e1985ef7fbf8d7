/*
 * Sets the inherited not-found label to this tab's localized message on start.
 */
using UnityEngine;

using Message;

public class UI_OtherItemTab : UI_ItemTab
{

#region override.

	// Use this for initialization
	void Start()
	{
		m_LabelItemNotFound.text = Singleton<MessageManager>.I.GetLocallizeMessage (
			Localize_msg.UI_OtherItemTab
		);
	}

#endregion
}
