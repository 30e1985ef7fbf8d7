/*
 * Reports whether the background Animation or the logo Animator's legacy animation is still
 * playing, and from Update invokes m_OnAnimationEnd once both have stopped.
 */
using System;
using UnityEngine;
using ModuleMaterial;

public class UI_TitleBack : MonoBehaviour
{
	[SerializeField]
	private Animation				m_AnimationBG;

	[SerializeField]
	private Animator				m_AnimatorLogo;
    [SerializeField]
    private GameObject              logoObject;
    public GameObject LogoObject { get { return logoObject; } }

    public Action					m_OnAnimationEnd;
	
#region MonoBechaviour
    public void Awake()
    {
        gameObject.AddComponent<MaterialDisposer>();
    }
#endregion


    public bool IsPlaying()
    {
        if (m_AnimationBG.isPlaying)
            return true;

        if (m_AnimatorLogo.animation != null && m_AnimatorLogo.animation.isPlaying)
            return true;
        
        return false;
    }

    private void Update()
    {
        if (m_OnAnimationEnd != null)
        {
            if (IsPlaying() == false)
            {
                m_OnAnimationEnd.Invoke();
                // The callback is cleared after it runs, so it fires once per assignment and has
                // to be set again to wait for the next stop.
                m_OnAnimationEnd = null;
            }
        }
    }
}
