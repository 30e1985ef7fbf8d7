/*
 * Own emotion message: after the base sets up the load, moves the image to x = 570 minus its
 * width, so a width of 100 gives x = 470.
 */
using UnityEngine;

/// <summary>
/// ゲーム内コミュニケーション：表情メッセージ表示（自身）クラス
/// </summary>
public class UI_IMMessageEmotionMe : UI_IMMessageEmotion
{
	/// <summary>
	/// 開く
	/// </summary>
	public override void Open(IMMessageBase message, bool onlyShowBubble)
	{
		base.Open(message, onlyShowBubble);

		Vector3 pos = m_texture.transform.localPosition;
		m_texture.transform.localPosition = new Vector3(570 - m_texture.width, pos.y, pos.z);
	}
}
