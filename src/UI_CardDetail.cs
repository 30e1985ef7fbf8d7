/*
 * Shows a card's name, description and icon. If the card lacks detail data, Open first blocks
 * input and fetches the detail from the server by ucId. It merges the result into m_Card and then
 * shows it. A failed request offers a retry or ends in the fatal scene.
 */
using UnityEngine;
using System;

// ====================================================
//
// カード詳細画面
//
// ====================================================

public class UI_CardDetail : MonoBehaviour
{
	[SerializeField] UITexture	m_TextureImage;
	[SerializeField] UILabel	m_LabelName;
	[SerializeField] UILabel	m_LabelText;

	private Action<UI_CardDetail>	m_OnClose;
	private string					m_LastPath = string.Empty;
	public	CardModel.Param			m_Card;

	// =================================
	// 公開メソッド

	public void Open(CardModel.Param card, Action<UI_CardDetail> onClose)
	{
		m_Card		= card;
		m_OnClose	= onClose;

		if (card.IsValidDetail() == true)
		{
			// 既に取得済みなのでそのまま表示する
			OpenImmediate();
		}
		else
		{
			// =================================
			// ネットワーク関係

			Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

			// 表示をオフにしておく
			m_LabelName.gameObject.	SetActive(false);
			m_LabelText.gameObject.	SetActive(false);
			m_TextureImage.gameObject.SetActive(false);

			// The request carries only the card's ucId.
			DeckUserCardDetailSendParam param	= new DeckUserCardDetailSendParam();
			param.ucId							= card.ucId;

			Singleton<NetworkManager>.I.Request(DeckUserCardDetailModel.URL, param, delegate(DeckUserCardDetailModel ret)
				{
					App.Network.Error err = ret.Error;
					if (err == App.Network.Error.None)
					{
						// 成功
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

						// 得られたカードを加算する
						m_Card += ret.result.cardDetail;

						// Shows the card once the server detail has been added into m_Card through
						// CardModel.Param's + operator.
						OpenImmediate();
					}
					else
					{
						// エラー
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, delegate(Dialog.Result sel)
							{
								// Yes retries by calling Open again with the original arguments,
								// so the input block stays on until a request succeeds or No is
								// chosen. No releases the block and switches to the fatal scene.
								if (sel == Dialog.Result.Yes)
								{
									Open(card, onClose);									// 再帰呼び出しで
								}
								else
								{
									Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
									SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
								}

							}
						);
					}
				}
			);
		}
	}

	private void OpenImmediate()
	{
		m_LabelName.gameObject.	SetActive(true);
		m_LabelText.gameObject.	SetActive(true);
		m_TextureImage.gameObject.SetActive(true);

		m_LabelName.text = m_Card.name;
		m_LabelText.text = m_Card.desc;

		string path = m_Card.GetImagePath(CardModel.Param.ImageKind.Icon);
		// The icon is loaded only when its path differs from the last one requested, so reopening
		// the same card keeps the current texture. The texture stays hidden until a new load
		// finishes.
		if (m_LastPath != path)
		{
			m_TextureImage.gameObject.SetActive(false);
			m_LastPath = path;
			Singleton<ResourceManager>.I.LoadAsyncRequest(path, this, delegate(AssetModel asset)
				{
					// Unity's null check skips the update if the component was destroyed before
					// the load returned.
					if (m_TextureImage != null)
					{
						m_TextureImage.gameObject.SetActive(true);
						m_TextureImage.mainTexture = asset.asset as Texture2D;
					}
				}
				, true
				, false
				, true
				);
		}
	}

	// =================================
	// 非公開メソッド

	// 押される度に登録
	private void OnButton(GameObject buttonObj)
	{
		switch (buttonObj.name)
		{
			case "Button Back":
				{
					// Passes this instance so the caller can tell which detail panel closed.
					if (m_OnClose != null)
					{
						m_OnClose(this);
					}
				}
				break;
		}
	}
}
