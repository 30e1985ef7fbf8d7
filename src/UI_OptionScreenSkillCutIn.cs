using UnityEngine;

//-----------------------------------------------
//スキルカットインの入り切り
//-----------------------------------------------
public class UI_OptionScreenSkillCutIn : MonoBehaviour {
	
	[SerializeField]
	private UI_Toggle toggle;
	
	// Use this for initialization
	void Start() 
	{
		toggle.IsValid = Singleton<GlobalDataManager>.I.m_Config.isValidSkillProduction;
	}
	
	// Update is called once per frame
	void Update() 
	{
		// Copied back every frame, so the config follows the toggle from the first Update after
		// Start.
		Singleton<GlobalDataManager>.I.m_Config.isValidSkillProduction = toggle.IsValid;
	}
}
