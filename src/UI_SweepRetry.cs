/*
 * Wires a retry button to a result screen: it takes the result UI from the hashtable, sends the
 * button's messages to that UI, and moves itself 230 units right.
 */
using UnityEngine;
using System.Collections;

public class UI_SweepRetry : FeatureBase
{
    public const string UI_PATH = "UI_SweepRetry";
    [SerializeField]
    private UIButton m_retry;
    private UI_Result m_ResultUI;

    public UIButton BtnRetry
    {
        get
        {
            return m_retry;
        }
    }
    public override void AppendFeature(Transform parent, Hashtable ht)
    {
        if (ht != null)
        {
            if (ht.ContainsKey("ResultUI"))
            {
                m_ResultUI = ht["ResultUI"] as UI_Result;
            }
            
        }
        // The button's message target must be the result UI's game object.
        var btn = m_retry.gameObject.GetComponent<UIButtonMessage>();
        btn.target = m_ResultUI.gameObject;
        var pos = base.transform.localPosition;
        // Only x changes, by 230 in local space; y and z stay the same.
        var newPos = new Vector3(pos.x + 230, base.transform.localPosition.y, base.transform.localPosition.z);
        base.transform.localPosition = newPos;
    }
}
