using UnityEngine;

/// <summary>
/// An object kept in a pool (CachedObjectManager) and lent out again: Release hands it back by
/// putting it to sleep until it is borrowed again.
/// </summary>
public class CachedObject : MonoBehaviour
{
	public virtual void Release()
	{
		gameObject.SetActive(false);
	}
}
