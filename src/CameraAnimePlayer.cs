using UnityEngine;

/// <summary>
/// Plays a camera animation: the camera follows the animated object's camera node while it plays,
/// and the player goes when it ends (unless it is kept).
/// </summary>
public class CameraAnimePlayer : MonoBehaviour
{
	public bool IsAutoDestroy = true;

	GameObject target;
	Animation anime;

	public void Play(GameObject effect)
	{
		target = effect;
		anime = effect.GetComponentInChildren<Animation>();
		if (anime != null)
		{
			anime.Play();
		}
	}

	void LateUpdate()
	{
		if (target == null)
		{
			return;
		}
		Transform node = target.transform.Find("Camera") ?? target.transform;
		transform.position = node.position;
		transform.rotation = node.rotation;
		if (anime == null || !anime.isPlaying)
		{
			target = null;
			if (IsAutoDestroy)
			{
				Destroy(this);
			}
		}
	}
}
