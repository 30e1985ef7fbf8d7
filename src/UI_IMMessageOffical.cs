/*
 * Official notice row: shows the title for the notice's category, the text and the send time, and
 * sizes itself to the printed text.
 */
using System.Collections.Generic;
using UnityEngine;

public class UI_IMMessageOffical : UI_IMMessage
{
	
	[SerializeField]
	private List<UILabel> titleLabels;
	
	[SerializeField]
	private UILabel timeLabel;
	
	public override void Open(IMMessageBase message, bool onlyShowBubble)
	{
		// Base Open is not called, so no name, avatar, partition marker or collider change is
		// applied.
		this.message = message;
		titleLabels.ForEach (v => v.gameObject.SetActive (false));
		// Category is 1-based: category 1 selects titleLabels[0].
		titleLabels [((IMMessageOffical)message).content.category - 1].gameObject.SetActive (true);
		textLabel.text = message.getContent ();
		timeLabel.text = string.Format ("{0:MM/dd HH:mm}", message.SendTime);
	}
	
	public override float getHeight ()
	{
		// Base height 160 plus the text's printed height, so 40 pixels of text gives 200.
		return textLabel.printedSize.y + 160;
	}
	
}
