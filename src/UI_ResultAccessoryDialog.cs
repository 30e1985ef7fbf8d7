/*
 * Shows the dialog on the result screen for a newly obtained accessory. Awake finds the child
 * widgets by fixed hierarchy paths. Open copies the accessory's three skill slots into display
 * rows, fills in the name and sell price, loads the icon asynchronously and scales the panel in.
 * OnButton handles the keep and sell buttons; a sale passes through a rarity warning, a yes/no
 * confirmation and then a server request, and success updates the player's gold and stock. Close
 * scales the panel out, clears the background tint and invokes the callback given to Open, and
 * OnDestroy releases the loaded icon.
 */
using System.Collections.Generic;
using Message;
using App.Network;
using UnityEngine;

/// <summary>
/// *<br>
/// -概要- <br>
/// Result画面にて、アクセサリをゲットしたときのダイアログ <br>
/// *
/// </summary>
public class UI_ResultAccessoryDialog : MonoBehaviour
{
	/// <summary>
	/// パッシブスキル数
	/// </summary>
	const int PASSIVE_SKILL_MAX = 3;

	/// <summary>
	/// ダイアログオブジェクト
	/// </summary>
	private GameObject m_DialogObj = null;

	/// <summary>
	/// 背景スプライト
	/// </summary>
	private UISprite m_SpriteBGColider = null;

	/// <summary>
	/// アイコンテクスチャ
	/// </summary>
	private UITexture m_TextureAccessory = null;
	/// <summary>
	/// Holds the path of the icon requested in Open. An empty value means nothing is loaded, and
	/// UnloadIconTexture relies on that to skip unloading.
	/// </summary>
	private string m_IconPath = string.Empty;

	/// <summary>
	/// アクセサリ名
	/// </summary>
	private UILabel m_LabelAccessoryName = null;

	/// <summary>
	/// 売却価値
	/// </summary>
	private UILabel m_LabelSellPrice = null;

	/// <summary>
	/// パッシブスキル説明
	/// </summary>
	List<UI_WeaponSkillDetailItem> m_ListPassiveSkills = new List<UI_WeaponSkillDetailItem>();

	/// <summary>
	/// リストアイテムの間隔
	/// </summary>
	private Vector3 m_ListItemMargin = Vector3.down * 180;

	/// <summary>
	/// スキル数
	/// </summary>
	private List<UI_WeaponSkillDetail.Skill> m_Skills = new List<UI_WeaponSkillDetail.Skill>();

	/// <summary>
	/// アクセサリ
	/// </summary>
	private AccessoryModel.Param m_Accessory = null;

	/// <summary>
	/// Open/Close終了ハンドラ
	/// </summary>
	private System.Action m_OnClose = null;

	public void Awake()
	{
		Transform transform = this.gameObject.transform;
		// Each lookup uses a fixed child path, so a renamed or moved child in the prefab makes
		// FindChild return null and the chained call throws.
		m_DialogObj = transform.FindChild("Anchor").gameObject;
		m_SpriteBGColider = transform.FindChild("Sprite BG Collider Dialog").GetComponent<UISprite>();
		m_TextureAccessory = transform.FindChild("Anchor/Sprite Accessory").GetComponent<UITexture>();
		m_LabelAccessoryName = transform.FindChild("Anchor/Anchor Dialog/Accessory Name/Boarder/Label Name").GetComponent<UILabel>();
		m_LabelSellPrice = transform.FindChild("Anchor/Anchor Dialog/Sale Gold Counter/Sprite Sale Gold BG/Label Sale Gold Title/Label Sale Gold Value").GetComponent<UILabel>();

		// パッシブスキル
		m_ListPassiveSkills.Clear();
		// The rows are named "Passive Skill 1" to "Passive Skill 3", so index i maps to the suffix
		// i + 1.
		for (int i = 0; i < PASSIVE_SKILL_MAX; i++)
		{
			m_ListPassiveSkills.Add(transform.FindChild("Anchor/Anchor Dialog/ItemsRoot/Passive Skill " + (i + 1)).GetComponent<UI_WeaponSkillDetailItem>());
			m_ListPassiveSkills[i].Setup(null, true);
		}
	}


	/// <summary>
	/// OnDestroy
	/// </summary>
	public void OnDestroy()
	{
		UnloadIconTexture();
	}

	/// <summary>
	/// ダイアログを開く
	/// </summary>
	public void Open(AccessoryModel.Param accessory, System.Action onClose)
	{
		// The callback is kept until Close, which runs it both for the keep button and after a
		// completed or rejected sale.
		m_OnClose = onClose;
		m_Accessory = accessory;

		// Clearing first keeps repeated Open calls from stacking skills beyond the three display
		// rows.
		m_Skills.Clear();

		// Exactly three entries are always built, one per accessory slot, and
		// SetupAccessorySkillDetailItems shows one row per entry, up to the number of rows.
		UI_WeaponSkillDetail.Skill skill = new UI_WeaponSkillDetail.Skill();
		skill.Type = m_Accessory.sType1;
		skill.Id = m_Accessory.sId1;
		skill.Name = m_Accessory.sName1;
		skill.Desc = m_Accessory.sDesc1;
		skill.ColorType = m_Accessory.sDType1;
		m_Skills.Add(skill);

		UI_WeaponSkillDetail.Skill skill2 = new UI_WeaponSkillDetail.Skill();
		skill2.Type = m_Accessory.sType2;
		skill2.Id = m_Accessory.sId2;
		skill2.Name = m_Accessory.sName2;
		skill2.Desc = m_Accessory.sDesc2;
		skill2.ColorType = m_Accessory.sDType2;
		m_Skills.Add(skill2);

		UI_WeaponSkillDetail.Skill skill3 = new UI_WeaponSkillDetail.Skill();
		skill3.Type = m_Accessory.sType3;
		skill3.Id = (int)m_Accessory.sId3;
		skill3.Name = m_Accessory.sName3;
		skill3.Desc = m_Accessory.sDesc3;
		skill3.ColorType = m_Accessory.sDType3;
		m_Skills.Add(skill3);

		SetupAccessorySkillDetailItems();

		SetupAccessoryInfo(accessory);

		// アイコン
		m_IconPath = m_Accessory.GetImagePath();
		// The texture arrives later in the callback. If the loaded asset is not a Texture2D, the
		// as cast yields null and the icon stays empty.
		Singleton<ResourceManager>.I.LoadAsyncRequest(m_IconPath, this, ret =>
		{
			m_TextureAccessory.mainTexture = ret.asset as Texture2D;
		}, true, false, true);

		// アニメーション
		iTween.ScaleFrom(m_DialogObj, iTween.Hash(
			"scale", Vector3.zero,
			"isLocal", true,
			"time", 0.5f,
			"delay", 0.0f,
			"oncomplete", (System.Action)(() =>
			{
			})
		));
	}

	/// <summary>
	/// ダイアログを閉じる
	/// </summary>
	public void Close()
	{
		// アニメーション
		iTween.ScaleTo(m_DialogObj, iTween.Hash(
			"scale", Vector3.zero,
			"isLocal", true,
			"time", 0.25f,
			"delay", 0.0f,
			"oncomplete", (System.Action)(() =>
			{
			})
		));

		// 背景
		m_SpriteBGColider.color = Color.clear;

		// The null check lets Open be given no callback.
		if (m_OnClose != null)
		{
			// The callback runs right away, without waiting for the 0.25 s scale-out, because the
			// tween's oncomplete handler is empty.
			m_OnClose();
		}
	}

	/// <summary>
	/// アクセサリ情報をセットアップする
	/// </summary>
	/// <param name="accessory"></param>
	private void SetupAccessoryInfo(AccessoryModel.Param accessory)
	{
		// 名前
		m_LabelAccessoryName.text = accessory.name;

		// 売却ゴールド
		m_LabelSellPrice.text = string.Format("{0} G", accessory.sMoney);
	}

	/// <summary>
	/// ボタン押下
	/// </summary>
	/// <param name="buttonObj"></param>
	private void OnButton(GameObject buttonObj)
	{
		// Buttons are told apart by their GameObject name, so these strings must match the
		// prefab's button names; any other name is ignored.
		switch (buttonObj.name)
		{
			// 戻る
			case "Button Own":
				{
					Close();
				}
				break;

			// 売る
			case "Button Sell":
				{
					// The sell flow runs in this order: the rarity warning (only for rar 3 and
					// above), then a confirmation showing the name and price, then the request.
					// Choosing No at either dialog stops the flow before anything is sent.
					ProcessCheckRare(() =>
					{
						// 確認
						string message = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ACCESSORY_SELL_CONFIRM), m_Accessory.name, m_Accessory.sMoney);
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, message, sel =>
						{
							// 否定
							if (sel == Dialog.Result.No)
							{
								return;
							}

							DeckSellAccessorySendParam req = new DeckSellAccessorySendParam();
							List<AccessoryModel.Param> materialAccessory = new List<AccessoryModel.Param>();
							materialAccessory.Add(m_Accessory);
							// The request takes a list of materials, and here it holds only this
							// one accessory.
							req.SetMaterialUaIds(materialAccessory);
							RequestAccessorySell(req);
						});
					});
				}
				break;
		}
	}


	/// <summary>
	/// アクセサリのスキル詳細アイテムをセットアップする
	/// </summary>
	private void SetupAccessorySkillDetailItems()
	{
		// アクセサリ表示オフの場合は、そもそもセットアップしない
		if (!Singleton<GlobalDataManager>.I.m_Player.IsEnableAccessory)
		{
			// When accessories are disabled for the player, the rows keep their Awake state and
			// the layout pass below is skipped as well.
			return;
		}

		// The loop is bounded by m_Skills.Count and guarded by the row count, so a skill without a
		// matching row is not shown.
		for (int i = 0; i < m_Skills.Count; i++)
		{
			UI_WeaponSkillDetail.Skill skill = m_Skills[i];
			if (m_ListPassiveSkills.Count > i)
			{
				UI_WeaponSkillDetailItem item = m_ListPassiveSkills[i];
				if (item != null)
				{
					item.gameObject.SetActive(true);
					item.Setup(skill);
				}
			}
		}

		// 縦幅を計算
		int SKILL_DETAIL_HEIGHT = 160;
		int itemSpace = 0;
		int itemCount = 0;
		m_ListPassiveSkills.ForEach(x =>
			{
				if ((x != null) && x.gameObject.activeSelf)
				{
					itemSpace += x.ItemHeight;
					itemCount++;
				}
			}
		);
		// The gap between rows is whatever is left of the 160-unit height, divided evenly among
		// the active rows. For example, three rows of 40 give (160 - 120) / 3 = 13 after integer
		// division. If the rows are taller than 160 in total, the gap is negative and the rows
		// overlap.
		int space = (SKILL_DETAIL_HEIGHT - itemSpace) / itemCount;

		// レイアウト詰め
		int current = 0;
		foreach (UI_WeaponSkillDetailItem item in m_ListPassiveSkills)
		{
			if ((item != null) && item.gameObject.activeSelf)
			{
				// Rows stack downward from 0. With heights of 40 and a gap of 13, the rows land at
				// 0, -53 and -106.
				item.transform.localPosition = Vector3.down * current;
				current += item.ItemHeight + space;
			}
		}
	}

	/// <summary>
	/// テクスチャーのアンロード
	/// </summary>
	private void UnloadIconTexture()
	{
		// Unloading happens only when a path is recorded, and the path is then cleared, so a
		// second call does nothing.
		if (m_IconPath != string.Empty)
		{
			m_TextureAccessory.mainTexture = null;
			Singleton<ResourceManager>.I.Unload(m_IconPath, this);
			m_IconPath = string.Empty;
		}
	}

	/// <summary>
	/// アクセサリ売却リクエスト送信
	/// </summary>
	private void RequestAccessorySell(DeckSellAccessorySendParam sendParam)
	{
		// The frontal collider stays on for the whole request. It is turned off on every exit path
		// except a retry, which keeps it on for the next attempt.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request(DeckSellAccessoryModel.URL, sendParam, (DeckSellAccessoryModel ret) =>
		{
			switch (ret.Error)
			{
				case Error.None:
					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
					// Gold and the accessory stock are replaced with the server's values instead
					// of being computed locally, and the decks are then refreshed to match.
					Singleton<GlobalDataManager>.I.m_Player.status.gold = ret.result.money;
					Singleton<GlobalDataManager>.I.m_Player.stockAccessories = ret.result.accessories;
					Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();
					Singleton<SoundManager>.I.Play(SoundManager.SE.sell, false, 0f);

					// 売却金額表示
					string message = string.Empty;
					string accessoryName = m_Accessory.name;
					message = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ACCESSORY_SELL_REPORT), accessoryName, ret.result.sellMoney);
					// The accessory dialog closes only after the player dismisses the sale report.
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message, (Dialog.Result s) => { Close(); });
					break;

				// 手持ちアクセサリが０個
				case Error.ERR_DECK_EMPTY_WEAPON_ID:
				// 売却不可を選択した
				case Error.ERR_DECK_NOT_SELL_WEAPON:
					// These two errors are shown with an OK dialog, then the dialog closes without
					// changing any player data.
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, (Dialog.Result s) =>
					{
						// 他画面を操作可能に
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						Close();
					});
					break;

				default:
					// Any other error offers a retry with the same send parameters; declining
					// leads to the Fatal scene.
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (Dialog.Result s) =>
					{
						if (s == Dialog.Result.Yes)
						{
							RequestAccessorySell(sendParam);
						}
						else
						{
							Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					});
					break;
			}
		}
		);
	}

	/// <summary>
	/// レアアクセサリ売却確認
	/// </summary>
	private void ProcessCheckRare(System.Action oncomplete)
	{
		// With no accessory set, the action runs at once and no warning is shown.
		if (m_Accessory == null)
		{
			oncomplete();
			return;
		}

		// For example, rar 2 goes straight to the confirmation, while rar 3 and above get the
		// extra warning first.
		if (m_Accessory.rar < 3)
		{
			oncomplete();
			return;
		}

		// 確認
		string message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ACCESSORY_WARN_SELL_RARE);
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, message, sel =>
		{
			// 否定
			if (sel == Dialog.Result.No)
			{
				return;
			}

			oncomplete();
		});
		return;
	}
}
