/*
 * Shows whether a synthesis cost is affordable: when enough, it sets the label to m_EnoughColor
 * and stops the lack tween; otherwise it enables the lack color tween.
 */
using App;
using UnityEngine;

public class SynthesisCostLabelEffect : MonoBehaviour
{
    [SerializeField]
    private UILabel m_Target;

    [SerializeField]
    private TweenColor m_LackColorTween;

    [SerializeField]
    private Color m_EnoughColor = Color.white;

    public void UpdateEffect(bool isEnough)
    {
        if (isEnough)
        {
            m_Target.color = m_EnoughColor;
            m_LackColorTween.enabled = false;
        }
        else
        {
            m_LackColorTween.enabled = true;
        }
    }
}
