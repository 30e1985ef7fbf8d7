/*
 * Sets the look of one difficulty menu entry from a State value. Each sprite reference is optional
 * and is skipped when unassigned.
 */
using UnityEngine;


public class UI_AreaDifficultMenuButton : MonoBehaviour
{
    [SerializeField]
    private UISprite m_SpriteBase;

    [SerializeField]
    private UISprite m_SpriteFrame;

    [SerializeField]
    private UISprite m_SpriteCaption;

    [SerializeField]
    private UISprite m_SpriteLock;

    [SerializeField]
    private UIButton m_Button;

    public enum State
    {
        NONE,
        LOCK,
        DEFAULT,
        SELECTED
    }

    public void SetState(State state)
    {
        Color defColor = Color.white;
        // SELECTED darkens the base and caption to 40% grey; every other state restores white.
        Color selColor = new Color(0.4F, 0.4F, 0.4F);
        if (m_SpriteLock != null)
        {
            // The lock sprite shows only for LOCK.
            m_SpriteLock.gameObject.SetActive(state == State.LOCK);
        }
        if (m_SpriteBase != null)
        {
            switch (state)
            {
                case State.SELECTED:
                    m_SpriteBase.color = selColor;
                    break;
                default:
                    m_SpriteBase.color = defColor;
                    break;
            }
        }
        if (m_SpriteCaption != null)
        {
            switch (state)
            {
                case State.SELECTED:
                    m_SpriteCaption.color = selColor;
                    break;
                default:
                    m_SpriteCaption.color = defColor;
                    break;
            }
        }
        if (m_Button != null)
        {
            // Only NONE hides the whole button object; LOCK leaves it active and visible.
            m_Button.gameObject.SetActive(!(state == State.NONE));
        }
    }
}
