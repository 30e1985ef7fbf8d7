/*
 * Fills a unit detail window in one of two layouts. For the player's own unit, Setup moves the
 * window to y 100, sizes the background to 540, writes base, weapon, town and total columns for
 * each of the six stats, and shows the love section unless isSpecial. For a helper, it moves to y
 * 150, sizes to 580, shows only the stat totals plus leader and action skill texts, and hides the
 * love section. InitParam clears every label and stat item and can be called to blank the window.
 */
using UnityEngine;

public class UI_UnitLevelUpDetailParameterWindow : MonoBehaviour {
	/// <summary>
	/// Indexes the parameters and helperValues arrays; Max is not a stat but the array length, 6.
	/// </summary>
	private enum ParameterType
	{
		HP,
		SP,
		Atk,
		Def,
		Hit,
		Agi,
		Max,
	}

	[SerializeField] private UILabel m_LabelName;
	[SerializeField] private UILabel m_LabelNickName;
	[SerializeField] public GameObject loveRoot;
	[SerializeField] private GameObject mineRoot;
	[SerializeField] private GameObject helperRoot;
	[SerializeField] private UILabel helperLeaderSkillName;
	[SerializeField] private UILabel helperLeaderSkillDesc;
	[SerializeField] private UILabel helperActionSkillName1;
	[SerializeField] private UILabel helperActionSkillDesc1;
	[SerializeField] private UILabel helperActionSkillName2;
	[SerializeField] private UILabel helperActionSkillDesc2;

	/// <summary>
	/// Setup reads these by enum index, so the inspector order must follow HP, SP, Atk, Def, Hit,
	/// Agi.
	/// </summary>
	[SerializeField] private UI_UnitDetailParameterItem[] parameters = new UI_UnitDetailParameterItem[(int)ParameterType.Max];
	[SerializeField] private UILabel[] helperValues =new UILabel[(int)ParameterType.Max];
	private UISprite bg;

	public void InitParam()
	{
		m_LabelName.text = string.Empty;
		m_LabelNickName.text = string.Empty;

		foreach(var parameter in parameters)
		{
			parameter.InitParam();
		}

		foreach(var helperParam in helperValues)
		{
			helperParam.text = string.Empty;
		}

		helperLeaderSkillName.text = string.Empty;
		helperLeaderSkillDesc.text = string.Empty;
		helperActionSkillName1.text = string.Empty;
		helperActionSkillDesc1.text = string.Empty;
		helperActionSkillName2.text = string.Empty;
		helperActionSkillDesc2.text = string.Empty;
	}

	public void Setup(UnitModel.Param unit ,bool isMine,bool isSpecial)
	{
		// bg is fetched from this object on every call, so the window's own GameObject must carry
		// a UISprite.
		bg = this.GetComponent<UISprite> ();
		//名前
		m_LabelName.text = UserInfoModel.GetMaskedName(unit.Name);
		m_LabelNickName.text = UserInfoModel.GetMaskedName(unit.Card.nickName);
				
		//パラメータセット
		if(isMine)
		{
			this.transform.localPosition = new Vector3(this.transform.localPosition.x ,100,this.transform.localPosition.z);
			bg.height = 540;

			mineRoot.SetActive(true);
			helperRoot.SetActive(false);

			UI_UnitDetailParameterItem item = parameters[(int)ParameterType.HP];
			// The base is the card stat plus its added bonus; the total comes from the unit's own
			// HP property, not from summing the shown columns.
			item.baseValue.text = (unit.Card.hp + unit.Card.addHp).ToString();
			// HP and SP have no weapon bonus, so their weapon column stays blank.
			item.weaponValue.text = string.Empty;
			// Shows the flat town add and the rate as a percent; for example, TownAddHP 50 and
			// rate 0.5 give +50(+50%).
			item.townValue.text = "+" + unit.TownAddHP + "(+" + (unit.TownAddHPRate * 100f) + "%)";
			item.totalValue.text = unit.HP.ToString();

			item = parameters[(int)ParameterType.SP];
			item.baseValue.text = (unit.Card.sp + unit.Card.addSp).ToString();
			item.weaponValue.text = string.Empty;
			item.townValue.text = "+" + unit.TownAddSP + "(+" + (unit.TownAddSPRate * 100f) + "%)";
			item.totalValue.text = unit.SP.ToString();
			
			item = parameters[(int)ParameterType.Atk];
			item.baseValue.text = (unit.Card.atk + unit.Card.addAtk).ToString();
			item.weaponValue.text = "+"+ unit.Weapon.atk;						
            item.townValue.text = "+" + unit.TownAddAtk + "(+" + (unit.TownAddAtkRate * 100f) + "%)";
			item.totalValue.text = unit.Atk.ToString();
			
			item = parameters[(int)ParameterType.Def];
			item.baseValue.text = (unit.Card.def + unit.Card.addDef).ToString();
			item.weaponValue.text = "+"+ unit.Weapon.def;		
			item.townValue.text = "+" + unit.TownAddDef + "(+" + (unit.TownAddDefRate * 100f) + "%)";
			item.totalValue.text = unit.Def.ToString();

			item = parameters[(int)ParameterType.Hit];
			item.baseValue.text = (unit.Card.hit + unit.Card.addHit).ToString();
			item.weaponValue.text ="+"+ unit.Weapon.hit;		
			item.townValue.text = "+" + unit.TownAddHit + "(+" + (unit.TownAddHitRate * 100f) + "%)";
			item.totalValue.text = unit.Hit.ToString();

			item = parameters[(int)ParameterType.Agi];
			item.baseValue.text = (unit.Card.agi + unit.Card.addAgi).ToString();
			item.weaponValue.text = "+"+ unit.Weapon.agi;				
			item.townValue.text = "+" + unit.TownAddAgi + "(+" + (unit.TownAddAgiRate * 100f) + "%)";
			item.totalValue.text = unit.Agi.ToString();	

			if(isSpecial){
				loveRoot.gameObject.SetActive(false);
			}else{
				loveRoot.gameObject.SetActive(true);
			}
		}
		else
		{
			this.transform.localPosition = new Vector3(this.transform.localPosition.x ,150,this.transform.localPosition.z);
			bg.height = 580;
			
			mineRoot.SetActive(false);
			helperRoot.SetActive(true);
			helperValues[(int)ParameterType.HP].text = unit.HP.ToString();
			helperValues[(int)ParameterType.SP].text = unit.SP.ToString();
			
			helperValues[(int)ParameterType.Atk].text = unit.Atk.ToString();
			helperValues[(int)ParameterType.Def].text = unit.Def.ToString();
			
			helperValues[(int)ParameterType.Hit].text = unit.Hit.ToString();
			helperValues[(int)ParameterType.Agi].text = unit.Agi.ToString();
			
			helperLeaderSkillName.text = unit.Card.lsName;
			helperLeaderSkillDesc.text = unit.Card.lsDesc;
			// An empty action skill name falls back to the no-skill message; an empty description
			// leaves the text blank rather than showing an SP cost.
			helperActionSkillName1.text = string.IsNullOrEmpty(unit.Card.asName1)? Singleton<MessageManager>.I.GetMessage(Message.Common_msg.HUD_NOSKILL): unit.Card.asName1;
			helperActionSkillDesc1.text = string.IsNullOrEmpty(unit.Card.asDesc1) ? string.Empty :string.Format("{0} (消費SP:{1})",unit.Card.asDesc1,unit.Card.asSp1);
			helperActionSkillName2.text = string.IsNullOrEmpty(unit.Card.asName2)? Singleton<MessageManager>.I.GetMessage(Message.Common_msg.HUD_NOSKILL): unit.Card.asName2;
			helperActionSkillDesc2.text = string.IsNullOrEmpty(unit.Card.asDesc2) ? string.Empty : string.Format("{0} (消費SP:{1})",unit.Card.asDesc2,unit.Card.asSp2);


			// These assignments replace the descriptions set just above, so this format is the one
			// displayed.
			helperActionSkillDesc1.text = string.IsNullOrEmpty(unit.Card.asDesc1) ? string.Empty :string.Format("{0} (消耗SP:{1})",unit.Card.asDesc1,unit.Card.asSp1);
			helperActionSkillDesc2.text = string.IsNullOrEmpty(unit.Card.asDesc2) ? string.Empty : string.Format("{0} (消耗SP:{1})",unit.Card.asDesc2,unit.Card.asSp2);

			loveRoot.gameObject.SetActive(false);
		}
	}

	void Start () {
	
	}
	
	void Update () {
	
	}
}
