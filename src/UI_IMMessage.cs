/*
 * Renders one chat message: the sender name, the text bubble, the sender avatar and, for portal
 * messages, a partition marker and a tap-to-join action. Open fills the labels from the message,
 * enables the collider only for portal and audio types, and builds the avatar unless only the
 * bubble is wanted. Tapping a portal message asks CoopManager to join the advertised room, and
 * RequestSearchRoomOnComplete then either changes scene and closes the IM board or cancels the
 * room and shows an error dialog. Subclasses override Open, OnButton and getHeight to change
 * layout and behavior.
 */
using System;
using UnityEngine;
using App.Network;

/// <summary>
/// ゲーム内コミュニケーション：メッセージ表示クラス
/// </summary>
public class UI_IMMessage : MonoBehaviour
{

	[SerializeField]
	public GameObject Container = null;
	
	[SerializeField]
	public UILabel textLabel = null;
	
	
	[SerializeField]
	public UISprite spriteLabel = null;
	
	[SerializeField]
	public UILabel nameLabel = null;
	
	
	[SerializeField]
	private Collider m_Collider = null;
	
	/// <summary>
	/// Kept for OnButton and the join callback, which read it after Open returns.
	/// </summary>
	public IMMessageBase message;

	/// <summary>
	/// スタート
	/// </summary>
	private void Start()
	{
	}

	/// <summary>
	/// 開く
	/// </summary>
	public virtual void Open(IMMessageBase message, bool onlyShowBubble)
	{
		this.message = message;
		nameLabel.text = message.getFormatName();
		// With onlyShowBubble the name is hidden and ShowAvatar builds no avatar.
		nameLabel.gameObject.SetActive(!onlyShowBubble);

		if (textLabel != null)
		{
			textLabel.text = message.getContent();

			if(message.Type.Equals(IMMessageType.Portal))
			{
				textLabel.color = Color.white;
			}

			if (message.Type.Equals (IMMessageType.Text) ||
				message.Type.Equals (IMMessageType.Portal))
			{
				// Shrinks the label width to the rendered text for text and portal messages;
				// UI_IMMessageMe uses this width when aligning.
				textLabel.width = (int)textLabel.printedSize.x;
			}
		}


		// Only portal and audio messages can be tapped; all other types get a disabled collider.
		SetTouchEnable(message.Type == IMMessageType.Portal || message.Type == IMMessageType.Audio);
		ShowAvatar(!onlyShowBubble);

		if(message.Type.Equals(IMMessageType.Portal))
		{
			CheckDisplayPartitionNum(message);
		}
	}

	public void CheckDisplayPartitionNum(IMMessageBase message)
	{
		string wholeSequence = message.getWholeSequence();
		// Adds the marker only when both sequences are non-empty and differ; an empty value on
		// either side suppresses it.
		if(!string.IsNullOrEmpty(wholeSequence) && !string.IsNullOrEmpty(Singleton<GlobalDataManager>.I.m_CurrWholeSeq) &&
		   !wholeSequence.Equals(Singleton<GlobalDataManager>.I.m_CurrWholeSeq))
		{
			GameObject obj = Instantiate (Resources.Load("Resources_CN/UI/Prefabs/UI_PartitionInfo")) as GameObject;
			obj.transform.parent = this.transform;
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = new Vector3(-294.0f, -47.0f, 0.0f);
		}
	}

	/// <summary>
	/// アバター表示
	/// </summary>
	public void ShowAvatar(bool isShow)
	{
		if(!isShow) return;

		CardModel.Param param = new CardModel.Param();
		param.cId = message.card.cardId;
		param.rarity = message.card.rarity;
		param.isMajorChara = message.card.ismajor;
		param.evolveStep = message.card.evolstep;
		GameObject obj = Instantiate (Resources.Load("UI/Prefabs/UI_UnitListItem")) as GameObject;
		obj.transform.parent = this.Container.transform;
		obj.transform.localScale = Vector3.one;
		// Own messages put the avatar on the right (x = 655), others on the left (x = 65).
		obj.transform.localPosition = message.isMyself() ? new Vector3(655.0f, -16.0f, 0) : new Vector3(65.0f, -16.0f, 0);
		UI_UnitListItem item = obj.GetComponent<UI_UnitListItem>();
		item.Open(param, UI_UnitListItem.ParamShowType.None, false);
		// The avatar is display-only; taps go to this message's collider instead.
		item.SetTouchEnable(false);
	}

	
	/// <summary>
	/// ボタン処理
	/// </summary>
	protected virtual void OnButton(GameObject obj)
	{
		// IsDirectJion doubles as an in-progress flag, so repeated taps do not start a second
		// join.
		if(message.Type == IMMessageType.Portal && !Singleton<CoopManager>.I.IsDirectJion)
		{
			Singleton<CoopManager>.I.IsDirectJion = true;

			var portalIM = (IMMessagePortal)message;
			Singleton<CoopManager>.I.PortalMessage = portalIM;

			Singleton<CoopManager>.I.gameType = (CoopManager.GameType)portalIM.content.gameType;
			Singleton<CoopManager>.I.JoinRoom(portalIM.content.questId, portalIM.content.partyNumber,
			                                  RoomModel.SlotInfo.Status.WAITING, (joinRet) =>
			{
				RequestSearchRoomOnComplete(joinRet);
			});
		}

	}

	void RequestSearchRoomOnComplete(Error joinRet)
	{
		// FrontalCollider is cleared whether the join succeeded or failed.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
		if(joinRet == Error.NONE)
		{
			// Game type 3 goes to the PointEvent scene; every other value goes to the Portal
			// scene.
			if(((IMMessagePortal)this.message).content.gameType == 3)
			{
				//イベント次第
				Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.PointEvent);
			}
			else
			{
				//勝手に門に行く

				Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Portal);
			}

			Singleton<OutGameManager>.I.IMBoard.Close();
		}
		else
		{
			string message = string.Empty;
			switch(joinRet)
			{
			case Error.ERR_COOP_SEARCH_NOT_FOUND_LOBBY:
				message = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.PORTAL_FAILED_SEARCH );
				break;
			case Error.ERR_COOP_APPLY_ERR_ALREADY_NO_SLOT:
				message = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.PORTAL_FAILED_NO_SLOT );
				break;
			// Quest-locked falls through to the generic join-failure text, as does any unlisted
			// error.
			case Error.ERR_COOP_QUEST_LOCKED:
			default:
				message = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.PORTAL_FAILED_JOIN );
				break;
			}

			// Cleared so the player can tap the portal message again after a failure.
			Singleton<CoopManager>.I.IsDirectJion = false;
			// The dialog opens only after the room cancel completes, and it shows the local error
			// text, which shadows the message field.
			Singleton<CoopManager>.I.CancelRoom((ret) =>
			                                    {
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message, null);
			});
		}
	}

	/// <summary>
	/// タッチ有効化
	/// </summary>
	protected virtual void SetTouchEnable(bool enable)
	{
		this.m_Collider.enabled = enable;
	}

	/// <summary>
	/// 高さ取得
	/// </summary>
	public virtual float getHeight()
	{
		// Fixed bubble height; UI_IMMessageOffical overrides it so the height grows with the text.
		return 160;
	}

}
