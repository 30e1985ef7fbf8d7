/*
 * Makes a drag area the size of a scroll view's clip region and, in infinite-scroll mode, pins the
 * object at its start position. Setup runs once in Update whenever the inspector flag is ticked,
 * then clears the flag.
 */
using UnityEngine;

/// <summary>
/// 處理 DragScrollView + ScrollView 的時候物件卻往上飄的問題
/// </summary>
[ExecuteInEditMode]
public class FixedDragScrollView : MonoBehaviour {
	
	[SerializeField]
	private UIScrollView m_ScrollView;
	
	[SerializeField]
	private bool m_Setup;
	
	[SerializeField]
	private bool m_InfiniteScroll;
	
	private UIDragScrollView m_DragScrollView;
	private UIWidget m_Widget;
	private BoxCollider m_BoxCollider;
	/// <summary>
	/// Recorded in Start; while it has no value, Update leaves the position alone.
	/// </summary>
	private Vector3? m_InitPos;
	private bool m_ScrollEnd;
	
	void Start()
	{
		m_InitPos = transform.position;
		
		if (m_InfiniteScroll)
		{
			m_ScrollView.onScrollToBegin += () => {
				m_ScrollEnd = true;
			};
			
			m_ScrollView.onScrollToEnd += () => {
				m_ScrollEnd = true;
			};
			
			m_ScrollView.onScroll += () => {
				m_ScrollEnd = false;
			};
		}
	}
	
	void Update()
	{
		if (m_Setup)
		{
			Setup();
			m_Setup = false;
		}
		
		// Scroll events set m_ScrollEnd at either edge and clear it on any other scroll, so the
		// object is only free to move while the view is at an edge.
		if (m_InfiniteScroll && !m_ScrollEnd && m_InitPos.HasValue)
		{
			transform.position = m_InitPos.Value;
		}
	}
	
	private void Setup()
	{
		if (m_ScrollView == null)
		{
			return;
		}
		
		if (m_DragScrollView == null)
		{
			m_DragScrollView = gameObject.AddComponent<UIDragScrollView>();
		}
		m_DragScrollView.scrollView = m_ScrollView;
		
		if (m_Widget == null)
		{
			m_Widget = gameObject.AddComponent<UIWidget>();
		}
		
		var panel = m_ScrollView.panel;
		// baseClipRegion is (centre x, centre y, width, height), so z and w give the size; a width
		// of 399.5 becomes 400.
		m_Widget.width = Mathf.CeilToInt(panel.baseClipRegion.z);
		m_Widget.height = Mathf.CeilToInt(panel.baseClipRegion.w);

		if (m_BoxCollider == null)
		{
			m_BoxCollider = gameObject.AddComponent<BoxCollider>();
		}
		
		// ResizeCollider fits the BoxCollider to the widget that was just sized.
		m_Widget.ResizeCollider();
	}
}
