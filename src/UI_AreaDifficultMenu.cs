/*
 * Holds inspector references for a difficulty menu's background and three buttons, plus heights
 * for two or three difficulties; it declares fields only and has no behavior.
 */
using UnityEngine;


public class UI_AreaDifficultMenu : MonoBehaviour
{
    [SerializeField]
    private UISprite m_SpriteBG;

    [SerializeField]
    private UI_AreaDifficultMenuButton m_ButtonNormal;

    [SerializeField]
    private UI_AreaDifficultMenuButton m_ButtonHard;

    [SerializeField]
    private UI_AreaDifficultMenuButton m_ButtonNightmare;

    private AreaModel.Param m_AreaParam;

    private int m_rankNightmareLock;

    private int m_DifficultyCount;

    [SerializeField]
    private int height2Difficulty;

    [SerializeField]
    private int height3Difficulty;

}
