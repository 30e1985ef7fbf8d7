using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A shown effect: where it stands relative to its parent (following the parent's rotation and
/// scale or not), its particles, and how long it lives. EffectManager keeps finished effects to use
/// again (PrepareCaching).
/// </summary>
public class EffectController : MonoBehaviour
{
	public int Id;
	public string Key;
	public bool isManaged;
	public bool IsAutoDestroy;
	public bool IsDestroyed;
	public bool isDependRotation = true;
	public bool isDependScale = true;
	public Vector3 LocalPosition;
	public Quaternion LocalRotation = Quaternion.identity;
	public Vector3 LocalScale = Vector3.one;
	public Vector3 originalPos;
	public Quaternion originalRotation = Quaternion.identity;
	[System.NonSerialized]
	public Transform Parent;

	float lifeTime = -1.0f;
	float elapsed;

	public Vector3 Position
	{
		get { return transform.position; }
		set { transform.position = value; }
	}

	public Transform myTransform
	{
		get { return transform; }
	}

	public ParticleSystem[] particles
	{
		get { return GetComponentsInChildren<ParticleSystem>(true); }
	}

	public void SetLifeTime(float time)
	{
		lifeTime = time;
		elapsed = 0.0f;
	}

	/// <summary>The effect starts over from its beginning.</summary>
	public void PlayDefault()
	{
		elapsed = 0.0f;
		IsDestroyed = false;
		gameObject.SetActive(true);
		foreach (ParticleSystem particle in particles)
		{
			particle.Play();
		}
	}

	/// <summary>The effect is put away to be used again: hidden under its manager, as it was made.</summary>
	public void PrepareCaching()
	{
		IsDestroyed = true;
		gameObject.SetActive(false);
		transform.parent = Singleton<EffectManager>.IsValid() ? Singleton<EffectManager>.I.transform : null;
		transform.position = originalPos;
		transform.rotation = originalRotation;
	}

	void LateUpdate()
	{
		if (Parent != null && transform.parent != Parent)
		{
			transform.position = Parent.position + (isDependRotation ? Parent.rotation * LocalPosition : LocalPosition);
			transform.rotation = isDependRotation ? Parent.rotation * LocalRotation : LocalRotation;
		}
		if (lifeTime >= 0.0f && !IsDestroyed)
		{
			elapsed += Time.deltaTime;
			if (elapsed >= lifeTime && IsAutoDestroy)
			{
				if (isManaged && Singleton<EffectManager>.IsValid())
				{
					Singleton<EffectManager>.I.Destroy(this);
				}
				else
				{
					Destroy(gameObject);
				}
			}
		}
	}
}

/// <summary>The poison's bubbling over a character.</summary>
public class PoisonEffectController : EffectController
{
}
