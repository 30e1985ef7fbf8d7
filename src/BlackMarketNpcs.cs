/// <summary>
/// Places three market NPC characters, one per market tier (normal, senior, top).
/// ActivateMarketChara takes the selected market type. It moves that tier's character onto its
/// active anchor and plays its animation clip. It sends each of the other two characters to its
/// inactive anchor with its animation stopped. Only the anchors' world positions are read, so they
/// act purely as markers placed in the scene. Update calls UpdateNpcTranslate on every frame.
/// </summary>
public class BlackMarketNpcs : UIController
{
    
	/// <summary>
	/// Each tier has three inspector references: the character object, the anchor it stands on when
	/// its tier is selected, and the anchor it is moved to otherwise.
	/// </summary>
	[UnityEngine.SerializeField]
	private UnityEngine.GameObject m_NormalMarketChara;
    [UnityEngine.SerializeField]
    private UnityEngine.GameObject m_NormalMarketActive;
    [UnityEngine.SerializeField]
    private UnityEngine.GameObject m_NormalMarketDisactive;
    [UnityEngine.SerializeField]
    private UnityEngine.GameObject m_SeniorMarketChara;
    [UnityEngine.SerializeField]
    private UnityEngine.GameObject m_SeniorMarketActive;
    [UnityEngine.SerializeField]
    private UnityEngine.GameObject m_SeniorMarketDisactive;
    [UnityEngine.SerializeField]
    private UnityEngine.GameObject m_TopMarketChara;
    [UnityEngine.SerializeField]
    private UnityEngine.GameObject m_TopMarketActive;
    [UnityEngine.SerializeField]
    private UnityEngine.GameObject m_TopMarketDisactive;
	
	public void OnDestroy()
	{
		
	}
	
	/// <summary>
	/// 開く
	/// </summary>
	public void Open()
	{
        
	}

	// Update is called once per frame
	private void Update()
	{
        // Runs every frame, so any per-frame NPC movement belongs in UpdateNpcTranslate.
        UpdateNpcTranslate();
    }


    void UpdateNpcTranslate()
    {
    }

    /// <summary>
    /// The three tier blocks run independently, so one call repositions every assigned character,
    /// not just the selected one. The selected character goes to its active anchor and the other
    /// two go to their inactive anchors. A character left unassigned in the inspector is skipped.
    /// </summary>
    public void ActivateMarketChara(CNMarketModel.MarketType type)
    {
        if (type == CNMarketModel.MarketType.Normal)
        {
            if (m_NormalMarketChara != null)
            {
                // Only the world position is copied from the anchor; rotation and scale of the
                // character are left as they are.
                m_NormalMarketChara.transform.position = m_NormalMarketActive.transform.position;
                UnityEngine.Animation posAnim = m_NormalMarketChara.GetComponent<UnityEngine.Animation>();
                // Plays the clip named "Take 001" on the character's legacy Animation component,
                // so each character prefab needs a clip with exactly that name.
                posAnim.Play("Take 001");
            }

        }else{
            if (m_NormalMarketChara != null)
            {
                m_NormalMarketChara.transform.position = m_NormalMarketDisactive.transform.position;
                UnityEngine.Animation posAnim = m_NormalMarketChara.GetComponent<UnityEngine.Animation>();
                // Stopping the clip leaves an unselected character still at its inactive anchor
                // until it is selected again.
                posAnim.Stop();
            }
        }

        if (type == CNMarketModel.MarketType.Senior)
        {
            if (m_SeniorMarketChara != null)
            {
                m_SeniorMarketChara.transform.position = m_SeniorMarketActive.transform.position;
                UnityEngine.Animation posAnim = m_SeniorMarketChara.GetComponent<UnityEngine.Animation>();
                posAnim.Play("Take 001");
            }

        }
        else {
            if (m_SeniorMarketChara != null)
            {
                m_SeniorMarketChara.transform.position = m_SeniorMarketDisactive.transform.position;
                UnityEngine.Animation posAnim = m_SeniorMarketChara.GetComponent<UnityEngine.Animation>();
                posAnim.Stop();
            }
        }

        if (type == CNMarketModel.MarketType.Top)
        {
            if (m_TopMarketChara != null)
            {
                m_TopMarketChara.transform.position = m_TopMarketActive.transform.position;
                UnityEngine.Animation posAnim = m_TopMarketChara.GetComponent<UnityEngine.Animation>();
                posAnim.Play("Take 001");
            }

        }
        else {
            if (m_TopMarketChara != null)
            {
                m_TopMarketChara.transform.position = m_TopMarketDisactive.transform.position;
                UnityEngine.Animation posAnim = m_TopMarketChara.GetComponent<UnityEngine.Animation>();
                posAnim.Stop();
            }
        }

    }
}
