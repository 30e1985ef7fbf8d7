// Stand-in for UnityEngine.Screen and SystemInfo: a fixed simulated screen
// (Engine.ScreenWidth x ScreenHeight) and this machine's facts.
using System;
using UnityEngine.Internal;

namespace UnityEngine
{
	public sealed class Screen
	{
		public static int width { get { return Engine.ScreenWidth; } }
		public static int height { get { return Engine.ScreenHeight; } }
		public static int sleepTimeout { get; set; }
	}

	public sealed class SystemInfo
	{
		public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
		public static string deviceModel { get { return "Headless"; } }
		/// <summary>
		/// This is fixed here; Unity gives each device its own.
		/// </summary>
		public static string deviceUniqueIdentifier { get { return "00000000000000000000000000000000"; } }
		public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
		public static int processorCount { get { return Environment.ProcessorCount; } }
	}
}
