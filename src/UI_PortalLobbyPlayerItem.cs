/*
 * Fills one joined-player card in the portal lobby from a client record: summed power, VIP logo,
 * name, rank, ready and reward icons, level, weapon, rarity stars or a hero star, and in some coop
 * modes a partition notice when the player's seq differs from the local one. Setup does the
 * display work at once, then starts SetupImp, which spawns a 3D character under charaBase only
 * when no model exists or the equipment ids changed. The spawned Player is registered in the
 * CoopManager slot for this client and, for the local client, as CharacterManager's myChara;
 * DestroyCharacter undoes the slot registration. Close stops both coroutines by name before
 * destroying the model.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ServerDataDefine;

public class UI_PortalLobbyPlayerItem : MonoBehaviour
{
	[SerializeField]
	private UILabel lvLabel;
	[SerializeField]
	private GameObject m_MajorCharacterStar;
	[SerializeField]
	private List<UISprite> starSprites;
	[SerializeField]
	private UILabel nameLabel;
	[SerializeField]
	private UISprite weaponSprite;
	[SerializeField]
	private UILabel rankLabel;
	[SerializeField]
	private UILabel classLabel;
	[SerializeField]
	private GameObject charaBase;
	[SerializeField]
	private UISprite readyIcon;
	[SerializeField]
	private UISprite rewardSprite;
	[SerializeField]
	private GameObject m_PowerNum;
	protected UI_VipLogo m_VipLogo;

	private CoopManager.ClientInfo clientInfo;
	/// <summary>
	/// Set together in CreateCharacter and cleared together in DestroyCharacter; UnitParam also
	/// records which equipment the current model was built from, for ShouldCreateCharacter to
	/// compare.
	/// </summary>
	private Player PlayerObject;
	private UnitModel.Param UnitParam;

	public virtual void Setup (CoopManager.ClientInfo info)
	{
		this.clientInfo = info;

		int powerNum = 0;
		// When equipments is set, power is the sum over every UnitParams entry (for example 1200 +
		// 800 shows 2000); otherwise only the single UnitParam's power is shown.
		if (null != info.equipments) {
			foreach (UnitModel.Param param in info.UnitParams) {
				powerNum += param.PowerNum;
			}
		}
		else {
			powerNum = info.UnitParam.PowerNum;
		}
		UnitModel.Param.SetPowerNum (this.m_PowerNum, true, powerNum);

		this.setVipLogo(this.clientInfo.vipLevel,new Vector3(10f, 2f, 0f));

		this.nameLabel.text = clientInfo.userName;
        // Names of 10 or more characters get font size 15, shorter names 20.
        if (nameLabel.text.Length >= 10)
        {
            nameLabel.fontSize = 15;
        }
        else
        {
            nameLabel.fontSize = 20;
        }

		this.rankLabel.text = info.level.ToString ();
		this.classLabel.text = info.bpName;
		rewardSprite.gameObject.SetActive(clientInfo.isMoneySoulUp);
		// The ready icon is shown only for the READY status.
		readyIcon.gameObject.SetActive (info.status == CoopManager.ClientStatus.READY);

        this.lvLabel.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_LV) + " " + info.card.level;
		this.weaponSprite.spriteName = info.UnitParam.Weapon.GetSpriteElmName ();

        // パーティション確認.
        CheckDisplayPartition(info);

		//主人公星マーク対応.
		if (null != m_MajorCharacterStar) {
			// Any hero star left from an earlier Setup is destroyed first, so repeated Setup calls
			// never stack stars.
			Destroy (m_MajorCharacterStar);
			m_MajorCharacterStar = null;
		}
		if (info.card.isMajorCharacter()) {
			// The hero star is a new sprite that copies the first rarity star's parent, transform,
			// atlas, pivot and depth so it sits in that star's place; starSprites needs at least
			// one entry.
			m_MajorCharacterStar = new GameObject ("MajorCharacterStar");
			if (null != m_MajorCharacterStar) {
				m_MajorCharacterStar.transform.parent = starSprites [0].gameObject.transform.parent;
				m_MajorCharacterStar.transform.localPosition = starSprites [0].transform.localPosition;
				m_MajorCharacterStar.transform.localRotation = starSprites [0].transform.localRotation;
				m_MajorCharacterStar.transform.localScale = starSprites [0].transform.localScale;
				UISprite sub = m_MajorCharacterStar.AddComponent<UISprite> ();
				UISprite par = starSprites [0].gameObject.GetComponent<UISprite> ();
				sub.atlas = par.atlas;
				sub.spriteName = info.card.MajorStarName;
				sub.pivot = par.pivot;
				sub.depth = par.depth;
				Vector4 v4 = par.drawingDimensions;
				// Per axis, the scale is the first star's drawn width (or height) divided by the
				// new sprite's, with a divisor of 1 when the new sprite has zero extent; a 40-wide
				// star over a 20-wide sprite doubles the x scale.
				Vector3 scale = new Vector3 (
					(v4.z - par.drawingDimensions.x) / ((sub.drawingDimensions.z != sub.drawingDimensions.x) ? sub.drawingDimensions.z - sub.drawingDimensions.x : 1.0f),
					(par.drawingDimensions.w - par.drawingDimensions.y) / ((sub.drawingDimensions.w != sub.drawingDimensions.y) ? sub.drawingDimensions.w - sub.drawingDimensions.y : 1.0f),
					1.0f
				);
				sub.transform.localScale = Vector3.Scale (scale, sub.transform.localScale);
				m_MajorCharacterStar.SetActive (true);
			}
			starSprites [0].gameObject.SetActive (false);
		}
		else {
			if (null != m_MajorCharacterStar) {
				Destroy (m_MajorCharacterStar);
				m_MajorCharacterStar = null;
			}
			// Star i is shown when i < rarity, so rarity 3 shows stars 0 to 2; every star gets the
			// same rarity sprite name whether shown or not.
			foreach (var starSpriteWithIndex in starSprites.Select((v, i) => new { v, i })) {
				starSpriteWithIndex.v.gameObject.SetActive (starSpriteWithIndex.i < info.card.rarity); // ほしの数.
				starSpriteWithIndex.v.spriteName = info.card.GetRaritySpriteName();
			}
		}

		// Started by name so that Close can stop it with the string overload of StopCoroutine.
		StartCoroutine ("SetupImp");
	}

	IEnumerator SetupImp ()
	{
		if (ShouldCreateCharacter())
		{
			yield return StartCoroutine ("CreateCharacter");
		}
	}

	IEnumerator CreateCharacter ()
	{
		// The previous model and its slot registration are released before the new unit is loaded.
		DestroyCharacter ();

		UnitParam = clientInfo.UnitParam;
		// PopPotalLobbyCharacter runs only after the unit's load coroutine has finished.
		yield return StartCoroutine (Singleton<CharacterManager>.I.LoadUnitForPortalLobby (UnitParam));

		PlayerObject = Singleton<CharacterManager>.I.PopPotalLobbyCharacter (UnitParam, Vector3.zero,
		                                                       Quaternion.identity, LayerMask.NameToLayer ("WCAT_UI"));
		// The model sits under charaBase at z -50, turned 180 degrees about the up axis and scaled
		// by 240.
		PlayerObject.transform.parent = charaBase.transform;
		PlayerObject.transform.localPosition = new Vector3 (0.0f, 0.0f, -50.0f);
		PlayerObject.transform.localRotation = Quaternion.AngleAxis (180.0f, Vector3.up);
		PlayerObject.transform.localScale = new Vector3 (240, 240, 240);
		// TargetRotate is set to the placed rotation, so the Player's target matches its current
		// facing.
		PlayerObject.TargetRotate = PlayerObject.transform.localRotation;
		// A trigger capsule 1 unit tall with radius 0.2, centred at half height, is added to the
		// model.
		CapsuleCollider cc = PlayerObject.gameObject.AddComponent<CapsuleCollider> ();
		cc.isTrigger = true;
		cc.height = 1.0f;
		cc.radius = 0.2f;
		cc.center = new Vector3 (0.0f, 0.5f, 0.0f);

		Singleton<CoopManager>.I.SlotList[clientInfo.slotIndex].lobbyPlayer = PlayerObject;
		if (Singleton<CoopManager>.I.IsLocalClient(clientInfo))
		{
			Singleton<CharacterManager>.I.myChara = PlayerObject;
		}
	}

	void DestroyCharacter ()
	{
		if (null != PlayerObject)
		{
			Singleton<CharacterManager>.I.DePopCharacter (PlayerObject, true);
			// The slot reference is cleared only while CoopManager is valid; the model itself is
			// removed either way.
			if (CoopManager.IsValid())
			{
				Singleton<CoopManager>.I.SlotList[clientInfo.slotIndex].lobbyPlayer = null;
			}
			PlayerObject = null;
			UnitParam = null;
		}
	}

    /// <summary>
    /// パーティションの差異の表示を行う.
    /// </summary>
    public void CheckDisplayPartition(CoopManager.ClientInfo info)
    {
        // 表示は一つのみ.
        if (gameObject.GetComponentInChildren<UI_PartitionInfo>() != null)
        {
            return;
        }

        //　CoopManager.ClientInfo == null はありえない？.
        if (info == null)
        {
            return;
        }

        // ローカルのプレイヤー情報に Seq の情報が無い場合は表示しない.
        if (string.IsNullOrEmpty(info.seq) || string.IsNullOrEmpty(GlobalDataManager.I.m_CurrWholeSeq))
        {
            return;
        }

        // パーティションが同じ場合は表示しない.
        if(info.seq.Equals(GlobalDataManager.I.m_CurrWholeSeq))
        {
            return;
        }

        // Notice position depends on the coop mode: 4-player at x -120, 2-player coop or single 2p
        // at x -240; any other mode, or an invalid CoopManager, shows no notice.
        Vector3 position = Vector3.zero;
        if (CoopManager.IsValid()) 
        {
            // 4 人.
            if (Singleton<CoopManager>.I.IsGTCoop4)
            {
                position = new Vector3(-120, -115, 0);
            }

            // 2人.
            else if (Singleton<CoopManager>.I.IsGTCoop2p || Singleton<CoopManager>.I.IsGTSingle2p)
            {
                position = new Vector3(-240, -115, 0);
            }

            // それ以外は一応表示したい場合は下記を変更.
            else
            {
                return;
            }
        }
        // これ以降のコードは CoopManager は生きている前提（入る前に check している）.
        else 
        {
            return;
        }
            
        // The notice is parented to this card, so the child check at the top of this method finds
        // it on later calls and keeps it to one.
        GameObject item = Instantiate(Resources.Load("Resources_CN/UI/Prefabs/UI_PartitionInfo")) as GameObject;

        item.transform.parent = this.transform;
        item.transform.localScale = Vector3.one;
        item.transform.localPosition = position;

        // All children go on the WCAT_UI layer, the same layer the character model is spawned on.
        Util.SetLayerInChildren(item.transform, "WCAT_UI");
    }

	public void Close ()
	{
		// StopCoroutine with a string only stops coroutines started with the string overload,
		// which is how both are started here.
		StopCoroutine ("CreateCharacter");
		StopCoroutine ("SetupImp");
		DestroyCharacter();
	}

	bool ShouldCreateCharacter ()
	{
		// True when no model exists yet or when any of ueId, uwId or ucId differs from the
		// client's eid, uwid or ucid; equal ids keep the current model.
		return UnitParam == null ||
			UnitParam.ueId != clientInfo.equipment.eid ||
				UnitParam.uwId != clientInfo.equipment.uwid ||
					UnitParam.ucId != clientInfo.equipment.ucid;
	}

	public virtual void setVipLogo(int lv, Vector3 nameLabelPos)
	{
		// The logo is created once per card at a fixed local position and scale, then reopened
		// with the new level on each call.
		if (m_VipLogo==null)
		{
			m_VipLogo = CNFeatureManager.I.AppendUI<UI_VipLogo>("UI_VipLogo", transform);
			m_VipLogo.transform.localScale = new Vector3(0.3f, 0.3f, 1.0f);
			m_VipLogo.transform.localPosition = new Vector3(-162, 80, -400);
		}
		m_VipLogo.Open(lv, false, false, "WCAT_UI");
	}
}
