// Stand-in for NGUI's UIAtlas: a texture holding many sprites, each found by name. An atlas may
// forward to a replacement (a higher or lower resolution copy). An atlas whose art is missing here
// has no sprite list; it answers every name with a blank sprite, as its art is blank.
using System.Collections.Generic;
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
	[SerializeField] Material material;
	[SerializeField] List<UISpriteData> mSprites = new List<UISpriteData>();
	[SerializeField] UIAtlas mReplacement;

	public UIAtlas replacement
	{
		get { return mReplacement; }
		set { mReplacement = value == this ? null : value; }
	}

	public Material spriteMaterial
	{
		get { return mReplacement != null ? mReplacement.spriteMaterial : material; }
		set { if (mReplacement != null) mReplacement.spriteMaterial = value; else material = value; }
	}

	public Texture texture
	{
		get { Material m = spriteMaterial; return m != null ? m.mainTexture : null; }
	}

	public List<UISpriteData> spriteList
	{
		get { return mReplacement != null ? mReplacement.spriteList : mSprites; }
		set { if (mReplacement != null) mReplacement.spriteList = value; else mSprites = value; }
	}

	public UISpriteData GetSprite(string name)
	{
		if (mReplacement != null) return mReplacement.GetSprite(name);
		if (string.IsNullOrEmpty(name)) return null;
		foreach (UISpriteData s in mSprites)
			if (s.name == name) return s;
		if (mSprites.Count > 0) return null;
		return new UISpriteData { name = name };
	}
}
