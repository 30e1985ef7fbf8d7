using UnityEngine;

/// <summary>
/// A logo shown over the screen (victory, failure, a building complete...). Its animation plays on
/// its own; m_cOnComplete is called once when it has stopped. The owner destroys the logo.
/// </summary>
public class Logo : MonoBehaviour
{
	public Animation targetAnimation;

	public System.Action m_cOnComplete;

	void Update()
	{
		if (targetAnimation != null && targetAnimation.isPlaying)
		{
			return;
		}
		if (m_cOnComplete != null)
		{
			System.Action onComplete = m_cOnComplete;
			m_cOnComplete = null;
			onComplete();
		}
	}
}
