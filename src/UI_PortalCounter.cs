using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// ポータルのカウンター (OutGame/Portal/Portal_v2): the portal scenery behind the menus. Play runs
/// one of its animations, reporting the progress (0 to 1) each frame and calling onComplete at the
/// end.
/// </summary>
public class UI_PortalCounter : MonoBehaviour
{
	public enum Anim
	{
		Normal_In,
		Event_In,
	}

	[SerializeField]
	float m_AnimTime = 0.5f;

	public void Play(Anim anim, Action<float> onUpdate, Action onComplete)
	{
		animation.Play(anim.ToString());
		StartCoroutine(PlayImp(onUpdate, onComplete));
	}

	IEnumerator PlayImp(Action<float> onUpdate, Action onComplete)
	{
		for (float time = 0f; time < m_AnimTime; time += Time.deltaTime)
		{
			if (onUpdate != null)
			{
				onUpdate(time / m_AnimTime);
			}
			yield return null;
		}
		if (onUpdate != null)
		{
			onUpdate(1f);
		}
		if (onComplete != null)
		{
			onComplete();
		}
	}
}
