//====================================================================================================
//
// 支援兵ステータスパネル
//
//====================================================================================================
using System;

using UnityEngine;

//====================================================================================================
//====================================================================================================
public class UI_BrigadeStatus : MonoBehaviour
{
	/// <summary>
	/// The detail view and the status view slide as a pair in opposite directions; see MoveToDetail
	/// and MoveToStatus.
	/// </summary>
	[SerializeField]
	UnityEngine.GameObject weaponDetailObject;

	[SerializeField]
	UnityEngine.GameObject weaponStatusObject;

	#region Status

	/// <summary>
	/// Status labels, filled once by Open.
	/// </summary>
	[SerializeField]
	UILabel deckMaxLabel;

	[SerializeField]
	UILabel weaponMaxLabel;

	[SerializeField]
	UILabel followMaxLabel;

	[SerializeField]
	UILabel loveUpLabel;

	[SerializeField]
	UILabel productionMoneyMaxLabel;

	#endregion

	#region Weapon Status

	/// <summary>
	/// Detail labels, rewritten by each weapon button before the view slides to the detail side.
	/// </summary>
	[SerializeField]
	UILabel titleLabel;

	[SerializeField]
	UILabel detailLabel;

	[SerializeField]
	UISprite iconSprite;

	[SerializeField]
	UILabel atkValueLabel;

	[SerializeField]
	UILabel defValueLabel;

	[SerializeField]
	UILabel hitValueLabel;

	[SerializeField]
	UILabel hpValueLabel;

	[SerializeField]
	UILabel spValueLabel;

	#endregion

	[SerializeField]
	private UISprite m_SpriteFrame;

	/// <summary>
	/// Shown only when the global player has the rider lance unlocked.
	/// </summary>
	[SerializeField]
	private GameObject m_ObjButtonRiderLance;

	private System.Action closeCallback;
	/// <summary>
	/// Kept by Open for the weapon buttons. Each weapon handler reads addParameter from it, so Open
	/// must run before any of them.
	/// </summary>
	private PlayerModel.Param m_PlayerModel;

	/// <summary>
	/// Fills the status labels from the given model and stores it together with the close callback.
	/// It does not move the views, so whichever view was last showing stays in place.
	/// </summary>
	public void Open( PlayerModel.Param playerModel, System.Action onClose )
	{
		this.closeCallback = onClose;
		this.m_PlayerModel = playerModel;

		//******************************
		#region Status

		this.deckMaxLabel.text       = playerModel.status.maxCost.ToString()    + "(+" + playerModel.addParameter.costUp.ToString() + ")";
		// Max labels show the base value with the bonus in brackets, e.g. maxCost 50 and costUp 5
		// give "50(+5)".
		this.weaponMaxLabel.text     = playerModel.status.maxWeapon.ToString()  + "(+" + playerModel.addParameter.weaponUp.ToString() + ")";
		this.followMaxLabel.text     = playerModel.status.maxFollow.ToString()  + "(+" + playerModel.addParameter.followUp.ToString() + ")";
		// The affection and production cap labels show the bonus alone, with no sign or brackets.
		this.loveUpLabel.text        = playerModel.addParameter.loveUp.ToString();
		this.productionMoneyMaxLabel.text = playerModel.addParameter.addTotalMoneyMax.ToString();

		// The frame height is set to a fixed 910 on every Open.
		this.m_SpriteFrame.height = 910;

		// Visibility follows the global player status, not the playerModel passed in.
		if (Singleton<GlobalDataManager>.I.m_Player.status.IsUnlockedRiderLance)
		{
			this.m_ObjButtonRiderLance.gameObject.SetActive(true);
		}
		else
		{
			this.m_ObjButtonRiderLance.gameObject.SetActive(false);
		}


		#endregion
		//******************************
	}

	/// <summary>
	/// Adds '+' only for positive values: 5 → "+5", 0 → "0", -3 → "-3".
	/// </summary>
	private void SetTextValue( UILabel label, int value )
	{
		string str = string.Empty;

		if( 0 < value ) str = "+";

		str += value.ToString();

		label.text = str;
	}

	/// <summary>
	/// Runs the callback from Open; nothing is hidden here, so closing the panel is left to that
	/// callback.
	/// </summary>
	private void OnButton()
	{
		if( this.closeCallback != null )
		{
			this.closeCallback();
		}
	}

	// 剣
	private void OnButtonSword()
	{
		// Each weapon handler fills the same title, detail, icon and five stat labels from its own
		// addParameter fields, each shown as "+n%" (e.g. 12 → "+12%"), then slides to the detail
		// view.
		UserStatusModel.AddParameter addPram = this.m_PlayerModel.addParameter;

		this.titleLabel.text  = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TOWN_SWORD );
		this.detailLabel.text = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TOWN_SWORD_DETAIL );
		this.iconSprite.spriteName = "elm_swd";
		this.atkValueLabel.text = "+" + addPram.swordAtkUp.ToString()  + "%";
		this.defValueLabel.text = "+" + addPram.swordDefUp.ToString()  + "%";
		this.hitValueLabel.text = "+" + addPram.swordHitUp.ToString()  + "%";
		this.hpValueLabel.text  = "+" + addPram.swordHpUp.ToString()   + "%";
		this.spValueLabel.text  = "+" + addPram.swordSpUp.ToString()   + "%";

		this.MoveToDetail();
	}

	// 杖
	private void OnButtonRod()
	{
		UserStatusModel.AddParameter addPram = this.m_PlayerModel.addParameter;

		this.titleLabel.text  = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TOWN_ROD );
		this.detailLabel.text = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TOWN_ROD_DETAIL );
		this.iconSprite.spriteName = "elm_rod";
		this.atkValueLabel.text = "+" + addPram.rodAtkUp.ToString() + "%";
		this.defValueLabel.text = "+" + addPram.rodDefUp.ToString() + "%";
		this.hitValueLabel.text = "+" + addPram.rodHitUp.ToString() + "%";
		this.hpValueLabel.text = "+" + addPram.rodHpUp.ToString() + "%";
		this.spValueLabel.text = "+" + addPram.rodSpUp.ToString() + "%";

		this.MoveToDetail();
	}

	// 槍
	private void OnButtonLance()
	{
		// Lance reads the spear fields.
		UserStatusModel.AddParameter addPram = this.m_PlayerModel.addParameter;

		this.titleLabel.text  = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TOWN_LANCE );
		this.detailLabel.text = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TOWN_LANCE_DETAIL );
		this.iconSprite.spriteName = "elm_lnc";
		this.atkValueLabel.text = "+" + addPram.spearAtkUp.ToString()  + "%";
		this.defValueLabel.text = "+" + addPram.spearDefUp.ToString()  + "%";
		this.hitValueLabel.text = "+" + addPram.spearHitUp.ToString()  + "%";
		this.hpValueLabel.text  = "+" + addPram.spearHpUp.ToString()   + "%";
		this.spValueLabel.text  = "+" + addPram.spearSpUp.ToString()   + "%";

		this.MoveToDetail();
	}

	// 拳
	private void OnButtonGlove()
	{
		UserStatusModel.AddParameter addPram = this.m_PlayerModel.addParameter;

		this.titleLabel.text  = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TOWN_GLOVE );
		this.detailLabel.text = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TOWN_GLOVE_DETAIL );
		this.iconSprite.spriteName = "elm_glv";
		this.atkValueLabel.text = "+" + addPram.gloveAtkUp.ToString()  + "%";
		this.defValueLabel.text = "+" + addPram.gloveDefUp.ToString()  + "%";
		this.hitValueLabel.text = "+" + addPram.gloveHitUp.ToString()  + "%";
		this.hpValueLabel.text  = "+" + addPram.gloveHpUp.ToString()   + "%";
		this.spValueLabel.text  = "+" + addPram.gloveSpUp.ToString()   + "%";
		this.MoveToDetail();
	}

	// 斧
	private void OnButtonAxe()
	{
		UserStatusModel.AddParameter addPram = this.m_PlayerModel.addParameter;

		this.titleLabel.text  = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TOWN_AXE );
		this.detailLabel.text = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TOWN_AXE_DETAIL );
		this.iconSprite.spriteName = "elm_axe";
		this.atkValueLabel.text = "+" + addPram.axeAtkUp.ToString()  + "%";
		this.defValueLabel.text = "+" + addPram.axeDefUp.ToString()  + "%";
		this.hitValueLabel.text = "+" + addPram.axeHitUp.ToString()  + "%";
		this.hpValueLabel.text  = "+" + addPram.axeHpUp.ToString()   + "%";
		this.spValueLabel.text  = "+" + addPram.axeSpUp.ToString()   + "%";

		this.MoveToDetail();
	}

	// 弓
	private void OnButtonArrow()
	{
		// Bow reads the bow fields and uses the elm_bow icon.
		UserStatusModel.AddParameter addPram = this.m_PlayerModel.addParameter;

		this.titleLabel.text  = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TOWN_ARROW );
		this.detailLabel.text = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TOWN_ARROW_DETAIL );
		this.iconSprite.spriteName = "elm_bow";
		this.atkValueLabel.text = "+" + addPram.bowAtkUp.ToString()   + "%";
		this.defValueLabel.text = "+" + addPram.bowDefUp.ToString()   + "%";
		this.hitValueLabel.text = "+" + addPram.bowHitUp.ToString()   + "%";
		this.hpValueLabel.text  = "+" + addPram.bowHpUp.ToString()    + "%";
		this.spValueLabel.text  = "+" + addPram.bowSpUp.ToString()    + "%";

		this.MoveToDetail();
	}

	// 双剣
	private void OnButtonDoubleSword()
	{
		// Double sword reads the wsword fields.
		UserStatusModel.AddParameter addPram = this.m_PlayerModel.addParameter;

		this.titleLabel.text  = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TOWN_DOUBLESWORD );
		this.detailLabel.text = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TOWN_DOUBLESWORD_DETAIL );
		this.iconSprite.spriteName = "elm_wswd";
		this.atkValueLabel.text = "+" + addPram.wswordAtkUp.ToString() + "%";
		this.defValueLabel.text = "+" + addPram.wswordDefUp.ToString() + "%";
		this.hitValueLabel.text = "+" + addPram.wswordHitUp.ToString() + "%";
		this.hpValueLabel.text  = "+" + addPram.wswordHpUp.ToString()  + "%";
		this.spValueLabel.text  = "+" + addPram.wswordSpUp.ToString()  + "%";

		this.MoveToDetail();
	}

	// 竜騎兵
	private void OnButtonRiderLance()
	{
		// Rider lance uses the dragon-rider messages and the rider fields; its button only appears
		// when unlocked.
		UserStatusModel.AddParameter addPram = this.m_PlayerModel.addParameter;

		this.titleLabel.text  = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TOWN_DRAGONRIDER );
		this.detailLabel.text = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TOWN_DRAGONRIDER_DETAIL );
		this.iconSprite.spriteName = "elm_ride";
		this.atkValueLabel.text = "+" + addPram.riderAtkUp.ToString() + "%";
		this.defValueLabel.text = "+" + addPram.riderDefUp.ToString() + "%";
		this.hitValueLabel.text = "+" + addPram.riderHitUp.ToString() + "%";
		this.hpValueLabel.text  = "+" + addPram.riderHpUp.ToString()  + "%";
		this.spValueLabel.text  = "+" + addPram.riderSpUp.ToString()  + "%";

		this.MoveToDetail();
	}

	// 戻るボタン
	private void OnButtonBack()
	{
		// Back only slides the views; the detail labels keep the last weapon's values.
		this.MoveToStatus();
	}

	private void MoveToStatus()
	{
		// Both views move together over 1 s with easeInOutQuart: the detail view goes out to x 800
		// while the status view returns to 0.
		iTween.MoveTo( this.weaponDetailObject, iTween.Hash( "x", 800, "islocal", true, "easeType", "easeInOutQuart", "time", 1.0f ) );
		iTween.MoveTo( this.weaponStatusObject, iTween.Hash( "x", 0,   "islocal", true, "easeType", "easeInOutQuart", "time", 1.0f ) );
	}

	private void MoveToDetail()
	{
		// The reverse: the detail view comes to 0 and the status view leaves to -800, so the two
		// stay 800 apart in either state.
		iTween.MoveTo( this.weaponDetailObject, iTween.Hash( "x", 0,    "islocal", true, "easeType", "easeInOutQuart", "time", 1.0f ) );
		iTween.MoveTo( this.weaponStatusObject, iTween.Hash( "x", -800, "islocal", true, "easeType", "easeInOutQuart", "time", 1.0f ) );
	}

}
