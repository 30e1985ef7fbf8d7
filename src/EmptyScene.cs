using UnityEngine;

/// <summary>
/// The scene that starts the game over (GlobalDataManager.ClearCache loads it alone, unloading
/// everything else): it cleans the downloaded asset cache when asked, then loads Common again.
/// </summary>
public class EmptyScene : MonoBehaviour
{
	public static bool IsClearCache = false;
	/// <summary>The cache of an earlier version of the app: none is kept here (NetworkManager.HasOldCacheDirectory).</summary>
	public static bool IsClearOldCache = false;

	private void Start()
	{
		if (IsClearCache)
		{
			Caching.CleanCache();
		}
		IsClearCache = false;
		IsClearOldCache = false;
		Application.LoadLevel(SceneManager.Scene.Common.ToString());
	}
}
