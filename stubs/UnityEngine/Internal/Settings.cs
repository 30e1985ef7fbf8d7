// Part of the engine stand-in: the player's settings that the Host sets (folders, version) and Quit.
using System;
using System.IO;

namespace UnityEngine.Internal
{
	public static partial class Engine
	{
		// The program's data folder: PlayerPrefs and Application's folders live there.
		public static string DataFolder = Path.Combine(Directory.GetCurrentDirectory(), "data");
		// The game's resource folder (Assets/Resources): data files for Resources.Load.
		public static string ResourcesFolder = Path.Combine(Directory.GetCurrentDirectory(), "Assets", "Resources");
		public static string Version = "1.0.0";
		public static string BundleIdentifier = "game.client";
		// The simulated screen, in pixels.
		public static int ScreenWidth = 960;
		public static int ScreenHeight = 640;

		// The simulated pointer (Input's mouse button 0 and touch 0), in screen pixels.
		public static void PointerDown(float x, float y) { Input.PointerDown(new Vector2(x, y)); }
		public static void PointerMove(float x, float y) { Input.PointerMove(new Vector2(x, y)); }
		public static void PointerUp() { Input.PointerUp(); }

		// Set when the game called Application.Quit.
		public static bool QuitRequested { get; private set; }

		internal static void Quit()
		{
			if (QuitRequested) return;
			QuitRequested = true;
			foreach (GameObject go in Objects())
				go.SendMessage("OnApplicationQuit", SendMessageOptions.DontRequireReceiver);
			PlayerPrefs.Save();
		}

		static void ResetSettings()
		{
			QuitRequested = false;
			Scenes.Reset();
			PlayerPrefs.Reset();
			Resources.Reset();
			Input.Reset();
		}
	}
}
