/*
 * Shows a guild settings dialog with the guild's icon, signature, join condition and minimum
 * level, lets the user edit them, and sends the changes to the server. Open fills the widgets from
 * a GuildInfoModel.Param and plays the open tween. Close disables the buttons and plays the close
 * tween, and OnCloseComplete hides the dialog and calls m_CompleteHandle once with the guild data.
 * If Open is called while the dialog is showing, the new setup is chained onto m_CompleteHandle,
 * so it runs only after the current close completes. SaveSettingInfo posts the edits and, on
 * success, writes them back into the same guild data object before closing.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using App;
using App.Network;

public class UI_Guild_Setting : FeatureBase
{

	public const string UI_PATH = "Guild/UI_Guild_Setting";

	[Serializable]
	public class GuildSign
	{
		public GameObject parent;
		public UIInput input;
		public UILabel sign;
	}



	[SerializeField]
	private GameObject m_AnchorObject;

	[SerializeField]
	private GuildSign m_GuildSign;


	[SerializeField]
	private UIButton m_ModifyIconButton;

	[SerializeField]
	private UIButton m_ModifySignButton;

	[SerializeField]
	private UISprite m_ModifySignSprite;

	[SerializeField]
	private UISprite m_ModifySignTxtSprite;

	[SerializeField]
	private UIButton m_ConfirmButton;

	[SerializeField]
	private UI_Spinner m_OpenCondition;

	[SerializeField]
	private UI_Spinner m_LimitCondition;

	public GameObject m_ColliderBg;

	private UI_Guild_Icon m_GuildIcon;
	private UI_Guild_IconList m_GuildIconChooseDialog;

	/// <summary>
	/// Icon picked in this dialog; it reaches the guild data only after a successful save.
	/// </summary>
	private int m_SelectIconId;

	private bool m_SaveSuccess;

	private GuildInfoModel.Param m_GuildInfoData;

	private UITweener m_TweenOpen;
	private UITweener m_TweenClose;

	private EventDelegate m_OnCompleteOpen;

	/// <summary>
	/// Called at most once per close: OnCloseComplete clears it before invoking, and SetSetting
	/// replaces it rather than adding to it.
	/// </summary>
	public Action<GuildInfoModel.Param> m_CompleteHandle;

	public int GuildJoinLimit
	{
		get
		{
			// Returns the spinner's index, not its displayed value.
			return m_OpenCondition.m_CurrIndex;
		}
	}

	public int GuildLevelLimit
	{
		get
		{
			// Parses the spinner's displayed text, so a non-numeric value throws FormatException.
			return int.Parse(m_LimitCondition.m_CurrValue);
		}
	}

	void Awake()
	{
		//TweenClose 拾いに来る
		UITweener[] tweeners = m_AnchorObject.gameObject.GetComponents<UITweener>();
		// Expects at least two UITweener components on the anchor, with the open tween first and
		// the close tween second.
		m_TweenOpen = tweeners[0];
		m_TweenClose = tweeners[1];

		m_GuildIcon = CNFeatureManager.I.AppendUI<UI_Guild_Icon>("Guild/UI_Guild_Icon", m_AnchorObject.transform);

		m_GuildIcon.transform.localPosition = new Vector3(-182.0f, 220f, 0f);

		//アイコン初期化
		m_GuildIcon.Open(1);

		Util.SetLayerInChildren(m_GuildIcon.transform, "SystemGUI");
		m_SelectIconId = 1;
		// The method is bound by name, so renaming RefleshDrawCalls breaks this binding without a
		// compile error.
		m_OnCompleteOpen = new EventDelegate(this, "RefleshDrawCalls");

		this.name = "Anchor (SettingDialog)";
	}


	public void Open(GuildInfoModel.Param info,bool showCollider = false,Action<GuildInfoModel.Param> onComplete = null)
	{

		//インスタンスが出来ていたら時処理は閉じる処理に任せる
		if (this.IsEnable())
		{
			Close();
			iTween.StopAndCompleteByName(m_AnchorObject.gameObject, "dialog");

			// += keeps the previous caller's handler, so it still runs with the old data before
			// the new setup is applied.
			m_CompleteHandle += ((i) =>
			{
				SetSetting(info, showCollider, onComplete);
			});
		}
		else
		{
			SetSetting(info, showCollider, onComplete);
		}
	}
	private void SetSetting(GuildInfoModel.Param info, bool showCollider = false, Action<GuildInfoModel.Param> onComplete = null)
	{
		m_SaveSuccess = false;
		m_GuildInfoData = info;

		m_CompleteHandle = onComplete;

		m_ColliderBg.SetActive(showCollider);

		// Only the input is hidden here; the sign label is shown again by OnCloseComplete or
		// ModifySign.
		m_GuildSign.input.gameObject.SetActive(false);


		m_GuildSign.sign.text = info.userGuild.signature;

		m_SelectIconId = info.userGuild.icon;
		m_GuildIcon.Open(m_SelectIconId);

		gameObject.SetActive(true);

		m_ModifyIconButton.isEnabled = m_ModifyIconButton.collider.enabled =true;
		m_ModifySignButton.isEnabled = m_ModifySignButton.collider.enabled =true;
		m_ConfirmButton.isEnabled = m_ConfirmButton.collider.enabled = true;


		m_TweenOpen.enabled = true;

		// Rewinding lets a reopened dialog replay the open tween from its start.
		m_TweenOpen.ResetToBeginning();
		m_TweenOpen.PlayForward();

		// Prevents the same redraw delegate from being added again on each open.
		if(!m_TweenOpen.onFinished.Contains(m_OnCompleteOpen))
		{
			m_TweenOpen.onFinished.Add(m_OnCompleteOpen);
		}
	}


	public void OnButton(GameObject obj)
	{
		// Dispatches on GameObject names, so renaming a button in the prefab silently disables its
		// action.
		switch (obj.name)
		{
			case "Button (Close)":
				Close();
				break;
			case "Button (micon)":
				OpenModifyIconDialog();
				break;
			case "Button (msign)":
				ModifySign();
				break;
			case "Button (confirm)":

				SaveSettingInfo();
				break;
		}
	}


	public void Init()
	{
		gameObject.SetActive(false);
	}

	public bool IsEnable()
	{
		return this.gameObject.activeInHierarchy;
	}

	private void RefleshDrawCalls()
	{
		List<UIPanel> panelList = new List<UIPanel>();
		// Gathers each distinct panel that draws a widget, so each panel is refreshed only once.
		foreach (UIWidget widget in GetComponentsInChildren<UIWidget>())
		{
			if (widget.drawCall == null)
			{
				continue;
			}

			if (!panelList.Contains(widget.drawCall.panel))
			{
				panelList.Add(widget.drawCall.panel);
			}
		}

		foreach (UIPanel panel in panelList)
		{
			panel.Update();
			panel.SetDirty();
			panel.Refresh();
		}
	}

	public void OnOpenComplete()
	{
		m_OpenCondition.SetValue(m_GuildInfoData.userGuild.openFlag);
		m_LimitCondition.SetValue(m_GuildInfoData.userGuild.minLevel);
	}

	public void OnCloseComplete()
	{
		//OnClickの場合サイン入力ダイアログは閉じる
		if (m_GuildSign.input.gameObject.activeSelf)
		{
			m_GuildSign.input.gameObject.SetActive(false);
			m_GuildSign.sign.gameObject.SetActive(true);

			m_ModifySignSprite.spriteName = "btn_normal2";
			m_ModifySignTxtSprite.spriteName = "gu_button_word10";
		}


		gameObject.SetActive(false);

		if (m_CompleteHandle != null)
		{
			// The handler is cleared before the call, so it can call Open and install a new
			// handler without losing it.
			var tmp = m_CompleteHandle;
			m_CompleteHandle = null;
			tmp(m_GuildInfoData);
		}
	}

	public void Close()
	{
		m_ModifyIconButton.isEnabled = m_ModifyIconButton.collider.enabled = false;
		m_ModifySignButton.isEnabled = m_ModifySignButton.collider.enabled = false;
		m_ConfirmButton.isEnabled = m_ConfirmButton.collider.enabled = false;


		m_TweenClose.enabled = true;

		m_TweenClose.ResetToBeginning();
		m_TweenClose.PlayForward();
	}


	public void ModifySign()
	{
		// Toggles the mode. If not editing, it shows the input seeded with the label text. If
		// editing, it commits the input to the label and restores the normal button sprites.
		bool isEdit = m_GuildSign.input.gameObject.activeSelf;

		m_GuildSign.input.gameObject.SetActive(!isEdit);
		m_GuildSign.sign.gameObject.SetActive(isEdit);

		m_ModifySignSprite.spriteName = !isEdit ? "btn_yes" : "btn_normal2";
		m_ModifySignTxtSprite.spriteName = !isEdit ? "gu_button_word23" : "gu_button_word10";

		if (isEdit)
		{
			//決定ボタンで編集完了
			m_GuildSign.input.Submit();
			m_GuildSign.sign.text = m_GuildSign.input.value;
		}
		else
		{
			//初期値設定
			m_GuildSign.input.value = m_GuildSign.sign.text;
		}
	}

	public void OpenModifyIconDialog()
	{
		if (null != m_GuildIconChooseDialog)
		{
			Destroy(m_GuildIconChooseDialog.gameObject);
			m_GuildIconChooseDialog = null;
		}

		// Any earlier picker is destroyed first, so at most one picker exists at a time.
		m_GuildIconChooseDialog = CNFeatureManager.I.AppendUI<UI_Guild_IconList>("Guild/UI_Guild_IconList", this.transform.parent);

		m_GuildIconChooseDialog.Open(m_SelectIconId, (index) =>
		{
			// Reads the picker's SelectedIconId rather than the callback index.
			m_SelectIconId = m_GuildIconChooseDialog.SelectedIconId;
			m_GuildIcon.Open(m_SelectIconId);
		});
	}

	public void SaveSettingInfo()
	{
		GuildSettingModel.GuildSettingRequestParam param = new GuildSettingModel.GuildSettingRequestParam();
		param.guildId = m_GuildInfoData.userGuild.id;
		param.icon = m_SelectIconId;
		param.signature = m_GuildSign.sign.text;
		param.openFlag = this.GuildJoinLimit;
		param.minLevel = this.GuildLevelLimit;

		// Blocks screen input during the request. Every path except a retry clears it again.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request<GuildSettingModel.GuildSettingRequestParam, GuildSettingModel>
		("ajax/guild/updateguild", param, (ret) =>
		{
			switch (ret.Error)
			{
				case Error.None:
					//修正完了
					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
					m_SaveSuccess = true;
					// The shared guild data is updated only after the server accepts the change,
					// so m_CompleteHandle receives the saved values.
					m_GuildInfoData.userGuild.icon = m_SelectIconId;
					m_GuildInfoData.userGuild.signature = m_GuildSign.sign.text;
					m_GuildInfoData.userGuild.openFlag = this.GuildJoinLimit;
					m_GuildInfoData.userGuild.minLevel = this.GuildLevelLimit;

					Close();

					break;
				// Rejected wording shows an OK dialog and leaves this dialog open with the edits
				// intact.
				case Error.ERR_GUILD_INVALID_CHARA:
				case Error.ERR_NAME_NGWORD:  
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_NG_WORD), (sel) =>
				{
					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
					return;
				});
				break;
				default:
					// For other errors, Yes resends the whole request with the input block still
					// on, and No sends the player to the fatal scene.
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error,(sel) =>
					{
						if (sel == Dialog.Result.Yes)
						{
							SaveSettingInfo();
						}
						else
						{
							Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					});
					break;
			}

			return;
		});
	}

}
