// Stands in for ex2D's exAtlas, the sprite atlas asset: the names of its sprites in index order,
// and its material and texture (none where the art is missing).
using System.Collections.Generic;
using UnityEngine;

public class exAtlas : ScriptableObject
{
	public List<string> elementNames = new List<string>();
	public Material material;
	public Texture2D texture;

	/// <summary>The index of the sprite of that name, or -1 when the atlas holds none.</summary>
	public int GetIndexByName(string name)
	{
		return elementNames.IndexOf(name);
	}
}
