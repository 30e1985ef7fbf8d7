/*
 * A single button that cycles the quest difficulty of the current area and reloads the area scene
 * with the new choice. Setup shows the nightmare frame and lock icon from the area's quest list
 * and paints the saved LastQuestDifficulty. Each press moves nowDifficulty one step (Normal to
 * Hard, Hard to Nightmare or back to Normal when nightmare is not allowed, Nightmare to Normal)
 * and repaints. When nightmare is allowed the change is deferred: Update counts down Interval
 * seconds and only then saves and reloads, so quick presses can pass over a level. Otherwise the
 * change is saved and the scene reloaded at once.
 */
using UnityEngine;

public class UI_AreaDifficultButton : MonoBehaviour
{
    private Color grayColor = new Color(0.5f, 0.5f, 0.5f); //色が空の時の色
    private Color clearColor = new Color(255f, 255f, 255f); //色が白い時の色

    public UI_Area area;

    // ボタンのベースレイ
    [SerializeField]
    private GameObject normalBG;
    [SerializeField]
    private GameObject hardBG;
    [SerializeField]
    private GameObject nightmareBG;

    // ボタンについているサークルの枠線
    [SerializeField]
    private UISprite normalCircleFrame;
    [SerializeField]
    private UISprite hardCircleFrame;
    [SerializeField]
    private UISprite nightmareCircleFrame;

    // ボタンについているサークル全体
    [SerializeField]
    private UISprite normalCircle;
    [SerializeField]
    private UISprite hardCircle;
    [SerializeField]
    private UISprite nightmareCircle;

    [SerializeField]
    private UISprite lockIcon;

    // インタラクション用の保存しておく値達
    Vector3 validPos;
    Vector3 validScale;
    Vector3 invalidPos;
    Vector3 invalidScale;
    /// <summary>
    /// Seconds left before a pending choice is committed; 0 means nothing is pending.
    /// </summary>
    float time;
    /// <summary>
    /// Difficulty shown on the button, which can differ from the saved one until Update commits it.
    /// </summary>
    AreaModel.Param.Difficulty nowDifficulty;

    public void CleanUp()
    {
    }

    public void Setup()
    {
        nightmareCircleFrame.gameObject.SetActive(Singleton<GlobalDataManager>.I.m_CurrentArea.questList.ShowNightmare);
        lockIcon.gameObject.SetActive(!Singleton<GlobalDataManager>.I.m_CurrentArea.questList.AllowNightmare);
        
        switch (Singleton<GlobalDataManager>.I.m_CommonSaveData.LastQuestDifficulty)
        {
            case AreaModel.Param.Difficulty.Normal:
                changeToNormalUI();
                break;
            case AreaModel.Param.Difficulty.Hard:
                changeToHardUI();
                break;
            case AreaModel.Param.Difficulty.Nightmare:
                changeToNightmareUI();
                break;
        }
    }

    void Start()
    {
        time = 0f;

        // Starts in step with the saved value, so nothing is pending until a press changes it.
        nowDifficulty = Singleton<GlobalDataManager>.I.m_CommonSaveData.LastQuestDifficulty;
    }

    const float Interval = 0.7f;
    void Update()
    {
        // Counts down only while a choice is pending and still differs from the saved value; if
        // presses cycle back to the saved difficulty, time stays where it is and nothing reloads.
        if (0f < time && nowDifficulty != Singleton<GlobalDataManager>.I.m_CommonSaveData.LastQuestDifficulty)
        {
            // Uses UI delta time; e.g. with Interval 0.7 and 0.1 per frame, the choice commits
            // about seven frames after the last press.
            time -= Singleton<TimeManager>.I.DeltaTimeUI;
            if (time <= 0f)
            {
                Singleton<GlobalDataManager>.I.m_CommonSaveData.LastQuestDifficulty = nowDifficulty;
                SceneManager.ChangeOutGame(OutGameManager.Scene.Area);
                time = 0f;
            }
        }
    }

    /// <summary>
    /// Drops a pending choice by syncing nowDifficulty with the saved value and repainting; with
    /// the two equal, Update stops counting down.
    /// </summary>
    public void CancelChangeOutGame()
    {
        nowDifficulty = Singleton<GlobalDataManager>.I.m_CommonSaveData.LastQuestDifficulty;
        switch (nowDifficulty)
        {
            case AreaModel.Param.Difficulty.Normal:
                changeToNormalUI();
                break;
            case AreaModel.Param.Difficulty.Hard:
                changeToHardUI();
                break;
            case AreaModel.Param.Difficulty.Nightmare:
                changeToNightmareUI();
                break;
        }
    }

    private void OnButton(GameObject btn)
    {
        // The pressed object's name is the difficulty currently shown, and each case moves on to
        // the next one.
        var type = btn.gameObject.name;
        switch (type)
        {
            case "Normal":
                changeToHardUI();
                nowDifficulty = AreaModel.Param.Difficulty.Hard;
                break;
            case "Hard":
                if (Singleton<GlobalDataManager>.I.m_CurrentArea.questList.AllowNightmare)
                {
                    changeToNightmareUI();
                    nowDifficulty = AreaModel.Param.Difficulty.Nightmare;
                }
                else
                {
                    changeToNormalUI();
                    nowDifficulty = AreaModel.Param.Difficulty.Normal;
                }
                break;
            case "Nightmare":
                changeToNormalUI();
                nowDifficulty = AreaModel.Param.Difficulty.Normal;
                break;
        }

        if (Singleton<GlobalDataManager>.I.m_CurrentArea.questList.AllowNightmare)
        {
            // Each press restarts the full wait, so only the last of a quick series of presses is
            // committed.
            time = Interval;
        }
        else
        {
            // With nightmare not allowed there are only two states, so the choice is saved and the
            // scene reloaded immediately.
            Singleton<GlobalDataManager>.I.m_CommonSaveData.LastQuestDifficulty = nowDifficulty;
            SceneManager.ChangeOutGame(OutGameManager.Scene.Area);
        }
    }
    
    /// <summary>
    /// Each paint method shows one background and colors that difficulty's circle and frame with
    /// clearColor while graying the other two.
    /// </summary>
    private void changeToNormalUI()
    {
        normalBG.gameObject.SetActive(true);
        hardBG.gameObject.SetActive(false);
        nightmareBG.gameObject.SetActive(false);
        normalCircle.color = clearColor;
        normalCircleFrame.color = clearColor;
        hardCircle.color = grayColor;
        hardCircleFrame.color = grayColor;
        nightmareCircle.color = grayColor;
        nightmareCircleFrame.color = grayColor;
    }

    private void changeToHardUI()
    {
        normalBG.gameObject.SetActive(false);
        hardBG.gameObject.SetActive(true);
        nightmareBG.gameObject.SetActive(false);
        normalCircle.color = grayColor;
        normalCircleFrame.color = grayColor;
        hardCircle.color = clearColor;
        hardCircleFrame.color = clearColor;
        nightmareCircle.color = grayColor;
        nightmareCircleFrame.color = grayColor;
    }

    private void changeToNightmareUI()
    {
        normalBG.gameObject.SetActive(false);
        hardBG.gameObject.SetActive(false);
        nightmareBG.gameObject.SetActive(true);
        normalCircle.color = grayColor;
        normalCircleFrame.color = grayColor;
        hardCircle.color = grayColor;
        hardCircleFrame.color = grayColor;
        nightmareCircle.color = clearColor;
        nightmareCircleFrame.color = clearColor;
    }
}
