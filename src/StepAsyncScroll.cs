/*
 * Shows a long list through a fixed pool of item objects, one group at a time, and pulls data in
 * pages through a callback from the caller. Open builds a typed wrapper, hooks its handlers to the
 * scroll view's begin and end events and lets it create the pool and request the first page. At
 * the end edge the wrapper shows the next cached group or fetches more data. At the begin edge it
 * steps back one group. Fetched data piles up in a cache, while the pool stays at the group size
 * fixed at Open.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// 階段式的非同步捲動顯示(必須使用 UIScrollView)
/// </summary>
public class StepAsyncScroll : MonoBehaviour
{
	[SerializeField]
	private UIScrollView m_ScrollView;

	/// <summary>
	/// Held as the untyped base class so Start, Update and the public methods can forward calls
	/// without type arguments. It is null until Open.
	/// </summary>
	private ScrollWrapper m_Wrapper;

	[SerializeField]
	private float m_ItemSize = 150f;

	[SerializeField]
	private int m_ItemGroupNum = 5;

	/// <summary>
	/// The wrapper copies this value during Open, so a change only affects later Open calls.
	/// </summary>
	public int SyncGroupNum { get { return m_ItemGroupNum; } set { m_ItemGroupNum = value; } }

	public UIScrollView ScrollView { get { return m_ScrollView; } }

	/// <summary>
	/// The caller's async function calls this with the fetched page. A null or empty page adds
	/// nothing to the cache.
	/// </summary>
	public delegate void AsyncCompleted<T> (List<T> data);

	/// <summary>
	/// 打開捲動
	/// </summary>
	/// <param name="createItemFunc">建立捲軸物件個體方法</param>
	/// <param name="refreshFunc">刷新捲軸物件個體方法</param>
	/// <param name="asyncFunc">非同步資料的方法</param>
	/// <param name="openComplete">開啟完成</param>
	/// <typeparam name="T1">捲動物件個體類型</typeparam>
	/// <typeparam name="T2">非同步用到的資料類型</typeparam>
	public void Open<T1, T2> (
		Func<T1> createItemFunc,
		Action<T1, T2> refreshFunc,
		Action<AsyncCompleted<T2>, int, int> asyncFunc,
		Action openComplete) where T1 : MonoBehaviour
	{
		// Each Open builds a new wrapper and adds its handlers to the scroll events. The old
		// wrapper's handlers are removed first, so repeated opens do not stack them.
		if (m_Wrapper != null)
		{
			m_Wrapper.Unbind(m_ScrollView);
		}
		var wrapper = new StepAsyncScrollWrapper<T1, T2>();
		m_Wrapper = wrapper;

		wrapper.m_ScrollView = m_ScrollView;
		wrapper.m_ItemSize = m_ItemSize;
		wrapper.m_ItemGroupNum = m_ItemGroupNum;
		m_ScrollView.onScrollToBegin += wrapper.OnScrollToBegin;
		m_ScrollView.onScrollToEnd += wrapper.OnScrollToEnd;

		wrapper.Open(createItemFunc, refreshFunc, asyncFunc, openComplete);
	}

	void Start ()
	{
		// Forwards only if Open ran before Unity called Start.
		if (m_Wrapper != null)
		{
			m_Wrapper.Start();
		}
	}

	void Update()
	{
		if (m_Wrapper != null)
		{
			m_Wrapper.Update();
		}
	}

	/// <summary>
	/// 重設捲動
	/// (目前是捲到最上方)
	/// </summary>
	public void ResetScroll()
	{
		if (m_Wrapper != null)
		{
			m_Wrapper.ResetScroll();
		}
	}

	/// <summary>
	/// 關閉非同步
	/// </summary>
	public void DisableStepAsync()
	{
		if (m_Wrapper != null)
		{
			m_Wrapper.DisableStepAsync();
		}
	}

	// 捲動用包裝物件
	private class ScrollWrapper
	{
		public virtual void Start()
		{
			
		}

		public virtual void Update()
		{
			
		}

		public virtual void ResetScroll()
		{

		}

		public virtual void DisableStepAsync()
		{

		}

		public virtual void Unbind(UIScrollView scrollView)
		{

		}
	}

	// 包裝逐段捲動顯示 - 用於面向手機
	private class StepAsyncScrollWrapper<T1, T2> : ScrollWrapper where T1 : MonoBehaviour
	{
		public UIScrollView m_ScrollView;
		private Action<T1, T2> m_RefreshFunc;
		private Action<AsyncCompleted<T2>, int, int> m_AsyncFunc;
		/// <summary>
		/// -1 means nothing is shown yet. Together with m_ItemNumOnShow it marks the visible cache
		/// range [start, start + num).
		/// </summary>
		private int m_StartIndexOnShow = -1;
		private int m_ItemNumOnShow = 0;
		public float m_ItemSize = 150f;
		public int m_ItemGroupNum = 5;
		private bool m_IsEnableStepAsync = true;
		/// <summary>
		/// Stops overlapping requests while end events keep firing during a fetch.
		/// </summary>
		private bool m_IsFetching = false;

		public override void Unbind(UIScrollView scrollView)
		{
			scrollView.onScrollToBegin -= OnScrollToBegin;
			scrollView.onScrollToEnd -= OnScrollToEnd;
		}

		private int m_NextStartIndexOnShow
		{
			get
			{
				// Before anything is shown this gives 0. With start 5 and 5 shown it gives 10.
				return m_StartIndexOnShow >= 0 ? m_StartIndexOnShow + m_ItemNumOnShow : 0;
			}
		}

		private List<T1> m_Items = new List<T1>();
		private List<T2> m_CacheAsyncData = new List<T2>();

		public override void Start() { }

		public override void Update() { }

		public void Open(
			Func<T1> createItemFunc,
			Action<T1, T2> refreshFunc,
			Action<AsyncCompleted<T2>, int, int> asyncFunc,
			Action openComplete)
		{
			m_CacheAsyncData.Clear();
			m_RefreshFunc = refreshFunc;
			m_AsyncFunc = asyncFunc;
			Setup(createItemFunc);

			if (m_AsyncFunc != null)
			{
				m_IsFetching = true;
				// The first page starts at index 1, one-based, and is m_ItemGroupNum long.
				// openComplete runs only after that first group is shown.
				m_AsyncFunc((result) =>
				{
					m_IsFetching = false;
					if (result != null && result.Count > 0)
					{
						m_CacheAsyncData.AddRange(result);
					}
					ShowNextGroup();

					if (openComplete != null)
					{
						openComplete();
					}
				}, 1, m_ItemGroupNum);
			}
			else if (openComplete != null)
			{
				openComplete();
			}
		}

		// 回到頂端
		public void OnScrollToBegin()
		{
			ShowPrevGroup();
		}

		// 捲到底部時
		public void OnScrollToEnd()
		{
			// After DisableStepAsync, end events neither fetch nor advance, but begin events still
			// step back.
			if (!m_IsEnableStepAsync)
			{
				return;
			}

			// 資料不足, 撈取後續資料
			if (m_CacheAsyncData.Count <= 0 || m_NextStartIndexOnShow >= m_CacheAsyncData.Count)
			{
				if (m_AsyncFunc != null && !m_IsFetching)
				{
					m_IsFetching = true;
					m_AsyncFunc((result) =>
					{
						m_IsFetching = false;
						if (result != null && result.Count > 0)
						{
							m_CacheAsyncData.AddRange(result);
						}
						ShowNextGroup();
					}, m_NextStartIndexOnShow + 1, m_ItemGroupNum);
				}
				return;
			}

			// 顯示下一組
			ShowNextGroup();
		}

		// 初始化
		public void Setup(Func<T1> createItemFunc)
		{
			// 建立物件
			for (var i = 0; i < m_ItemGroupNum; ++i)
			{
				// The pool has exactly m_ItemGroupNum objects, which caps how many items a group
				// can show.
				m_Items.Add(createItemFunc());
			}

			// 每個物件的排列位置
			float offsetX = 0f;
			float offsetY = 0f;

			for (var i = 0; i < m_Items.Count; ++i)
			{
				var item = m_Items[i];
				var itemTransform = item.transform;
				var posX = m_ScrollView.canMoveHorizontally ? (m_ItemSize * i + offsetX) : 0;
				// Items are laid out along whichever axis can move. With a size of 150, item 2
				// sits at x 300 or y -300.
				var posY = m_ScrollView.canMoveVertically ? (offsetY - m_ItemSize * i) : 0;
				itemTransform.localPosition = new Vector3(posX, posY, 0f);
				item.gameObject.SetActive(false);
			}
		}

		// 顯示下一組
		private void ShowNextGroup()
		{
			if (m_CacheAsyncData.Count <= 0)
			{
				return;
			}

			if (m_NextStartIndexOnShow >= m_CacheAsyncData.Count)
			{
				return;
			}

			var nextStartIndex = m_NextStartIndexOnShow;
			// With 12 cached and a group size of 5, groups start at 0, 5 and 10, and the last one
			// shows 2 items.
			m_ItemNumOnShow = Mathf.Min(m_ItemGroupNum , m_CacheAsyncData.Count - nextStartIndex);
			m_StartIndexOnShow = nextStartIndex;
			RefreshItems(m_StartIndexOnShow, m_ItemNumOnShow);
		}
		
		// 顯示上一組
		private void ShowPrevGroup()
		{
			if (m_StartIndexOnShow <= 0)
			{
				return;
			}
			
			if (m_CacheAsyncData.Count <= 0)
			{
				return;
			}
			
			m_ItemNumOnShow = Mathf.Min(m_ItemGroupNum, m_CacheAsyncData.Count);
			// Steps back a full group and clamps at 0: from start 10 it goes to 5, and from start
			// 3 it goes to 0.
			m_StartIndexOnShow = Mathf.Max(0, m_StartIndexOnShow - m_ItemNumOnShow);
			RefreshItems(m_StartIndexOnShow, m_ItemNumOnShow);
		}

		// 更新物件用的資料
		private void RefreshItems(int startIndex, int count)
		{
			for (var i = 0; i < m_Items.Count; ++i)
			{
				var item = m_Items[i];
				// count is never larger than the pool, and pool objects past count are hidden.
				if (i < count)
				{
					var asyncData = m_CacheAsyncData[startIndex + i];
					item.gameObject.SetActive(true);
					m_RefreshFunc(item, asyncData);
				}
				else
				{
					item.gameObject.SetActive(false);
				}
			}
			m_ScrollView.ResetPosition();
		}

		// 重設捲動到頂端
		public override void ResetScroll()
		{
			// Start 0 with count 0 makes the next start 0, so ShowNextGroup shows the first cached
			// group.
			m_StartIndexOnShow = 0;
			m_ItemNumOnShow = 0;
			ShowNextGroup();
			m_ScrollView.ResetPosition();
		}

		// 關閉非同步
		public override void DisableStepAsync()
		{
			m_IsEnableStepAsync = false;
		}
	}
}
