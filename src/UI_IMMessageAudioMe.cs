using UnityEngine;

/// <summary>
/// ゲーム内コミュニケーション：音声メッセージ表示（自身）クラス
/// </summary>
public class UI_IMMessageAudioMe : UI_IMMessageAudio 
{
	/// <summary>
	/// 開く
	/// </summary>
	public override void Open(IMMessageBase message, bool onlyShowBubble)
	{
		// Repeats the enable already set in the base Open; the tap still plays the clip.
		base.Open(message, onlyShowBubble);

		SetTouchEnable(true);
	}
}
