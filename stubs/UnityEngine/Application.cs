// Stand-in for UnityEngine.Application and UnityEngine.AsyncOperation: levels (a level is what the Host
// registers for its name, see Internal/Scenes.cs), the program's folders (under the data folder),
// platform facts, log callbacks and Quit.
using System;
using System.IO;
using UnityEngine.Internal;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13
	}

	public enum NetworkReachability
	{
		NotReachable = 0,
		ReachableViaCarrierDataNetwork = 1,
		ReachableViaLocalAreaNetwork = 2
	}

	public class AsyncOperation : YieldInstruction, IWaitable
	{
		internal bool m_Done;
		internal int m_DoneFrame;

		public bool isDone
		{
			get { return m_Done && Time.s_FrameCount >= m_DoneFrame; }
		}

		public float progress
		{
			get { return isDone ? 1f : allowSceneActivation ? 0f : 0.9f; }
		}

		public int priority { get; set; }

		public bool allowSceneActivation { get; set; }

		bool IWaitable.IsDone
		{
			get { return isDone; }
		}

		internal AsyncOperation()
		{
			allowSceneActivation = true;
		}

		internal void Complete()
		{
			m_Done = true;
			m_DoneFrame = Time.s_FrameCount;
		}
	}

	public sealed class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		public static event LogCallback logMessageReceived
		{
			add { Debug.s_Callbacks.Add(value); }
			remove { Debug.s_Callbacks.Remove(value); }
		}

		public static void RegisterLogCallback(LogCallback handler)
		{
			Debug.s_Callbacks.Clear();
			if (handler != null) Debug.s_Callbacks.Add(handler);
		}

		public static void LoadLevel(string name)
		{
			Scenes.Request(name, false);
		}

		public static void LoadLevel(int index)
		{
			Scenes.Request(Scenes.NameOf(index), false);
		}

		public static void LoadLevelAdditive(string name)
		{
			Scenes.Request(name, true);
		}

		public static AsyncOperation LoadLevelAsync(string levelName)
		{
			return Scenes.Request(levelName, false);
		}

		public static AsyncOperation LoadLevelAdditiveAsync(string levelName)
		{
			return Scenes.Request(levelName, true);
		}

		public static string loadedLevelName
		{
			get { return Scenes.LoadedName; }
		}

		public static int loadedLevel
		{
			get { return Scenes.IndexOf(Scenes.LoadedName); }
		}

		public static bool isLoadingLevel
		{
			get { return Scenes.Loading; }
		}

		public static int levelCount
		{
			get { return Scenes.Count; }
		}

		static string Folder(string name)
		{
			string path = Path.Combine(Engine.DataFolder, name);
			Directory.CreateDirectory(path);
			return path;
		}

		public static string persistentDataPath { get { return Folder("persistent"); } }
		public static string temporaryCachePath { get { return Folder("cache"); } }
		public static string dataPath { get { return Folder("app"); } }
		public static string streamingAssetsPath { get { return Folder("StreamingAssets"); } }

		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static bool isEditor { get { return false; } }
		public static bool isMobilePlatform { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static string version { get { return Engine.Version; } }
		public static string unityVersion { get { return "4.6.0f3"; } }
		public static string bundleIdentifier { get { return Engine.BundleIdentifier; } }
		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
		public static int targetFrameRate { get; set; }
		public static bool runInBackground { get; set; }

		public static void Quit()
		{
			Engine.Quit();
		}

		// No browser here: the address is only logged.
		public static void OpenURL(string url)
		{
			Debug.Log("OpenURL " + url);
		}
	}

	public enum SystemLanguage
	{
		Chinese = 6, English = 10, French = 14, German = 15, Japanese = 22, Korean = 23, Unknown = 42
	}
}
