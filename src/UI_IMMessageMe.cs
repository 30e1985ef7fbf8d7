/*
 * Own text message: after the base sizes the label, sets its x to 570 minus its width, so a
 * 200-wide label sits at x = 370.
 */
using UnityEngine;

/// <summary>
/// ゲーム内コミュニケーション：独自メッセージ表示（自身）クラス
/// </summary>
public class UI_IMMessageMe : UI_IMMessage
{
	/// <summary>
	/// 開く
	/// </summary>
	public override void Open(IMMessageBase message, bool onlyShowBubble)
	{
		base.Open(message, onlyShowBubble);

		Vector3 pos = textLabel.transform.localPosition;
		textLabel.transform.localPosition = new Vector3(570 - textLabel.width, pos.y, pos.z);
	}
}
