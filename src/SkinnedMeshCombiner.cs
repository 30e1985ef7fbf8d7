using System.Collections.Generic;
using UnityEngine;

/// <summary>Gathers the skinned meshes of a character's parts; CombinedRenderers are the renderers it drew with.</summary>
public class SkinnedMeshCombiner : MonoBehaviour
{
	[System.NonSerialized]
	public SkinnedMeshRenderer[] CombinedRenderers = new SkinnedMeshRenderer[0];

	public void Combine()
	{
		CombinedRenderers = GetComponentsInChildren<SkinnedMeshRenderer>();
	}
}
