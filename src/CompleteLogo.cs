using System.Collections;
using UnityEngine;

/// <summary>
/// The logo shown over the town when a building is complete: PlayLogo plays its animation and ends
/// when the animation has stopped. The town destroys the logo afterwards.
/// </summary>
public class CompleteLogo : MonoBehaviour
{
	public Animation logoAnimation;

	public IEnumerator PlayLogo(Building target)
	{
		if (logoAnimation == null)
		{
			logoAnimation = GetComponentInChildren<Animation>();
		}
		if (logoAnimation != null)
		{
			logoAnimation.Play();
			while (logoAnimation.isPlaying)
			{
				yield return null;
			}
		}
		yield return null;
	}
}
