/*
 * Plays a camera Animation clip for the debris counter and ties its progress to a BlurEffect on
 * the same camera. Play picks a clip name and a blur direction for each Anim value.
 * PlayAnimation_Impl then runs as a coroutine: it passes the clip's normalized time to the update
 * callbacks each frame and fires the completion callbacks once the clip stops. In-clips enable the
 * blur and raise its spread as they play; out-clips lower it and disable the blur at the end.
 */
using System.Collections;
using System;
using UnityEngine;

public class UI_DebrisCounter : MonoBehaviour
{
    public const string UI_PATH = "OutGame/Debris/DebrisCounter.prefab";

    [SerializeField] private Camera m_Camera = null;
    [SerializeField] private Animation m_AnimationCamera = null;
    
    private BlurEffect m_Blur3d = null;

    /// <summary>
    /// Looks up the BlurEffect on m_Camera on first use and caches it; while the lookup yields null
    /// it is repeated on every access.
    /// </summary>
    private BlurEffect Blur3D { get
    {
        if (m_Blur3d == null) m_Blur3d = m_Camera.GetComponent<BlurEffect>();
        return m_Blur3d;
    } }

    public void SetCameraActive(bool active)
    {
        m_Camera.enabled = active;
    }

    public enum Anim
    {
        Normal_In,
        Normal_Out,
        Event_In,
        Take_0012,      // Take 0012. 이건 그냥 out
    }

    public void Play(Anim anim, Action<float> userOnUpdate = null, Action userOnComplete = null)
    {
        // Both delegates start as no-op lambdas, so they are non-null even when the caller passes
        // nothing, and Play therefore always goes through the coroutine path of PlayAnimation.
        Action<float> onUpdate   = (ratio => { });
        Action        onComplete = () => { };
        string animeName = "nomal";


        // User callbacks are combined first, so they run before the blur handlers added in the
        // switch.
        onUpdate   += userOnUpdate;
        onComplete += userOnComplete;

        switch (anim)
        {
            case Anim.Normal_In:
                Blur3D.enabled = true;
                onUpdate += OnBlurInUpdate;
                animeName = "nomal";
                break;
            case Anim.Normal_Out:
                onUpdate += OnBlurOutUpdate;
                // Runs after the coroutine's final onUpdate(1f), which has already brought the
                // spread down to 0.
                onComplete += () => {
                    Blur3D.enabled = false;
                };
                animeName = "nomal_out";
                break;
            case Anim.Event_In:
                Blur3D.enabled = true;
                onUpdate += OnBlurInUpdate;
                animeName = "event";
                break;            
            case Anim.Take_0012:
                onUpdate += OnBlurOutUpdate;
                onComplete += () => {
                    Blur3D.enabled = false;
                };
                animeName = "Take 0012";
                break;
        }
        PlayAnimation(m_AnimationCamera, animeName, onUpdate, onComplete);
    }

    private void PlayAnimation(Animation anim, string index, Action<float> onUpdate = null, Action onComplete = null)
    {
        if (onUpdate != null || onComplete != null)
        {
            StartCoroutine(PlayAnimation_Impl(anim, index, onUpdate, onComplete));
        }
        else
        {
            anim.Play(index);
        }
    }

    private IEnumerator PlayAnimation_Impl(Animation anim, string index, Action<float> onUpdate, Action onComplete)
    {
        if (onUpdate == null) onUpdate = (val => {});
        if (onComplete == null) onComplete = () => { };

        anim.Play(index);
        while (anim != null && anim.isPlaying)
        {
            onUpdate(anim[index].normalizedTime);
            yield return new WaitForEndOfFrame();
        }
        // Reports 1 after the loop so handlers end at full progress even if the last sampled time
        // was below 1; this also runs when the loop ended because the Animation was destroyed.
        onUpdate(1f);
        onComplete();
    }

    private void OnBlurInUpdate(float ratio)
    {
        Blur3D.blurSpread = ratio;
    }
    private void OnBlurOutUpdate(float ratio)
    {
        Blur3D.blurSpread = 1f - ratio;
    }
}
