// Stand-in for UnityEngine.Application and UnityEngine.AsyncOperation: levels (a level is what the Host
// registers for its name, see Internal/Scenes.cs), the program's folders (under the data folder),
// platform facts, log callbacks and Quit.
using System;
using System.IO;
using UnityEngine.Internal;

namespace UnityEngine
{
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

		public static void LoadLevel(string name)
		{
			Scenes.Request(name, false);
		}

		public static AsyncOperation LoadLevelAdditiveAsync(string levelName)
		{
			return Scenes.Request(levelName, true);
		}

		public static string loadedLevelName
		{
			get { return Scenes.LoadedName; }
		}

		static string Folder(string name)
		{
			string path = Path.Combine(Engine.DataFolder, name);
			Directory.CreateDirectory(path);
			return path;
		}

		public static string streamingAssetsPath { get { return Folder("StreamingAssets"); } }

		public static bool isPlaying { get { return true; } }
		public static string version { get { return Engine.Version; } }
		public static string bundleIdentifier { get { return Engine.BundleIdentifier; } }
		/// <summary>
		/// This is fixed to the local network in this stub, unlike Unity, which reports the
		/// device's actual connection.
		/// </summary>
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
		public static int targetFrameRate { get; set; }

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
}
