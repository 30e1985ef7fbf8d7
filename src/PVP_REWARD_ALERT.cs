/*
 * Shows the PvP rank reward popup. On each enable it scales in from half size and reads the reward
 * time from PVP_Charts.rewardDate, falling back to 22:00:00. It writes that hour and the player's
 * pvp_rank into the announcement and title labels, then refreshes a countdown label every half
 * second until OnDisable cancels it. Start finds the reward tier that covers the player's rank and
 * passes each entry to setValue. setValue either writes gold or soul amounts into labels or loads
 * an icon into a texture slot and attaches an "x amount" label.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class PVP_Reward_Alert : FeatureBase {

	public GameObject rewardbg;
	public UILabel pvpRewardTime;
	public UILabel title;
	public UILabel glodNum;
	public UILabel soulNum;
	public GameObject sureBut;
	public UILabel ggLabel;
	/// <summary>
	/// Only the hour, minute and second are used; getRewardtime ignores the date part.
	/// </summary>
	private DateTime rewardTime;

	/// <summary>
	/// Slots are filled in order, and Start's iNum marks the next free one.
	/// </summary>
	public List<UITexture> rewardTexList = new List<UITexture>();
	public GameObject reward;


	void OnEnable(){
		transform.localScale = Vector3.one * 0.5f;
		iTween.ScaleTo(gameObject,iTween.Hash(
			"scale",Vector3.one,
			"time",0.3f
			));
		if (PVP_Charts.rewardDate != null && PVP_Charts.rewardDate.Length > 0) {
			rewardTime=DateTime.Parse(PVP_Charts.rewardDate);
		}else{
			rewardTime = DateTime.Parse("22:00:00");
		}
		ggLabel.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PVPREWARDGG),rewardTime.Hour);
		title.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PVPRANKALERTTITLE),Singleton<GlobalDataManager>.I.m_Player.info.pvp_rank);
		// The first update runs at once. OnDisable cancels it, so enabling the popup again does
		// not stack repeating calls.
		InvokeRepeating("getRewardtime",0.0f,0.5f);
			
	}


	/// <summary>
	/// Start runs only once per component, so the reward slots are built on the first open; later
	/// opens through SetActive reuse them.
	/// </summary>
	void Start () {
		soulNum.text = "0";
		glodNum.text = "0";
		if (PVPRankRewardFileDecode.I.pvpRewardRankList.Count>0) {
			// Find returns the first tier with RankBegin <= rank <= RankEnd, or null. For example,
			// rank 15 with tiers 1-10 and 11-50 picks 11-50.
			PVPRankReward rankItem = PVPRankRewardFileDecode.I.pvpRewardRankList.Find((PVPRankReward rewardItem)=>{
					return (rewardItem.RankBegin <=Singleton<GlobalDataManager>.I.m_Player.info.pvp_rank && Singleton<GlobalDataManager>.I.m_Player.info.pvp_rank<=rewardItem.RankEnd);
			});
			// iNum can only lag behind i, so rewardTexList[iNum] stays in range. Entries past the
			// number of slots are never shown.
			int iNum = 0;
			for (int i = 0; i < rewardTexList.Count; i++) {
				if (rankItem != null && i < rankItem.rewardList.Count) {
					if (rankItem.rewardList[i].rewardid!=0) {
						setValue(rankItem.rewardList[i].rewardtype,rankItem.rewardList[i].rewardid,rankItem.rewardList[i].amount,rewardTexList[iNum],rankItem.rewardList[i].param);
						iNum++;
					}else{
						if (rankItem.rewardList[i].rewardtype ==  PVPRankRewardFileDecode.RewardType.ArenaPoint) {
							setValue(rankItem.rewardList[i].rewardtype,rankItem.rewardList[i].rewardid,rankItem.rewardList[i].amount,rewardTexList[iNum],rankItem.rewardList[i].param);
						}else{
							// Entries with id 0 other than ArenaPoint get no slot; gold and soul
							// amounts go only to their labels.
							setValue(rankItem.rewardList[i].rewardtype,rankItem.rewardList[i].rewardid,rankItem.rewardList[i].amount);
						}
					}
				
				}
			}
		}
	}
	/// <summary>
	/// Card, Weapon, Item, Present and ArenaPoint fill targetTex and add the count label when their
	/// load callback runs. Glod and Soul set their labels, and CaryStal and Ornament do nothing.
	/// </summary>
	private void setValue(PVPRankRewardFileDecode.RewardType rewardType,int rewardId,int amount ,
		UITexture targetTex = null , string param = null){
		switch (rewardType) {
		case PVPRankRewardFileDecode.RewardType.Card:
			Singleton<NetworkManager>.I.RequestAsset(
				CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Icon,rewardId),
				(asset) => {
					targetTex.mainTexture = asset.asset as Texture2D;
					setRewardNum(targetTex.transform,amount);
				}
			);
			break;
		case PVPRankRewardFileDecode.RewardType.Glod:
			glodNum.text = amount.ToString();
			break;
		case PVPRankRewardFileDecode.RewardType.CaryStal:
			break;
		case PVPRankRewardFileDecode.RewardType.Weapon:
			Singleton<NetworkManager>.I.RequestAsset(
				WeaponModel.GetImagePath(rewardId),
				(asset) => {
					targetTex.mainTexture = asset.asset as Texture2D;
					setRewardNum(targetTex.transform,amount);
				}
			);
			break;
		case PVPRankRewardFileDecode.RewardType.Ornament:
			break;
		case PVPRankRewardFileDecode.RewardType.Item:
			int itemType =0;
			// A null or non-numeric param gives itemType 0.
			if(!int.TryParse(param,out itemType))
			{
				itemType = 0;
			}
			
			ItemModel.Param m_Param = new ItemModel.Param();
			m_Param.itemType = itemType;
			m_Param.iId = rewardId;
			// Debris rewards hide the slot texture and place a debris prefab under it. The amount
			// goes onto the debris model, not through setRewardNum.
			if (m_Param.ItemType_ == ItemModel.Param.ItemType.Debris_Character)
			{

				GameObject item = Instantiate(Resources.Load("Resources_CN/UI/Prefabs/Debris/UI_DebrisCharaItem")) as GameObject;
				item.transform.parent = targetTex.transform;
				targetTex.enabled = false;
				item.transform.localScale = Vector3.one * 0.65f;
				item.transform.localPosition = new Vector3(4f,-4f,0);
				UI_DebrisCharaItem chara = item.GetComponent<UI_DebrisCharaItem>();
				DebrisCardModel card = GAME_GLOBAL.I.CachedDebrisData.GetCharaDebris(m_Param);
				card.num = amount;
				chara.Open(card, null);
				// コリジョンを切る
				chara.SetDebrisState(UI_DebrisCharaItem.State.NONE);
				chara.TouchEnable(false);
				chara.GetComponent<UISprite>().enabled = false;
				NGUITools.AdjustDepth(item,50);
			}
			else if (m_Param.ItemType_ == ItemModel.Param.ItemType.Debris_Weapon)
			{
				GameObject item = Instantiate(Resources.Load("Resources_CN/UI/Prefabs/Debris/UI_DebrisWeaponItem_v2")) as GameObject;
				item.transform.parent = targetTex.transform;
				targetTex.enabled = false;
				item.transform.localScale = Vector3.one * 0.65f;
				item.transform.localPosition = new Vector3(4f,-4f,0);
				UI_DebrisWeaponItem_v2 weapon = item.GetComponent<UI_DebrisWeaponItem_v2>();
				DebrisWeaponModel card = GAME_GLOBAL.I.CachedDebrisData.GetWeaponDebris(m_Param);
				card.num = amount;
				weapon.Open(card);
				NGUITools.AdjustDepth(item,50);
			}
			else
			{
				Singleton<NetworkManager>.I.RequestAsset(
					ItemModel.GetImagePath(rewardId),
					(asset) => {
						targetTex.mainTexture = asset.asset as Texture2D;
						setRewardNum(targetTex.transform,amount);
					}
				);
			}			
			break;
		case PVPRankRewardFileDecode.RewardType.Soul:
			soulNum.text = amount.ToString();
			break;
		case PVPRankRewardFileDecode.RewardType.Present:
			if (param != null) {
					// param is taken as the package image name under this folder.
					string url = @"TexturesDL/Activity/Package/" + param +".png";		
					Singleton<NetworkManager>.I.RequestAsset (
					url,
					(asset) => {
						targetTex.mainTexture = asset.asset as Texture2D;
						setRewardNum(targetTex.transform,amount);
					}
					);
			}
			break;
		case PVPRankRewardFileDecode.RewardType.ArenaPoint:
			string filename = "TexturesDL/Details/gp_icon.png";
			// Unlike the other branches, this callback checks the slot and the asset before using
			// them.
			Singleton<ResourceManager>.I.LoadAsyncRequest(filename, this, (asset) => {
				if(targetTex != null && asset != null && asset.asset != null)
				{
					targetTex.mainTexture = asset.asset as Texture2D;
					setRewardNum(targetTex.transform,amount);
				}
			}, true);
			break;
		}	
		
		// The slot is resized at once, before any asynchronous load has finished.
		if (targetTex != null) {
			targetTex.width = 80;
			targetTex.height = 80;
		}
	}
	/// <summary>
	/// Adds a small count label, such as "x3" for 3, at offset (45,-25) under the given slot.
	/// </summary>
	private void setRewardNum(Transform parent , int number){
		GameObject go = (GameObject)Instantiate(Resources.Load("Resources_CN/UI/Prefabs/UI_PvpRewardNumLabel"));
		go.GetComponent<UILabel>().text ="x"+ number;
		go.transform.parent = parent;
		go.transform.localPosition = new Vector3(45,-25,0);
		go.transform.localScale = Vector3.one * 0.4f;
	}

	/// <summary>
	/// Compares times of day only. A negative gap wraps by one day: now 23:30:00 with reward
	/// 22:00:00 gives -01:30:00, plus one day is 22:30:00.
	/// </summary>
	private void getRewardtime(){

		DateTime inGameDataTime = System.DateTime.Now;
		TimeSpan inGameTimer = new TimeSpan (inGameDataTime.Hour,inGameDataTime.Minute,inGameDataTime.Second);
		TimeSpan rewardTimer = new TimeSpan(rewardTime.Hour,rewardTime.Minute,rewardTime.Second);
		TimeSpan intervalTimer = rewardTimer - inGameTimer;
		if (intervalTimer < TimeSpan.Zero) {
			intervalTimer = intervalTimer.Add(TimeSpan.FromDays(1));
		}
		int hours = intervalTimer.Hours;
		int minutes = intervalTimer.Minutes;
		int seconds = intervalTimer.Seconds;
		pvpRewardTime.text = hours.ToString("00") + ":"+ minutes.ToString("00")+":" + seconds.ToString("00");
	}
	void OnDisable(){
		CancelInvoke("getRewardtime");
	}
	/// <summary>
	/// Escape closes the popup, and OnDisable then stops the countdown.
	/// </summary>
	void Update () {
		if (Input.GetKeyUp (KeyCode.Escape)) {
			gameObject.SetActive(false);
		}
	}
	private void OnButton(GameObject obj)
	{
		switch (obj.name) {
		case "sureBut":
			gameObject.SetActive(false);
			break;
		}
	}
	/// <summary>
	/// Only reparents the popup; ht is ignored.
	/// </summary>
	public override void AppendFeature(Transform parent, Hashtable ht)
	{
		transform.parent = parent;
	}
}
