using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The features added for the Chinese release: their screens (FeatureBase prefabs under
/// FeatureBase.UI_PATH_ROOT) made and hung under a parent, and the number rules they share.
/// </summary>
public class CNFeatureManager : CSingleton<CNFeatureManager>
{
	/// <summary>An instance of the prefab at the path, under the parent (scale one, at its origin).</summary>
	public GameObject InstantiateWithParent(string path, Transform parent)
	{
		GameObject go = Object.Instantiate(Resources.Load(path)) as GameObject;
		go.transform.parent = parent;
		go.transform.localScale = Vector3.one;
		go.transform.localPosition = Vector3.zero;
		return go;
	}

	/// <summary>
	/// Makes the feature screen named (a path below FeatureBase.UI_PATH_ROOT) under the parent, hands
	/// it its parameters (AppendFeature) and gives its script.
	/// </summary>
	public T AppendUI<T>(string name, Transform parent, Hashtable ht = null) where T : FeatureBase
	{
		GameObject go = InstantiateWithParent(FeatureBase.UI_PATH_ROOT + "/" + name, parent);
		T feature = go.GetComponent<T>();
		feature.AppendFeature(parent, ht);
		return feature;
	}

	/// <summary>A table of the key, value pairs given one after the other.</summary>
	public Hashtable Hash(object[] keysAndValues)
	{
		Hashtable ht = new Hashtable();
		for (int i = 0; i + 1 < keysAndValues.Length; i += 2)
		{
			ht[keysAndValues[i]] = keysAndValues[i + 1];
		}
		return ht;
	}

	/// <summary>The first of the values (the best, as the callers order them), 0 when there is none.</summary>
	public float GetLinqSafe(IEnumerable<float> values)
	{
		return values.FirstOrDefault();
	}

	/// <summary>An added value as an int: the fraction is cut, but a bonus above 0 gives at least 1.</summary>
	public int GetMinAddValue(float value)
	{
		if (0f < value && value < 1f)
		{
			return 1;
		}
		return (int)value;
	}

	/// <summary>The star sprite of a rarity ("icn_raritystar_03"), or the awakened star.</summary>
	public string GetRarityStarSpriteName(int rarity, bool isEvolved = false)
	{
		if (isEvolved)
		{
			return "icn_raritystar_evol";
		}
		return string.Format("icn_raritystar_{0:00}", rarity);
	}

	/// <summary>Opens the crystal shop over the game.</summary>
	public void OpenPurchaseUI()
	{
		InstantiateWithParent("UI/Prefabs/UI_Purchase", Singleton<UIManager>.I.SystemGUICamera.transform);
	}
}
