/*
 * Drives the three in-game skill buttons and their overlays for the local player. Each frame,
 * Update hides every slot and clears the cached skill ids unless the player exists, is not
 * returning or appearing, icons are not hidden or switched off in config, and no skill is playing.
 * Otherwise it reads each slot's skill id into m_vecSkillsId, draws the SP cost digits, and picks
 * the overlay for skill ban, too little SP or an empty slot. OnButton acts on those cached ids, so
 * a tap uses whatever Update drew last. It only fires a skill if the release comes within 0.3 s of
 * OnPress.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UI_InGameSkillIcon : MonoBehaviour
{
	// 物体でのUI振り分け指定
	public GameObject[] skills = new GameObject[3];
	public GameObject[] skills_nosp = new GameObject[3];
    public GameObject[] skills_nostudy = new GameObject[3];
	public GameObject[] skills_norelease = new GameObject[3];
	public GameObject[] skills_sp = new GameObject[3];
	/// <summary>
	/// Skill id per slot as last seen by Update; -1 means none. OnButton reads this rather than
	/// asking the player again.
	/// </summary>
	private int[] m_vecSkillsId = new int[3];
    private bool m_bTimeStop = false;
	private GameObject m_FingerUISkillIcon;
	/// <summary>
	/// Time.time of the latest press; OnButton subtracts it to tell a tap from a hold.
	/// </summary>
	private float m_fPressTime = 0f;
	
	void Start()
    {
		
	}
	
	void OnPress( GameObject obj )
	{
		m_fPressTime = Time.time;
	}
	
	void OnRelease( GameObject obj )
	{
	}
	
	void OnButton( GameObject obj )
	{
        // Any button press dismisses the tutorial finger that Update creates on slot 0.
        if (m_FingerUISkillIcon != null)
        {
            Destroy(m_FingerUISkillIcon);
            m_FingerUISkillIcon = null;
            if (m_bTimeStop)
            {
                m_bTimeStop = false;
            }
        }

		// Toggles whether skill icons are shown at all; while the flag is false, Update calls
		// SetAllFail every frame.
		if( obj.name == "btn_skill" )
		{
			Singleton<GlobalDataManager>.I.m_Config.isValidSkillIconShow = !Singleton<GlobalDataManager>.I.m_Config.isValidSkillIconShow;
			obj.GetComponent<exSprite>().enabled = Singleton<GlobalDataManager>.I.m_Config.isValidSkillIconShow;
			return;
		}
		
		Player p = Singleton<CharacterManager>.I.myChara as Player;
		
		if( p == null )
		{
			return;
		}
		
		if( p.IsDead() )
		{	
			return;
		}
		
		// Example: press at 10.0 and button event at 10.2 gives 0.2, which fires the skill. At
		// 10.5 it gives 0.5 and nothing happens, so long presses never cast.
		float fReleaseTime = Time.time - m_fPressTime;
		
		if( fReleaseTime < 0.3f && !p.GetComponent<UserController>().IsInvalidOnTouch() && Singleton<StageManager>.I.IsUserControlable() )
		{	
			// Only the names skill1-skill3 map to slots; any other name leaves -1 and nothing is
			// invoked.
			int nSlotIndex = -1;
			switch( obj.name )
			{
			case "skill1":
				nSlotIndex = 0;
				break;
			case "skill2":
				nSlotIndex = 1;
				break;
			case "skill3":
				nSlotIndex = 2;
				break;
			}
			
			if( nSlotIndex != -1 )
			{
				UserController userCtrl = p.GetComponent<UserController>();
				int nSkillId = m_vecSkillsId[nSlotIndex];
				
				// Repeats the conditions that make Update grey the icon, plus the SP check,
				// because state may have changed since the last frame.
				if( nSkillId >= 0			&& 
					null == p.GetStatus( Refer.Status.SkillBan ) &&
					Singleton<StageManager>.I.IsUserControlable() &&
					userCtrl != null		&& 
					userCtrl.enabled		&&
					!userCtrl.IsInvalidOnTouch()		&&
					p.HasSkillSp( nSkillId ) && 
					!p.IsSkillPlaying	)
				{
					// The skill type is looked up by slot index, while InvokeSkill receives the
					// skill id.
					CharacterStateAction.SKILL_TYPE skill_type = p.GetSkillType(nSlotIndex);
					p.GetComponent<UserController>().InvokeSkill( nSkillId, skill_type );
				}	
			}
		}
	}
	
	
	void Update()
    {
		// Every early exit goes through SetAllFail, which also resets the cached ids, so taps are
		// ignored until the icons are drawn again.
		Player p = Singleton<CharacterManager>.I.myChara as Player;
		
		if( p == null )
		{	
			SetAllFail();
			return;
		}
		
		if( p.IsReturning || p.IsAppearing)
		{
			SetAllFail();
			return;
		}
		
		if( Singleton<GlobalDataManager>.I.SI_Hiden == true )
		{
			SetAllFail();
			return;
		}
		
		if( Singleton<GlobalDataManager>.I.m_Config.isValidSkillIconShow == false )
		{
			SetAllFail();
			return;
		}
		
		if (p != null && p.IsSkillPlaying)
		{
			SetAllFail();
			return;
		}
		
		UserController uc = p.GetComponent<UserController>();


        // The tutorial flag is cleared at once, so the talk message and the finger on slot 0 are
        // created only once.
        if (Singleton<GlobalDataManager>.I.SI_Tutorual == true)
        {
            m_bTimeStop = true;
            Singleton<GlobalDataManager>.I.SI_Tutorual = false;
            UI_Area.CreatePvpSimpleTalk(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SI_TUTORUAL), 0);
            this.CreateSkillIconTutoFinger(skills[0]);
        }
		
		for( int i=0; i < 3; ++i )
		{
			int nSlotIndex = i;
			
			// A negative id means the slot holds no action skill.
			int nSkillId = p.GetSlotActionSkillId( nSlotIndex );
			

			GameObject skillobj = skills[nSlotIndex];
			
			if( !skillobj.activeSelf )
			{
				skillobj.SetActive(true);
			}

			
			UISprite iconSprite = skillobj.GetComponent<UISprite>();
			
			
			if (nSkillId >= 0)
			{
				// The SP cost is drawn even when the skill is banned or cannot be afforded.
				m_vecSkillsId[nSlotIndex] = nSkillId;
				int needSp = p.GetNeedSPforActionSkill( nSkillId );
				SetSkill_SP(skills_sp[nSlotIndex], needSp);
				
				// A ban takes priority: only the norelease overlay shows, and the category sprite
				// is not refreshed.
				if( p.GetStatus( Refer.Status.SkillBan ) != null )
				{
					if( skills_nosp[nSlotIndex].activeSelf )
                        skills_nosp[nSlotIndex].SetActive(false);
					if( skills_nostudy[nSlotIndex].activeSelf )
					    skills_nostudy[nSlotIndex].SetActive(false);
					if( !skills_norelease[nSlotIndex].activeSelf )
                        skills_norelease[nSlotIndex].SetActive(true);
				}
				else
				{
					SetSkillCategoryIcon( skillobj, GetSlotActionSkillCategory(p,nSlotIndex) );
					if( p.HasSkillSp( nSkillId ) )
					{
						// If nosp is still active, the previous frame lacked SP. iTween.ScaleFrom
						// then pops the icon from 0.8 scale back to full over 0.35 s when SP
						// becomes enough.
						if( skills_nosp[nSlotIndex].activeSelf )
							iTween.ScaleFrom(skillobj, Vector3.one * 0.8f, 0.35f);

						// An affordable skill is drawn grey when something else blocks input, and
						// white when a tap would actually fire it.
						if( p.GetStatus( Refer.Status.SkillBan ) != null		||
							!Singleton<StageManager>.I.IsUserControlable()	||
							p.IsSkillPlaying	||
							uc == null							||
							!uc.enabled							||
							uc.IsInvalidOnTouch()
						  )
						{
							iconSprite.color = Color.grey;
						}
						else
						{
							iconSprite.color = Color.white;
						}
						
						if( skills_nosp[nSlotIndex].activeSelf )
							skills_nosp[nSlotIndex].SetActive(false);
						if( skills_nostudy[nSlotIndex].activeSelf )
						    skills_nostudy[nSlotIndex].SetActive(false);
						if( skills_norelease[nSlotIndex].activeSelf )
						    skills_norelease[nSlotIndex].SetActive(false);
					}
					else
					{
						// Not enough SP: only the nosp overlay is shown.
						if( !skills_nosp[nSlotIndex].activeSelf )
                            skills_nosp[nSlotIndex].SetActive(true);
						if( skills_nostudy[nSlotIndex].activeSelf )
						    skills_nostudy[nSlotIndex].SetActive(false);
						if( skills_norelease[nSlotIndex].activeSelf )
						    skills_norelease[nSlotIndex].SetActive(false);
					}
				}
			}
			else
			{
				if( skills_sp[nSlotIndex].activeSelf )
				{
					skills_sp[nSlotIndex].SetActive(false);
				}

				// Cleared so OnButton does nothing for an empty slot.
				m_vecSkillsId[nSlotIndex] = -1;
				
				if( nSlotIndex == 1 )
				{
					// Slot 1 with no skill still shows the player's category for that slot, under
					// the nostudy overlay.
					SetSkillCategoryIcon( skillobj, (Refer.ActionSkillCategory)p.skill2category );
					
					if( skills_nosp[nSlotIndex].activeSelf )
                        skills_nosp[nSlotIndex].SetActive(false);
					if( !skills_nostudy[nSlotIndex].activeSelf )
					    skills_nostudy[nSlotIndex].SetActive(true);
					if( skills_norelease[nSlotIndex].activeSelf )
					    skills_norelease[nSlotIndex].SetActive(false);
				}
				else if( nSlotIndex == 2 )
				{
					// For slot 2, a negative skill3category means the slot has no category. In
					// that case every overlay is hidden and the empty sprite is shown instead.
					if( p.skill3category >=0 )
					{
						SetSkillCategoryIcon( skillobj, (Refer.ActionSkillCategory)p.skill3category );
					
						if( skills_nosp[nSlotIndex].activeSelf )
                            skills_nosp[nSlotIndex].SetActive(false);
						if( !skills_nostudy[nSlotIndex].activeSelf )
						    skills_nostudy[nSlotIndex].SetActive(true);
						if( skills_norelease[nSlotIndex].activeSelf )
						    skills_norelease[nSlotIndex].SetActive(false);
					}
					else
					{
						if( skills_nosp[nSlotIndex].activeSelf )
                            skills_nosp[nSlotIndex].SetActive(false);
						if( skills_nostudy[nSlotIndex].activeSelf )
						    skills_nostudy[nSlotIndex].SetActive(false);
						if( skills_norelease[nSlotIndex].activeSelf )
						    skills_norelease[nSlotIndex].SetActive(false);
						iconSprite.spriteName = "btn_skill_empty";
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Splits num into decimal digits, most significant first, and writes them into one of three
	/// child layouts. num1 is a chain of three sprites (num1, num1/num1, num1/num1/num2), num2
	/// holds two and num3 holds one. Example: 125 gives digits [1,2,5], so it uses the num1 layout
	/// with sprites battle_font_1, battle_font_2, battle_font_5.
	/// </summary>
	private void SetSkill_SP(GameObject skillobj, int num)
	{
		if( null == skillobj ) return;		

		
		if (!skillobj.activeSelf)
		{
			skillobj.SetActive(true);
		}
		
		List<int> digits = new List<int>();
		int x = num;
		// For num 0 or below the loop never runs, so digits stays empty and the final loop writes
		// no sprite.
		while(x > 0)
		{
			digits.Add(x%10);
			x /= 10;
		}
		digits.Reverse();
		
		List<GameObject> objs = new List<GameObject>();
		// The ranges are 100 and up, 10-99, and 0-9. Each branch activates only its own layout and
		// turns the other two off.
		if (num >= 100)
		{
			if(!skillobj.transform.Find("num1").gameObject.activeSelf)
			{
				skillobj.transform.Find("num1").gameObject.SetActive(true);
			}
			if(skillobj.transform.Find("num2").gameObject.activeSelf)
			{
				skillobj.transform.Find("num2").gameObject.SetActive(false);
			}
			if(skillobj.transform.Find("num3").gameObject.activeSelf)
			{
				skillobj.transform.Find("num3").gameObject.SetActive(false);
			}
			objs.Add(skillobj.transform.Find("num1").gameObject);
			objs.Add(skillobj.transform.Find("num1/num1").gameObject);
			objs.Add(skillobj.transform.Find("num1/num1/num2").gameObject);
		}
		else if (num >= 10)
		{
			if(skillobj.transform.Find("num1").gameObject.activeSelf)
			{
				skillobj.transform.Find("num1").gameObject.SetActive(false);
			}
			if(!skillobj.transform.Find("num2").gameObject.activeSelf)
			{
				skillobj.transform.Find("num2").gameObject.SetActive(true);
			}
			if(skillobj.transform.Find("num3").gameObject.activeSelf)
			{
				skillobj.transform.Find("num3").gameObject.SetActive(false);
			}
			objs.Add(skillobj.transform.Find("num2").gameObject);
			objs.Add(skillobj.transform.Find("num2/num1").gameObject);
		}
		else if (num >= 0 && num <= 9)
		{
			if(skillobj.transform.Find("num1").gameObject.activeSelf)
			{
				skillobj.transform.Find("num1").gameObject.SetActive(false);
			}
			if(skillobj.transform.Find("num2").gameObject.activeSelf)
			{
				skillobj.transform.Find("num2").gameObject.SetActive(false);
			}
			if(!skillobj.transform.Find("num3").gameObject.activeSelf)
			{
				skillobj.transform.Find("num3").gameObject.SetActive(true);
			}
			objs.Add(skillobj.transform.Find("num3").gameObject);
		}
		// Only the first digits.Count entries are written. For num of 1000 or more, four digits
		// exist but just the first three are drawn; 1234 shows 1, 2, 3.
		for (int i=0; i<3; i++)
		{
			if(i < digits.Count)
			{
				objs[i].GetComponent<UISprite>().enabled = true;
				objs[i].GetComponent<UISprite>().spriteName = "battle_font_"+digits[i];
			}
		}
	}
	
	
	/// <summary>
	/// Hides every icon and overlay and resets every cached id to -1, skipping null entries. The
	/// arrays are indexed by the length of skills.
	/// </summary>
	void SetAllFail()
	{
		for( int i=0; i < skills.Length; ++i )
		{
			if( skills[i] != null && skills[i].activeSelf )
			{
				skills[i].SetActive(false);
			}
			
			if( skills_nosp[i] != null && skills_nosp[i].activeSelf )
			{
				skills_nosp[i].SetActive(false);
			}

            if (skills_nostudy[i] != null && skills_nostudy[i].activeSelf)
			{
                skills_nostudy[i].SetActive(false);
			}

			if( skills_norelease[i] != null && skills_norelease[i].activeSelf )
			{
				skills_norelease[i].SetActive(false);
			}

			if( skills_sp[i] != null && skills_sp[i].activeSelf )
			{
				skills_sp[i].SetActive(false);
			}
			
			m_vecSkillsId[i] = -1;
		}
	}
	
	
	/// <summary>
	/// Looks up the skill's category in ActionSkillTable.Datas, indexed directly by skill id.
	/// Update only calls this after it has checked the id is not negative.
	/// </summary>
	Refer.ActionSkillCategory GetSlotActionSkillCategory( Player player, int slotNo )
	{
		int nSkillId = player.GetSlotActionSkillId(slotNo);
		return ActionSkillTable.Datas[nSkillId].category;
	}

    /// <summary>
    /// Maps a category to its button sprite name. Categories not listed leave strName as
    /// string.Empty, and that is still assigned to the sprite.
    /// </summary>
    private void SetSkillCategoryIcon( GameObject obj, Refer.ActionSkillCategory category )
	{
		UISprite skillSprite = null;

		string strName = string.Empty;
		
		switch( category )
		{
		case Refer.ActionSkillCategory.NearAttack:
			strName = "btn_skill_nearattack";
			break;
		case Refer.ActionSkillCategory.FarAttack:
			strName = "btn_skill_farattack";
			break;
		case Refer.ActionSkillCategory.Reinforcement:
			strName = "btn_skill_reinforcement";
			break;
		case Refer.ActionSkillCategory.Heal:
			strName = "btn_skill_heal";
			break;
		case Refer.ActionSkillCategory.OperationAttack:
			strName = "btn_skill_operation";
			break;
		}
		
		skillSprite = obj.GetComponent<UISprite>();
		skillSprite.spriteName = strName;
	}

    /// <summary>
    /// Replaces any existing finger with a fresh copy of the UI_Finger prefab from Resources. The
    /// copy is parented under the given icon, centred on it and scaled by 2.
    /// </summary>
    private GameObject CreateSkillIconTutoFinger(GameObject parent)
    {
        if (m_FingerUISkillIcon != null)
        {
            Destroy(m_FingerUISkillIcon);
        }
        m_FingerUISkillIcon = Instantiate( Resources.Load( "UI/Prefabs/UI_Finger" ) ) as GameObject;
        m_FingerUISkillIcon.transform.parent = parent.transform;
        m_FingerUISkillIcon.transform.localScale = Vector3.one * 2;
        m_FingerUISkillIcon.transform.localPosition = Vector3.zero;
        return m_FingerUISkillIcon;
    }
}
