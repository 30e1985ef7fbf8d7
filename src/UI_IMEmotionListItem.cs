/*
 * Shows one emotion icon in the list: Open stores the image path and callback, hides the texture,
 * and reveals it once the asynchronous load delivers it; OnButton hands the stored path back to
 * the callback.
 */
using System;
using UnityEngine;

/// <summary>
/// ゲーム内コミュニケーション：表情アイテムクラス
/// </summary>
public class UI_IMEmotionListItem : MonoBehaviour
{
	
	[SerializeField]
	private UITexture m_texture = null;
	
	private string emotionPath;

	private Action<string> m_OnButton;

	/// <summary>
	/// スタート
	/// </summary>
	private void Start()
	{
	}
	
	
	/// <summary>
	/// 更新
	/// </summary>
	private void Update()
	{
	}
	
	/// <summary>
	/// 開く
	/// </summary>
	public void Open(string path, System.Action<string> onButton)
	{
		emotionPath = path;
		m_OnButton = onButton;
		// Hidden until the load completes, so nothing shows before the image arrives.
		m_texture.gameObject.SetActive(false);

		Singleton<ResourceManager>.I.LoadAsyncRequest(path, this, delegate(AssetModel asset) {
			m_texture.mainTexture = asset.asset as Texture2D;
			m_texture.gameObject.SetActive(true);
		});

	}
	
	/// <summary>
	/// 選択時処理
	/// </summary>
	public void OnButton(GameObject obj)
	{
		if (m_OnButton != null)
		{
			// The path given to Open is what the list receives as the selection.
			m_OnButton (emotionPath);
		}
	}
}
