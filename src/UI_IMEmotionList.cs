/*
 * Shows a paged grid of emotion icons that slides into view and reports the chosen icon's path to
 * a caller. Open builds every item, places them ten to a page along the container's x axis, and
 * subscribes to the static Gesture touch events that Clear removes again. A touch-down raycast
 * records whether the press started on the list, hides the panel when it landed elsewhere, and
 * leaves it open for buttons. The matching touch-up turns a horizontal swipe into Next or Prev,
 * which tween the container one page width. Tween callbacks keep isMoving and the page dots in
 * step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// ゲーム内コミュニケーション：表情リストクラス
/// </summary>
public class UI_IMEmotionList : MonoBehaviour
{
	/// <summary>
	/// Horizontal distance between pages, used both in item placement and in each scroll step, so
	/// page n sits at x = n * SPACE inside the container.
	/// </summary>
	private const float SPACE = 1000.0f;
	/// <summary>
	/// Items per page, laid out as five columns of two rows.
	/// </summary>
	private const int ITEM_COUNT_PER_PAGE = 10;
	
	[SerializeField]
	private GameObject m_Container = null;
	
	/// <summary>
	/// One indicator sprite per page; the sprite at position i is lit when page i is showing.
	/// </summary>
	[SerializeField]
	private List<UISprite> m_SpritePageIcons = null;
	
	/// <summary>
	/// Filled by Open; its count drives GetPageCount.
	/// </summary>
	private List<UI_IMEmotionListItem> emotionListItems = new List<UI_IMEmotionListItem>();

	/// <summary>
	/// True from a page tween's start until its completion; touch-ups are ignored meanwhile so a
	/// swipe cannot stack a second scroll.
	/// </summary>
	private bool isMoving = false;

	protected Vector2 m_SwipStartPos;
	protected Vector2 m_SwipEndPos;
	/// <summary>
	/// Set on touch-down only when the press hit the list itself; OnTouchUp requires it before
	/// treating the release as a swipe.
	/// </summary>
	protected GameObject m_StartDraggingObject = null;

	/// <summary>
	/// Vertical offset added by Show and removed by Hide, and also passed to the show and hide
	/// callbacks.
	/// </summary>
	private static float EMOTION_LIST_TOGGLE_Y = 320.0f;
	private bool isShowing;
	public bool IsShowing { get; private set; }

	//-----------------------------------------------------

	// コールバックを登録する一般的なデリゲート
	public System.Action<float> hideCallback;
	// コールバックを登録する一般的なデリゲート
	public System.Action<float> showCallback;

	/// <summary>
	/// スタート
	/// </summary>
	private void Start()
	{
	}
	
	/// <summary>
	/// Caller's handler from Open, given the selected item's image path.
	/// </summary>
	private System.Action<string> onButton;
	
	/// <summary>
	/// 更新
	/// </summary>
	private void Update()
	{
	}

	void OnDestroy()
	{
		// Unsubscribes from the static gesture events so they stop calling into a destroyed panel.
		Clear();
	}

	public void Clear()
	{
		Gesture.onTouchDownE -= OnTouchDown;
		Gesture.onTouchUpE -= OnTouchUp;
	}
	
	/// <summary>
	/// 開く
	/// </summary>
	public void Open(System.Action<string> onButton)
	{
		this.onButton = onButton;
		
		// Builds 28 items; at ten per page that makes three pages, the last holding eight.
		for (int index = 0; index < 28; index++)
		{
			GameObject obj = Instantiate (Resources.Load("Resources_CN/UI/Prefabs/IM/UI_IMEmotionListItem")) as GameObject;
			obj.transform.parent = m_Container.transform;
			obj.transform.localScale = Vector3.one;
			// Even indices go to the upper row (y = 74) and odd ones to the lower (y = -74); the
			// column is (index % 10) / 2, stepping 148 from x = -296, and each page adds 1000. For
			// index 13: column 1 gives x = -148, page 1 adds 1000, so the item sits at (852, -74).
			obj.transform.localPosition = Vector3.up * 74 * (index % 2 == 0 ? 1 : -1) + (Vector3.left * (296.0f) + Vector3.right * 148 * (index % ITEM_COUNT_PER_PAGE / 2)) + Vector3.right * SPACE * (index / ITEM_COUNT_PER_PAGE);
			UI_IMEmotionListItem item = obj.GetComponent<UI_IMEmotionListItem>();
			// Item n gets the image path "IMEmotion/n.png" with n counting from 1, and reports
			// back through OnItemButton.
			item.Open("IMEmotion/" + (index + 1) + ".png", OnItemButton);
			emotionListItems.Add(item);
		}

		Gesture.onTouchDownE += OnTouchDown;
		Gesture.onTouchUpE += OnTouchUp;
	}

	/// <summary>
	/// メニューボタン処理
	/// </summary>
	public void OnItemButton(string str)
	{
		// The panel closes before the handler runs, so the handler sees it already hidden.
		Hide();

		if (onButton != null)
		{
			onButton(str);
		}
	}

	/// <summary>
	/// 次へ
	/// </summary>
	protected virtual void Next()
	{
		// Stops at the last page so the container never scrolls past the content.
		if (IsOnLastPage()) return;
		// スクロール
		float x = m_Container.transform.localPosition.x;
		// Tweens the container left by one page over half a second; onstart and oncomplete update
		// isMoving and the indicator dots.
		iTween.MoveTo(m_Container, iTween.Hash("x", x - SPACE, "islocal", true, "time", 0.5f, "easetype", iTween.EaseType.easeInOutQuart, "oncomplete", new Action(() => {
			this.onMoveComplete();
		}), "onstart", new System.Action(() => {
			this.onMoveStart();
		})));
	}

	/// <summary>
	/// 前へ
	/// </summary>
	protected virtual void Prev()
	{
		if (IsOnFirstPage()) return;
		// スクロール
		float x = m_Container.transform.localPosition.x;
		iTween.MoveTo(m_Container, iTween.Hash("x", x + SPACE, "islocal", true, "time", 0.5f, "easetype", iTween.EaseType.easeInOutQuart, "oncomplete", new Action(() => {
			this.onMoveComplete();
		}), "onstart", new System.Action(() => {
			this.onMoveStart();
		})));
	}
	
	/// <summary>
	/// 移動開始
	/// </summary>
	protected virtual void onMoveStart()
	{
		isMoving = true;
	}
	
	
	/// <summary>
	/// 移動完了
	/// </summary>
	protected virtual void onMoveComplete()
	{
		isMoving = false;
		
		// Pairs each indicator sprite with its index to compare against the current page.
		foreach (var item in m_SpritePageIcons.Select((v, i) => new { v, i }))
		{
			item.v.spriteName = item.i == GetPageIndex() ? "img_dot_on" : "img_dot_off";
		}
	}

	/// <summary>
	/// 最初のページ
	/// </summary>
	protected virtual bool IsOnFirstPage()
	{
		// Page 0 sits at x = 0, so any non-negative x counts as the first page.
		return m_Container.transform.localPosition.x >= 0;
	}
	
	/// <summary>
	/// 最後のページ
	/// </summary>
	protected virtual bool IsOnLastPage()
	{
		// With 28 items the last page starts at x = -2000, that is -SPACE times (3 - 1).
		return m_Container.transform.localPosition.x <= -SPACE * (GetPageCount() - 1);
	}

	/// <summary>
	/// ページ数取得
	/// </summary>
	protected virtual int GetPageCount()
	{
		// Ceiling division: 28 items give (27 / 10) + 1 = 3 pages, and an empty list still gives
		// 1.
		return (emotionListItems.Count - 1) / ITEM_COUNT_PER_PAGE + 1;
	}

	/// <summary>
	/// 現在のページ取得
	/// </summary>
	protected virtual int GetPageIndex()
	{
		// Converts the container's x back to a page number, truncating toward zero; x = -2000
		// gives page 2.
		return (int)(m_Container.transform.localPosition.x / -SPACE);
	}

	/// <summary>
	/// スワイプ座標チェック
	/// </summary>
	protected virtual void OnTouchDown(Vector2 pos)
	{
		if (m_Container == null)
		{
			return;
		}

		// Start and end are both reset to the press position, so a release without movement yields
		// zero swipe distance.
		m_SwipStartPos = m_SwipEndPos = pos;
		m_StartDraggingObject = null;
		Ray ray = Singleton<UIManager>.I.SystemGUICamera.camera.ScreenPointToRay (m_SwipStartPos);

		// Raycasts only against layers that the system UI camera both renders and accepts events
		// on.
		int			mask		= Singleton<UIManager>.I.SystemGUICamera.camera.cullingMask & (int)Singleton<UIManager>.I.SystemGUICamera.eventReceiverMask;
		// Uses the camera's configured range when positive, otherwise the full depth between its
		// near and far clip planes.
		float		dist		= Singleton<UIManager>.I.SystemGUICamera.rangeDistance > 0f ?
		Singleton<UIManager>.I.SystemGUICamera.rangeDistance :
		Singleton<UIManager>.I.SystemGUICamera.camera.farClipPlane - Singleton<UIManager>.I.SystemGUICamera.camera.nearClipPlane;
		
		RaycastHit[] hits = Physics.RaycastAll(ray, dist, mask);
		foreach (var h in hits)
		{
			// The first hit that is either the list body or a button decides the outcome; other
			// hits are passed over.
			if (h.collider.gameObject.name.Contains("UI_IMEmotionList"))
			{
				m_StartDraggingObject = h.collider.gameObject;
				return;
			}
			else if ((h.collider.gameObject.name.Contains("EmotionButton")) || (h.collider.gameObject.name.Contains("Button Face")))
			{
				return;
			}
		}

		// Reached when no hit matched the list or a button, so a press outside the panel closes
		// it.
		Hide();

	}
	
	/// <summary>
	/// スワイプ動作を検知
	/// </summary>
	protected virtual void OnTouchUp(Vector2 pos)
	{
		// Touch-ups during a page tween, or without a container, are dropped.
		if (m_Container == null || isMoving)
		{
			return;
		}

		m_SwipEndPos = pos;
		
		Ray ray = Singleton<UIManager>.I.SystemGUICamera.camera.ScreenPointToRay (m_SwipEndPos);

		int			mask		= Singleton<UIManager>.I.SystemGUICamera.camera.cullingMask & (int)Singleton<UIManager>.I.SystemGUICamera.eventReceiverMask;
		float		dist		= Singleton<UIManager>.I.SystemGUICamera.rangeDistance > 0f ?
		Singleton<UIManager>.I.SystemGUICamera.rangeDistance :
		Singleton<UIManager>.I.SystemGUICamera.camera.farClipPlane - Singleton<UIManager>.I.SystemGUICamera.camera.nearClipPlane;
		
		RaycastHit[] hits = Physics.RaycastAll (ray, dist, mask);
		foreach (var h in hits)
		{
			if (h.collider.gameObject.name.Contains("UI_IMEmotionList") && m_StartDraggingObject != null && m_StartDraggingObject.name.Contains("UI_IMEmotionList"))
			{
				m_StartDraggingObject = h.collider.gameObject;
				
				// Positive when the finger moved left: a press at x = 400 released at x = 300
				// gives 100, which exceeds 20 and calls Next; movement of 20 pixels or less in
				// either direction does nothing.
				float swipDistance = (m_SwipStartPos - m_SwipEndPos).x;
				if (swipDistance > 20)
				{
					// 次へ
					Next();
				}
				else if (swipDistance < -20)
				{
					// 戻る
					Prev();
				}
				
				// Only the first matching hit is used.
				break;
			}
		}
	}

	/// <summary>
	/// 表示切替.
	/// </summary>
	public void Toggole()
	{
		// Reads the private flag that Show and Hide maintain.
		if (this.isShowing)
		{
			Hide();

		}
		else
		{
			Show();
		}
	}

	/// <summary>
	/// 表示.
	/// </summary>
	public void Show()
	{
		// Keeps repeated Show calls from moving the panel up again each time.
		if (isShowing) return;

		Vector3 cpos = this.transform.localPosition;
		this.transform.localPosition = cpos + Vector3.up * EMOTION_LIST_TOGGLE_Y;

		isShowing = true;

		if (showCallback != null)
		{
			// コールバックを実行
			showCallback(EMOTION_LIST_TOGGLE_Y);
		}
	}
	
	/// <summary>
	/// 隠す.
	/// </summary>
	public void Hide()
	{
		// Keeps repeated Hide calls from pushing the panel below its resting position.
		if (!isShowing) return;

		Vector3 cpos = this.transform.localPosition;
		this.transform.localPosition = cpos - Vector3.up * EMOTION_LIST_TOGGLE_Y;

		isShowing = false;

		if (hideCallback != null)
		{
			// コールバックを実行
			hideCallback(EMOTION_LIST_TOGGLE_Y);
		}
	}

}
