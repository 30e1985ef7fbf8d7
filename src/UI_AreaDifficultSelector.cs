/*
 * Shows the saved quest difficulty on a selector button and lets the player pick another from a
 * popup menu. OnButton routes presses by object name: the selector opens the menu, close hides it,
 * and each difficulty button calls ChangeDifficult. Picking the difficulty already saved only
 * closes the menu; any other choice is written to LastQuestDifficulty and the area scene is
 * reloaded. PreaOpenAction and PostCloseAction run around opening and closing when they are set.
 */
using UnityEngine;

public class UI_AreaDifficultSelector : MonoBehaviour
{
    [SerializeField]
    private UISprite normalBG;

    [SerializeField]
    private UISprite normalLabel;

    [SerializeField]
    private UISprite hardBG;

    [SerializeField]
    private UISprite hardLabel;

    [SerializeField]
    private UISprite nightmareBG;

    private System.Action PreaOpenAction;
    private System.Action PostCloseAction;

    private enum State
    {
        Init,
        OnDrag,
        Decide
    }

    [SerializeField]
    private GameObject m_MenuRoot;

    [SerializeField]
    private UI_AreaDifficultMenu m_DifficultMenu;

    private State m_State;

    public void CleanUp()
    {
    }

    public void Setup()
    {
        SetupButton();
        SetupMenu();
    }

    public void SetupButton()
    {
        // All three backgrounds are hidden first, so only the one matching the saved difficulty
        // stays visible.
        AreaModel.Param.Difficulty difficulty = Singleton<GlobalDataManager>.I.m_CommonSaveData.LastQuestDifficulty;
        normalBG.gameObject.SetActive(false);
        hardBG.gameObject.SetActive(false);
        nightmareBG.gameObject.SetActive(false);
        switch (difficulty)
        {
            case AreaModel.Param.Difficulty.Normal:
                normalBG.gameObject.SetActive(true);
                break;
            case AreaModel.Param.Difficulty.Hard:
                hardBG.gameObject.SetActive(true);
                break;
            case AreaModel.Param.Difficulty.Nightmare:
                nightmareBG.gameObject.SetActive(true);
                break;
        }
    }

    public void SetupMenu()
    {
        if (m_DifficultMenu != null)
            {
            }
    }

    enum ButtonState
    {
        None,
        Lock,
        Selected,
        Selectable,
    }

    private void OnButton(GameObject btn)
    {
        // Button names must match these strings exactly; presses from any other name are ignored.
        var type = btn.name;
        switch (type)
        {
            case "Button Selector":
                OpenMenu();
                break;
            case "Button Close":
                CloseMenu();
                break;
            case "Button Normal":
                ChangeDifficult(AreaModel.Param.Difficulty.Normal);
                break;
            case "Button Hard":
                ChangeDifficult(AreaModel.Param.Difficulty.Hard);
                break;
            case "Button Nightmare":
                ChangeDifficult(AreaModel.Param.Difficulty.Nightmare);
                break;
        }
    }

    public void SetupNightmare()
    {
    }

    public void OpenMenu()
    {
        // Runs before the menu becomes active.
        if (PreaOpenAction != null)
        {
            PreaOpenAction();
        }

        if (m_DifficultMenu != null)
        {
            m_DifficultMenu.gameObject.SetActive(true);
        }
    }

    public void CloseMenu()
    {
        if (m_DifficultMenu != null)
        {
            m_DifficultMenu.gameObject.SetActive(false);
        }

        // Runs after the menu has been hidden.
        if (PostCloseAction != null)
        {
            PostCloseAction();
        }
    }

    private void ChangeDifficult(AreaModel.Param.Difficulty newDifficult)
    {
        AreaModel.Param.Difficulty difficulty = Singleton<GlobalDataManager>.I.m_CommonSaveData.LastQuestDifficulty;
        // Re-selecting the current difficulty avoids a needless scene reload.
        if (difficulty == newDifficult)
        {
            CloseMenu();
            return;
        }
        // Saved before the reload so that SetupButton in the rebuilt area reads the new
        // difficulty.
        Singleton<GlobalDataManager>.I.m_CommonSaveData.LastQuestDifficulty = newDifficult;
        SceneManager.ChangeOutGame(OutGameManager.Scene.Area);
    }
}
