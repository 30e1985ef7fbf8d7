// Stand-in for UnityEngine.Input and KeyCode: one simulated pointer that the Host
// presses, moves and releases (Engine.PointerDown/PointerMove/PointerUp). Input reports it as mouse
// button 0 and as one touch, the way a touch screen does; a change shows from the next frame on.
// There is no keyboard: no key is ever down.
namespace UnityEngine
{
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
		static Vector2 s_Position;

		internal static void Reset()
		{
			s_Down = false;
			s_DownFrame = s_UpFrame = -1;
			s_Position = Vector2.zero;
		}

		internal static void PointerDown(Vector2 p)
		{
			s_Down = true;
			s_DownFrame = Time.s_FrameCount + 1;
			s_Position = p;
		}

		internal static void PointerMove(Vector2 p)
		{
			s_Position = p;
		}

		internal static void PointerUp()
		{
			s_Down = false;
			s_UpFrame = Time.s_FrameCount + 1;
		}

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

		public static bool GetKeyUp(KeyCode key) { return key == KeyCode.Mouse0 && GetMouseButtonUp(0); }
	}
}
