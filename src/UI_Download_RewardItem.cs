/*
 * Fills one reward slot. SetReward first hides every icon and label, then, depending on the
 * reward's type, shows either an asynchronously loaded texture or a fixed crystal, soul or gold
 * icon, and finally shows the count label. Card, item and building rewards load into role, and
 * weapon rewards load into weapon. A null reward leaves the slot fully hidden.
 */
using UnityEngine;

public class UI_Download_RewardItem : MonoBehaviour {

	//==============================================================================================
	#region 声明

	// 水晶 soul gold
	public GameObject crystal;
	public GameObject soul;
	public GameObject gold;

	public UITexture				role;
	public UITexture				weapon;
	public UISprite					weapon_type;
	/// <summary>
	/// Hidden in SetReward and never shown by this class.
	/// </summary>
	public UILabel					icon_num;					// 强化进度分子
	public UILabel					label_num;					// 物品数

	#endregion

	//==============================================================================================
	/// <summary>
	/// 设置奖励列表
	/// </summary>
	/// <param name="info">奖励</param>
	public void SetReward(VipRewardTemplate info)
	{
		// 隐藏
		bool bIsNomalReward = false;
		bool bIsCrystal = false;

		// 水晶
		crystal.SetActive(false);
		soul.SetActive (false);
		gold.SetActive( false );

		role.gameObject.SetActive(false);
		weapon.gameObject.SetActive(false);
		weapon_type.gameObject.SetActive(false);
		icon_num.gameObject.SetActive(false);

		label_num.gameObject.SetActive(false);

		// 无数据不赋值
		if(info == null)
			return;

		// Types outside the listed cases show no icon but still get the count label.
		switch(info.Type)
		{
		case VipRewardTemplate.TypeIndex.Card:
			bIsNomalReward = true;
			weapon_type.gameObject.SetActive(true);
			// Card rewards also show a weapon-type sprite looked up from the card id.
			weapon_type.spriteName = CardModel.Param.GetWeaponIconSpriteName( info.cId );
			string strRole = CardModel.Param.GetImagePath (CardModel.Param.ImageKind.Icon, info.cId);

			// 加载图片
					role.gameObject.SetActive(false);
					// The texture appears only once the load completes and the callback's checks
					// pass, and until then role stays hidden.
					Singleton<ResourceManager>.I.LoadAsyncRequest (strRole, this, (asset) => {
						// The null check is Unity's destroyed-object check,
						// since the slot may be gone when the load completes.
						if( role != null && asset != null && asset.asset != null ) 
						{
							role.gameObject.SetActive(true);
							role.mainTexture = asset.asset as Texture2D;
						}
					});

			break;
		case VipRewardTemplate.TypeIndex.Item:								// 道具ietm
			bIsNomalReward = true;
			string strItem = ItemModel.GetImagePath(info.iId);

			// 加载图片
			role.gameObject.SetActive(false);			
			Singleton<ResourceManager>.I.LoadAsyncRequest (strItem, this, (asset) => {
				// Same check as in the card case, so a failed load leaves role hidden.
				if( role != null && asset != null && asset.asset != null ) 
				{
					role.gameObject.SetActive(true);
					role.mainTexture = asset.asset as Texture2D;
				}
			});
				
			break;
		case VipRewardTemplate.TypeIndex.Weapon:
			bIsNomalReward = true;
			string strwerapon = WeaponModel.GetImagePath(info.wId);;		
			
			// 加载图片
			weapon.gameObject.SetActive(false);
			// Weapons use the separate weapon texture, so role stays hidden for them.
			Singleton<ResourceManager>.I.LoadAsyncRequest (strwerapon, this, (asset) => {
				if( weapon != null && asset != null && asset.asset != null ) 
				{
					weapon.gameObject.SetActive(true);
					weapon.mainTexture = asset.asset as Texture2D;
				}
			} );
			break;
		case VipRewardTemplate.TypeIndex.Building:							// town 建筑物
			bIsNomalReward = true;

			string strBuilding = BuildingModel.BuildingInfo.GetImagePath(info.buildingModelId);
			
			// 加载图片
			role.gameObject.SetActive(false);
			Singleton<ResourceManager>.I.LoadAsyncRequest (strBuilding, this, (asset) => {
				if( role != null && asset != null && asset.asset != null ) 
				{
					role.gameObject.SetActive(true);
					role.mainTexture = asset.asset as Texture2D;
				}
			} );
			
			break;

		case VipRewardTemplate.TypeIndex.Crystal:							// 水晶
			bIsCrystal = true;
			// Currency rewards only show their fixed icon, and nothing is loaded.
			crystal.SetActive( true );
			break;

		case VipRewardTemplate.TypeIndex.Soul:								// 魂
			bIsCrystal = true;
			soul.SetActive( true );
			break;

		case VipRewardTemplate.TypeIndex.Gold:								// 金
			bIsCrystal = true;
			gold.gameObject.SetActive( true );
			break;
		}


		// 数量
        label_num.gameObject.SetActive(true);
        // The count text is the OTHERITEM_CROSS message with info.Num appended, and it is shown
        // for every non-null reward.
        label_num.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.OTHERITEM_CROSS) + info.Num.ToString();
	}
}
