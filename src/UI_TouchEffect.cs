/*
 * Builds eight tap effects and one swipe particle effect from Resources in Awake and keeps them as
 * children of this object. While the component is enabled it listens to Gesture events. A touch
 * reopens one of the pooled tap effects at the point returned by UIManager.ScreenToUIPos. The drag
 * events start the swipe particles, move them along with the drag and stop them.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

/// <summary>
/// 터치 이펙트 관련
/// </summary>
public class UI_TouchEffect : MonoBehaviour
{
    private GameObject m_DragEffectObject;
    private ParticleSystem m_DragEffectParticleSystem;

    [Serializable]
    public class TapEffectItem
    {
        public GameObject m_EffectObject;
        /// <summary>
        /// The open tween drives this from 0 to 1 over one second; it starts at 1, so an item that
        /// has never been used counts as finished.
        /// </summary>
        public float m_Timer = 1f;

        public void Open(Vector2 tpos)
        {
            m_EffectObject.transform.localPosition = tpos;

            // Turning the object off and then on runs its enable behaviour again, even if it was
            // already active.
            m_EffectObject.gameObject.SetActive(false);
            m_EffectObject.gameObject.SetActive(true);

            Action<float> OnUpdateAction = v => this.m_Timer = v;
            Action OnComplete = () => this.Close();
            // Any earlier tween on this item is stopped first, so only one tween drives m_Timer
            // and the 1 s close.
            iTween.StopByName(m_EffectObject.gameObject, "open");
            iTween.ValueTo(m_EffectObject.gameObject, iTween.Hash(
                    "name", "open",
                    "from", 0, "to", 1, "time", 1,
                    "onupdate", OnUpdateAction,
                    "oncomplete", OnComplete
                    ));
        }

        public void Close()
        {
            m_EffectObject.gameObject.SetActive(false);
        }
    };

    private List<TapEffectItem> m_TapEffectItems = new List<TapEffectItem>();

    private void Awake()
    {
        for (int i = 0; i < 8; ++i)
        {
            GameObject go = Instantiate(Resources.Load("OutGame/Touches/touch_pa")) as GameObject;
            go.transform.parent = transform;
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = Vector3.zero;

            TapEffectItem tei = new TapEffectItem();
            tei.m_EffectObject = go;
            tei.Close();
            m_TapEffectItems.Add(tei);
        }

        GameObject goDrag = Instantiate(Resources.Load("OutGame/Touches/swipe_pa")) as GameObject;
        goDrag.transform.parent = transform;
        goDrag.transform.localScale = Vector3.one;
        goDrag.transform.localPosition = Vector3.zero;
        m_DragEffectParticleSystem = goDrag.GetComponentInChildren<ParticleSystem>();
        m_DragEffectObject = goDrag;
    }

    /// <summary>
    /// Removes the event handlers in case the object is destroyed without OnDisable having run;
    /// removing a handler that is not attached does nothing.
    /// </summary>
    private void OnDestroy()
    {
        OnDisable();
    }

    private void OnEnable()
    {
        // These subscriptions pair with OnDisable, so the handlers run only while this component
        // is enabled.
        Gesture.onTouchDownE += OnTouchDown;
        Gesture.onDraggingStartE += OnDragStart;
        Gesture.onDraggingE += OnDrag;
        Gesture.onDraggingEndE += OnDragEnd;

        // Any tap effect left visible is hidden when the component is enabled again.
        foreach (var i in m_TapEffectItems) i.Close();
    }

    private void OnDisable()
    {
        Gesture.onTouchDownE -= OnTouchDown;
        Gesture.onDraggingStartE -= OnDragStart;
        Gesture.onDraggingE -= OnDrag;
        Gesture.onDraggingEndE -= OnDragEnd;
    }

    void OnMouseDown( Vector2 pos ) {
        OnTouchDown(pos);
    }

    void OnTouchDown( Vector2 pos )
    {
        if (m_TapEffectItems == null) return;

        // Reuses the item with the highest timer, which is an idle one or the one furthest through
        // its tween; for example, timers 1, 0.3 and 0.7 pick the item at 1. When all eight are
        // busy, the oldest effect is restarted.
        var orderItems = m_TapEffectItems.OrderByDescending(i => i.m_Timer);
        TapEffectItem tei = orderItems.FirstOrDefault();

        if (tei != null)
        {
            tei.Open(Singleton<UIManager>.I.ScreenToUIPos(pos));
        }
    }

    void OnDragStart(DragInfo info)
    {
        if (m_DragEffectParticleSystem == null) return;
        m_DragEffectParticleSystem.Play();
    }

    void OnDrag(DragInfo info)
    {
        if (m_DragEffectParticleSystem == null) return;

        // The swipe object follows the drag in UI coordinates, and its particles trail behind it.
        Vector2 pos = Singleton<UIManager>.I.ScreenToUIPos(info.pos);
        m_DragEffectObject.transform.localPosition = pos;
    }

    void OnDragEnd(DragInfo info)
    {
        if (m_DragEffectParticleSystem == null) return;

        m_DragEffectParticleSystem.Stop();
    }
}
