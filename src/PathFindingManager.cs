using UnityEngine;

/// <summary>
/// The grid graph the field's path finding works on: its node size and its width and depth in
/// nodes, taken from the field (with the field's attribute texture, where it marks the ground).
/// Scan lays the graph out again after a change; CleanupGridGraph drops it.
/// </summary>
public class PathFindingManager : Singleton<PathFindingManager>
{
	private int m_NodeSize;
	private int m_Width;
	private int m_Depth;
	private Texture2D m_AttributeTexture;
	private bool[,] m_Walkable;

	public void SetupGridGraph(int nodeSize, int width, int depth, bool useAttributeTexture = false, Texture2D attributeTexture = null)
	{
		m_NodeSize = nodeSize;
		m_Width = width;
		m_Depth = depth;
		m_AttributeTexture = useAttributeTexture ? attributeTexture : null;
	}

	/// <summary>Lays the nodes out: a node is walkable unless the attribute texture leaves its ground empty.</summary>
	public void Scan()
	{
		m_Walkable = new bool[Mathf.Max(m_Width, 0), Mathf.Max(m_Depth, 0)];
		for (int x = 0; x < m_Width; x++)
		{
			for (int z = 0; z < m_Depth; z++)
			{
				m_Walkable[x, z] = m_AttributeTexture == null
					|| m_AttributeTexture.GetPixel(x * m_AttributeTexture.width / Mathf.Max(m_Width, 1), z * m_AttributeTexture.height / Mathf.Max(m_Depth, 1)).a > 0f;
			}
		}
	}

	public void CleanupGridGraph()
	{
		m_Walkable = null;
		m_Width = m_Depth = 0;
		m_AttributeTexture = null;
	}
}
