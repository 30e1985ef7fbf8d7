/*
 * Syncs the skill-icon setting with an options toggle. Start loads the setting into the toggle,
 * and Update copies the toggle back every frame, updating the in-game skill button only when the
 * value has changed during a game.
 */
using UnityEngine;

public class UI_OptionSkillIcon : MonoBehaviour
{
    [SerializeField]
    UI_Toggle toggle;

    private void Start()
    {
        toggle.IsValid = Singleton<GlobalDataManager>.I.m_Config.isValidSkillIconShow;
    }

    private void Update()
    {
        bool before = Singleton<GlobalDataManager>.I.m_Config.isValidSkillIconShow;
        Singleton<GlobalDataManager>.I.m_Config.isValidSkillIconShow = toggle.IsValid;

        if( before != toggle.IsValid && Singleton<InGameManager>.IsValid() )
            Singleton<InGameManager>.I.InGameUI.skill_character_btn.enabled = Singleton<GlobalDataManager>.I.m_Config.isValidSkillIconShow;
    }
}
