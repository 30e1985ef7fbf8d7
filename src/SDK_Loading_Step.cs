using UnityEngine;

/// <summary>
/// The steps of the loading screen shown at start (SDK/Loading_*): how many seconds each one shows.
/// SceneManager waits for their sum before it leaves Common.
/// </summary>
public class SDK_Loading_Step : MonoBehaviour
{
	public float[] loadingTimeArry = new float[0];
}
