using UnityEngine;

/// <summary>
/// キャラアイコン管理: the one material that all 2D character face icons draw with, and each
/// character's face texture put on the icons that show it.
/// </summary>
public class CharaIconManager : Singleton<CharaIconManager>
{
	[SerializeField] private Material m_SharedMaterial;

	public void SetSharedMaterial(MeshRenderer chara, MeshRenderer frame, MeshRenderer frame2)
	{
		chara.sharedMaterial = m_SharedMaterial;
		frame.sharedMaterial = m_SharedMaterial;
		if (frame2 != null)
		{
			frame2.sharedMaterial = m_SharedMaterial;
		}
	}

	/// <summary>
	/// The character's face goes on the icon's character mesh, its mask on the frames.
	/// </summary>
	public void SetCharaTexture(int charaId, Texture2D chara, Texture2D mask, MeshFilter charaMesh, MeshFilter frameMesh1, MeshFilter frameMesh2)
	{
		charaMesh.GetComponent<MeshRenderer>().material.mainTexture = chara;
		frameMesh1.GetComponent<MeshRenderer>().material.SetTexture("_MaskTex", mask);
		if (frameMesh2 != null)
		{
			frameMesh2.GetComponent<MeshRenderer>().material.SetTexture("_MaskTex", mask);
		}
	}
}
