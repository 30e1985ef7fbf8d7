using System.Collections;
using UnityEngine;

/// <summary>
/// Plays a cut scene: an instance of a cut scene prefab whose animations run once. When the last
/// of them has ended, onComplete (which the caller sets after Play) is called, once.
/// </summary>
public class CutSceneManager : Singleton<CutSceneManager>
{
	public System.Action onComplete;

	/// <summary>onStart runs as the cut scene starts; isDestroyOnComplete removes the instance when it ends.</summary>
	public void Play(GameObject cutScene, System.Action onStart = null, bool isDestroyOnComplete = false)
	{
		onComplete = null;
		if (onStart != null) onStart();
		StartCoroutine(PlayRoutine(cutScene, isDestroyOnComplete));
	}

	private IEnumerator PlayRoutine(GameObject cutScene, bool isDestroyOnComplete)
	{
		Animation[] animations = cutScene.GetComponentsInChildren<Animation>();
		foreach (Animation anim in animations)
		{
			anim.Play();
		}
		// A frame passes first, so the caller can set onComplete after Play.
		do
		{
			yield return null;
		}
		while (cutScene != null && System.Array.Exists(animations, a => a != null && a.isPlaying));

		if (isDestroyOnComplete && cutScene != null)
		{
			Destroy(cutScene);
		}
		System.Action action = onComplete;
		onComplete = null;
		if (action != null) action();
	}
}
