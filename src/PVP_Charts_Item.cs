/*
 * Represents one leaderboard row. Its setters write rank, name, VIP level and face icon into its
 * widgets, and AppendFeature places the row by its index. Clicking the row opens a rank detail
 * popup for the entry stored in m_cData.
 */
using UnityEngine;
using System.Collections;

public class PVP_Charts_Item : FeatureBase {

	public UILabel name;
	public UILabel fightValue;
	public UILabel title;
	public UISprite priorityRanking;
	public UILabel rankingNum;
	public UISprite rankingNumBg;
	public UILabel moneyValue;
	public UI_VipLogo m_VipLogo;
	/// <summary>
	/// Entry bound to this row; replaced when the row is recycled.
	/// </summary>
	public PVPModel.PVPItem.Target m_cData;

	
	private UI_FaceIcon_CN m_faceIcon = null;
	private GameObject faceIconGObj;

	void Start () {
	}
	
	void Update () {
	}
	
	public int setRanking{
		
		// Ranks 1 to 3 show a medal sprite named rank_1 to rank_3 and hide the number background;
		// for example, 2 shows rank_2. Any other value shows the plain number background.
		set{
			rankingNum.text = value.ToString();
			switch(value){
			case 1:
				rankingNumBg.gameObject.SetActive(false);
				priorityRanking.gameObject.SetActive(true);
				priorityRanking.spriteName = "rank_1";
				break;
			case 2:
				rankingNumBg.gameObject.SetActive(false);
				priorityRanking.gameObject.SetActive(true);
				priorityRanking.spriteName = "rank_2";
				break;
			case 3:
				rankingNumBg.gameObject.SetActive(false);
				priorityRanking.gameObject.SetActive(true);
				priorityRanking.spriteName = "rank_3";
				break;
			default:
				rankingNumBg.gameObject.SetActive(true);
				priorityRanking.gameObject.SetActive(false);
				rankingNumBg.spriteName = "pvp_rank_bg";
				break;
			}
		}
	}
	
	public void SetFaceIcon(CardModel.Param card){

		// The icon is created once per row and reused when the row is rebound to another entry.
		if(m_faceIcon == null){
			GameObject prefab = Resources.Load("UI/Prefabs/UI_FaceIcon_CN") as GameObject;
			faceIconGObj = Instantiate(prefab) as GameObject;
			m_faceIcon = faceIconGObj.GetComponent<UI_FaceIcon_CN>();
			faceIconGObj.transform.parent = gameObject.transform;
			faceIconGObj.transform.localScale = Vector3.one;
			faceIconGObj.transform.localPosition = new Vector3(-277.7146f,3.90016f,0);
			NGUITools.AdjustDepth(faceIconGObj,transform.Find("name").GetComponent<UILabel>().depth+1);
		}else{
			faceIconGObj = m_faceIcon.gameObject;
		}

		// Hidden until display calls back, so the icon appears only after the new card has been
		// displayed.
		faceIconGObj.SetActive(false);
		m_faceIcon.display(card,true,()=>{faceIconGObj.SetActive(true);});
	}
	
	public string setName{
		set{
			name.text = value;
		}
		
	}

	public void setVipLogo(int lv) {
		// The logo is created lazily on first use and then only refreshed with the new level.
		if(m_VipLogo == null){
			this.m_VipLogo = CNFeatureManager.I.AppendUI<UI_VipLogo>("UI_VipLogo", this.transform, null );
			this.m_VipLogo.SetDepth(26);
			m_VipLogo.transform.localScale = new Vector3(0.3f, 0.3f, 1f);
			m_VipLogo.transform.localPosition = new Vector3(-324f, 30f, 0f);
		}
		m_VipLogo.Open(lv, false, false, "WCAT_UI", false);
	}

	public override void AppendFeature( Transform parent, Hashtable ht ){
		transform.parent = parent;
		// Expects an int under CurrentItem; for example, 3 places the row at y = -450, using the
		// same 150-unit spacing as fixList.
		transform.localPosition = new Vector3(0,-150 * (int)ht["CurrentItem"],0);
	}
	
	void OnClick(){
		// The popup is stored on PVP_Select.pvp_charts so the charts panel's Escape handling can
		// see that it is open.
		PVP_Select.pvp_charts.pvpRankDetail = (Instantiate(Resources.Load("Resources_CN/UI/Prefabs/UI_PVP_RankDetail")) as GameObject).GetComponent<UI_PVP_RankDetail>();
		PVP_Select.pvp_charts.pvpRankDetail.transform.parent = Singleton<UIManager>.I.SystemGUIParent.transform;
		PVP_Select.pvp_charts.pvpRankDetail.transform.localPosition = Vector3.zero;
		PVP_Select.pvp_charts.pvpRankDetail.transform.localScale = Vector3.one;
		
		PVP_Select.pvp_charts.pvpRankDetail.Open(m_cData,m_cData.user_info.pvp_rank,m_cData.user_info.name);		

		Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
	}
}
