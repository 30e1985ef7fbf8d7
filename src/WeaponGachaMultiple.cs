/*
 * Sets a texture on the listed renderers' shared materials, either all of them or one by index; an
 * unset list leaves everything unchanged.
 */
using UnityEngine;
using System.Collections.Generic;

public class WeaponGachaMultiple : WeaponGacha
{
	[SerializeField]
	public List<MeshRenderer> m_MeshRendererLionList;
  	[SerializeField]
   	public GameObject m_LocatorLogoRarity;
	
	public WeaponGachaMultiple()
	{
	}

	public void SetLionTexture(Texture tex)
	{
		if (m_MeshRendererLionList == null)
		{
			return;
		}

		foreach(MeshRenderer mr in m_MeshRendererLionList)
		{
			// sharedMaterial edits the material asset itself, so every renderer that shares it
			// also shows tex.
			mr.sharedMaterial.mainTexture = tex;
		}
	}

	public void SetLionTexture(int index, Texture tex)
	{
		if (m_MeshRendererLionList == null)
		{
			return;
		}

		if (m_MeshRendererLionList.Count <= index)
		{
			return;
		}

		m_MeshRendererLionList[index].sharedMaterial.mainTexture = tex;
	}
	
}
