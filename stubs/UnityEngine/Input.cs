// Stand-in for UnityEngine.Input, Touch, TouchPhase and KeyCode: one simulated pointer that the Host
// presses, moves and releases (Engine.PointerDown/PointerMove/PointerUp). Input reports it as mouse
// button 0 and as one touch, the way a touch screen does; a change shows from the next frame on.
// There is no keyboard: no key is ever down.
using System;

namespace UnityEngine
{
	public enum TouchPhase
	{
		Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
		A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
		N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
		Delete = 127, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Menu = 319,
		LeftShift = 304, RightShift = 303, LeftControl = 306, RightControl = 305,
		Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
	}

	public sealed class Input
	{
		static bool s_Down;
		static int s_DownFrame = -1;
		static int s_UpFrame = -1;
		static int s_MoveFrame = -1;
		static Vector2 s_Position;
		static Vector2 s_Delta;

		internal static void Reset()
		{
			s_Down = false;
			s_DownFrame = s_UpFrame = s_MoveFrame = -1;
			s_Position = s_Delta = Vector2.zero;
		}

		internal static void PointerDown(Vector2 p)
		{
			s_Down = true;
			s_DownFrame = Time.s_FrameCount + 1;
			s_Position = p;
			s_Delta = Vector2.zero;
		}

		internal static void PointerMove(Vector2 p)
		{
			s_Delta = p - s_Position;
			s_Position = p;
			s_MoveFrame = Time.s_FrameCount + 1;
		}

		internal static void PointerUp()
		{
			s_Down = false;
			s_UpFrame = Time.s_FrameCount + 1;
		}

		public static bool multiTouchEnabled { get; set; }
		public static bool simulateMouseWithTouches { get; set; }
		public static bool touchSupported { get { return true; } }
		public static bool mousePresent { get { return false; } }

		public static Vector3 mousePosition
		{
			get { return new Vector3(s_Position.x, s_Position.y, 0f); }
		}

		public static bool GetMouseButton(int button)
		{
			return button == 0 && s_Down && s_DownFrame <= Time.s_FrameCount;
		}

		public static bool GetMouseButtonDown(int button)
		{
			return button == 0 && s_DownFrame == Time.s_FrameCount;
		}

		public static bool GetMouseButtonUp(int button)
		{
			return button == 0 && s_UpFrame == Time.s_FrameCount;
		}

		public static int touchCount
		{
			get { return GetMouseButton(0) || GetMouseButtonUp(0) ? 1 : 0; }
		}

		public static Touch GetTouch(int index)
		{
			if (index != 0 || touchCount == 0) throw new ArgumentException("Index out of bounds.");
			Touch t = new Touch();
			t.fingerId = 0;
			t.position = s_Position;
			t.tapCount = 1;
			t.deltaTime = Time.s_DeltaTime;
			if (s_UpFrame == Time.s_FrameCount) t.phase = TouchPhase.Ended;
			else if (s_DownFrame == Time.s_FrameCount) t.phase = TouchPhase.Began;
			else if (s_MoveFrame == Time.s_FrameCount) { t.phase = TouchPhase.Moved; t.deltaPosition = s_Delta; }
			else t.phase = TouchPhase.Stationary;
			return t;
		}

		public static Touch[] touches
		{
			get { return touchCount == 0 ? new Touch[0] : new Touch[] { GetTouch(0) }; }
		}

		public static bool anyKey { get { return GetMouseButton(0); } }
		public static bool anyKeyDown { get { return GetMouseButtonDown(0); } }

		public static bool GetKey(KeyCode key) { return key == KeyCode.Mouse0 && GetMouseButton(0); }
		public static bool GetKeyDown(KeyCode key) { return key == KeyCode.Mouse0 && GetMouseButtonDown(0); }
		public static bool GetKeyUp(KeyCode key) { return key == KeyCode.Mouse0 && GetMouseButtonUp(0); }
		public static bool GetKey(string name) { return false; }
		public static bool GetKeyDown(string name) { return false; }
		public static bool GetKeyUp(string name) { return false; }
		public static bool GetButton(string buttonName) { return false; }
		public static bool GetButtonDown(string buttonName) { return false; }
		public static bool GetButtonUp(string buttonName) { return false; }
		public static float GetAxis(string axisName) { return 0f; }
		public static float GetAxisRaw(string axisName) { return 0f; }
		public static Vector3 acceleration { get { return Vector3.zero; } }
		public static string inputString { get { return ""; } }
	}
}
