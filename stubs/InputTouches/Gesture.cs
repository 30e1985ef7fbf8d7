// Stands in for the touch-gesture library's event hub: the game adds its handlers to Gesture's static
// events, and a small driver object, made when the first handler is added, reads the engine's pointer
// (Input, mouse button 0) each frame and raises touch down/up, touch held, drag start/drag/drag end and
// swipe. A pinch needs two fingers, which the one simulated pointer never gives, so onPinchE never fires.
using System;
using UnityEngine;

public static class Gesture
{
	// How far (pixels) the pointer moves before a press is a drag, and the most time a swipe may take.
	const float DragThreshold = 10f;
	const float SwipeMaxTime = 0.5f;
	const float SwipeMinDistance = 50f;

	static event Action<Vector2> s_TouchDown, s_TouchUp, s_Touch;
	static event Action<DragInfo> s_DraggingStart, s_Dragging, s_DraggingEnd;
	static event Action<SwipeInfo> s_Swipe, s_SwipeEnd;
	static event Action<PinchInfo> s_Pinch;

	public static event Action<Vector2> onTouchDownE { add { Drive(); s_TouchDown += value; } remove { s_TouchDown -= value; } }
	public static event Action<Vector2> onTouchUpE { add { Drive(); s_TouchUp += value; } remove { s_TouchUp -= value; } }
	public static event Action<Vector2> onTouchE { add { Drive(); s_Touch += value; } remove { s_Touch -= value; } }
	public static event Action<DragInfo> onDraggingStartE { add { Drive(); s_DraggingStart += value; } remove { s_DraggingStart -= value; } }
	public static event Action<DragInfo> onDraggingE { add { Drive(); s_Dragging += value; } remove { s_Dragging -= value; } }
	public static event Action<DragInfo> onDraggingEndE { add { Drive(); s_DraggingEnd += value; } remove { s_DraggingEnd -= value; } }
	public static event Action<SwipeInfo> onSwipeE { add { Drive(); s_Swipe += value; } remove { s_Swipe -= value; } }
	public static event Action<SwipeInfo> onSwipeEndE { add { Drive(); s_SwipeEnd += value; } remove { s_SwipeEnd -= value; } }
	public static event Action<PinchInfo> onPinchE { add { s_Pinch += value; } remove { s_Pinch -= value; } }

	static Driver s_Driver;

	static void Drive()
	{
		if (s_Driver != null) return;
		GameObject go = new GameObject("Gesture");
		UnityEngine.Object.DontDestroyOnLoad(go);
		s_Driver = go.AddComponent<Driver>();
	}

	class Driver : MonoBehaviour
	{
		bool m_Pressed, m_Dragging;
		Vector2 m_Start;
		float m_StartTime;

		void Update()
		{
			Vector2 pos = Input.mousePosition;
			if (Input.GetMouseButtonDown(0))
			{
				m_Pressed = true;
				m_Dragging = false;
				m_Start = pos;
				m_StartTime = Time.realtimeSinceStartup;
				if (s_TouchDown != null) s_TouchDown(pos);
			}
			else if (m_Pressed && Input.GetMouseButton(0))
			{
				if (s_Touch != null) s_Touch(pos);
				if (!m_Dragging && (pos - m_Start).magnitude >= DragThreshold)
				{
					m_Dragging = true;
					if (s_DraggingStart != null) s_DraggingStart(new DragInfo(pos));
				}
				else if (m_Dragging && s_Dragging != null)
				{
					s_Dragging(new DragInfo(pos));
				}
			}
			if (m_Pressed && Input.GetMouseButtonUp(0))
			{
				m_Pressed = false;
				if (m_Dragging && s_DraggingEnd != null) s_DraggingEnd(new DragInfo(pos));
				if ((pos - m_Start).magnitude >= SwipeMinDistance && Time.realtimeSinceStartup - m_StartTime <= SwipeMaxTime)
				{
					SwipeInfo swipe = new SwipeInfo(m_Start, pos);
					if (s_Swipe != null) s_Swipe(swipe);
					if (s_SwipeEnd != null) s_SwipeEnd(swipe);
				}
				m_Dragging = false;
				if (s_TouchUp != null) s_TouchUp(pos);
			}
		}

		void OnDestroy()
		{
			if (s_Driver == this) s_Driver = null;
		}
	}
}
