/*
 * Shows a horizontally paged tutorial, with each help page placed 750 units to the right of the
 * previous one inside a container. Open lays out the pages, starts the arrow bob animations and
 * subscribes to the Gesture touch events. Button clicks and horizontal swipes both lead to Next or
 * Prev, which tween the container by one page width. The isMoving flag, set when a tween starts
 * and cleared when it ends, makes clicks and swipes ignored mid-slide. Clear unsubscribes the
 * touch handlers and is run from both Close and OnDestroy.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UI_TutorialHelp : MonoBehaviour
{
    /// <summary>
    /// Horizontal distance between page origins, and the distance the container slides for one page
    /// turn.
    /// </summary>
    private const float SPACE = 750;

    [SerializeField]
    private GameObject m_Container;
    [SerializeField]
    private List<UILabel> m_PageNumList;

    [SerializeField]
    private List<GameObject> m_HelpDetailList;

    [SerializeField]
    protected UIButton m_ButtonArrowL;
    [SerializeField]
    protected UIButton m_ButtonArrowR;
    [SerializeField]
    protected UIButton m_ButtonClose;

    protected Action m_OnClose;

    /// <summary>
    /// True from a page tween's onstart callback until its oncomplete, and read by button and swipe
    /// input.
    /// </summary>
    private bool isMoving = false;

    protected virtual void Awake()
    {

    }

    public virtual void Open(Action onClose)
    {
        gameObject.SetActive(true);

        m_OnClose = onClose;

        // Resetting the container to x = 0 always reopens on the first page, whatever page was
        // last shown.
        m_Container.transform.localPosition = new Vector3(0, 0, 0);
        for (int i = 0; i < m_HelpDetailList.Count; i++)
        {
            GameObject helpPage = m_HelpDetailList[i];
            // With 3 pages, they sit at x = 0, 750 and 1500 inside the container.
            helpPage.transform.localPosition = new Vector3(i * SPACE, 0, -1);
            helpPage.transform.localScale = Vector3.one;
            helpPage.gameObject.SetActive(true);
            // m_PageNumList is read at the same index as m_HelpDetailList, so it needs at least as
            // many labels as there are pages.
            m_PageNumList[i].text = (i + 1) + " / " + (m_HelpDetailList.Count);

        }
        // Putting the close button at the last page's x (1500 for 3 pages) keeps it visible only
        // on the final page.
        m_ButtonClose.transform.localPosition = new Vector3((SPACE * (m_HelpDetailList.Count - 1)), m_ButtonClose.transform.localPosition.y, -1);

        Vector3[] pathArrowL = new Vector3[2];
        pathArrowL[0] = new Vector3(10, 0);
        pathArrowL[1] = Vector3.zero;
        iTween.MoveTo(m_ButtonArrowL.gameObject, iTween.Hash("path", pathArrowL, "islocal", true, "time", 2f, "easetype", iTween.EaseType.linear, "looptype", iTween.LoopType.loop));
        // The left arrow starts hidden because the container was just reset to the first page;
        // onMoveComplete updates both arrows after each slide.
        m_ButtonArrowL.gameObject.SetActive(false);
        Vector3[] pathArrowR = new Vector3[2];
        pathArrowR[0] = new Vector3(-10, 0);
        pathArrowR[1] = Vector3.zero;

        iTween.MoveTo(m_ButtonArrowR.gameObject, iTween.Hash("path", pathArrowR, "islocal", true, "time", 2f, "easetype", iTween.EaseType.linear, "looptype", iTween.LoopType.loop));
        m_ButtonArrowR.gameObject.SetActive(true);
        Gesture.onTouchDownE += OnTouchDown;
        Gesture.onTouchUpE += OnTouchUp;
    }


    private void OnButton(GameObject buttonObj)
    {
        // Dispatches on the clicked object's name, so renaming the buttons in the scene breaks the
        // matching cases below.
        OnButtonEvent(buttonObj.name);
    }
    public virtual void OnButtonEvent(string message)
    {
        if (isMoving)
            return;

        switch (message)
        {
            case "Button Close":
                this.Close();
                break;
            // Background clicks match here but intentionally do nothing.
            case "BG Collider":
                break;
            case "Button Arrow L":
                this.Prev();
                break;
            case "Button Arrow R":
                this.Next();
                break;
        }
    }

    protected virtual void Next()
    {
        if (IsOnLastPage()) return;
        float pos_x = m_Container.transform.localPosition.x;
        iTween.MoveTo(m_Container, iTween.Hash(
            "x", pos_x - SPACE,
            "islocal", true,
            "time", 0.5f,
            "easetype", iTween.EaseType.easeInOutQuart,
            "oncomplete", (Action)(() => onMoveComplete()),
            "onstart", (Action)(() => onMoveStart())));
    }
    protected virtual void Prev()
    {
        if (IsOnFirstPage()) return;
        float pos_x = m_Container.transform.localPosition.x;
        iTween.MoveTo(m_Container, iTween.Hash(
            "x", pos_x + SPACE,
            "islocal", true,
            "time", 0.5f,
            "easetype", iTween.EaseType.easeInOutQuart,
            "oncomplete", (Action)(() => onMoveComplete()),
            "onstart", (Action)(() => onMoveStart())));
    }

    protected virtual void onMoveStart()
    {
        isMoving = true;
    }

    protected virtual void onMoveComplete()
    {
        m_ButtonArrowL.gameObject.SetActive(!IsOnFirstPage());
        m_ButtonArrowR.gameObject.SetActive(!IsOnLastPage());
        isMoving = false;
    }

    protected virtual bool IsOnFirstPage()
    {
        // Page position is derived from the container's x rather than a stored index, so the
        // checks stay in step with the tween.
        return (m_Container.transform.localPosition.x >= 0);
    }

    protected virtual bool IsOnLastPage()
    {
        // For 3 pages the last page is reached when x <= -1500.
        return (m_Container.transform.localPosition.x <= (SPACE * (m_HelpDetailList.Count - 1) * -1));
    }

    protected virtual void Close()
    {
        // Unsubscribing first stops swipes from turning pages of a hidden dialog.
        Clear();

        gameObject.SetActive(false);

        if (m_OnClose != null)
        {
            m_OnClose();
        }
    }

    void OnDestroy()
    {
        Clear();
    }

    public void Clear()
    {
        Gesture.onTouchDownE -= OnTouchDown;
        Gesture.onTouchUpE -= OnTouchUp;
    }


    protected Vector2 m_SwipStartPos = new Vector2();
    protected Vector2 m_SwipEndPos = new Vector2();

    protected virtual void OnTouchDown(Vector2 pos)
    {
        if (m_Container == null) return;
        m_SwipStartPos = m_SwipEndPos = pos;
    }

    protected virtual void OnTouchUp(Vector2 pos)
    {
        if (m_Container == null) return;
        // The end position is recorded even while a tween runs, but no page turn is started then.
        m_SwipEndPos = pos;
        if (isMoving) return;

        // Start minus end is positive for a leftward drag: start x 100, end x 60 gives 40, over
        // the 20 threshold, so Next runs; drags within 20 units either way do nothing.
        Vector2 swipVec = m_SwipStartPos - m_SwipEndPos;

        if (swipVec.x > 20)
        {
            Next();
        }
        else if (swipVec.x < -20)
        {
            Prev();
        }
    }
}
