/*
 * Emotion message row: the base fills the name and avatar, then the bubble's image is loaded from
 * the path held in the message content and shown once it arrives.
 */
using UnityEngine;

/// <summary>
/// ゲーム内コミュニケーション：表情メッセージ表示クラス
/// </summary>
public class UI_IMMessageEmotion : UI_IMMessage
{
	
	[SerializeField]
	protected UITexture m_texture = null;

	/// <summary>
	/// 開く
	/// </summary>
	public override void Open(IMMessageBase message, bool onlyShowBubble)
	{
		base.Open (message, onlyShowBubble);
		// Emotion rows are never tappable.
		SetTouchEnable(false);
		m_texture.gameObject.SetActive(false);
		Singleton<ResourceManager>.I.LoadAsyncRequest(message.getContent(), this, delegate(AssetModel asset) {
			m_texture.mainTexture = asset.asset as Texture2D;
			m_texture.gameObject.SetActive(true);
		});

	}
}
