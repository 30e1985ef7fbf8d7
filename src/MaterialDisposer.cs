using UnityEngine;

/// <summary>
/// Added to a loaded model or scenery: when it is destroyed, the materials its renderers made for
/// themselves go with it.
/// </summary>
public class MaterialDisposer : MonoBehaviour
{
	void OnDestroy()
	{
		foreach (Renderer renderer in GetComponentsInChildren<Renderer>(true))
		{
			foreach (Material material in renderer.materials)
			{
				Destroy(material);
			}
		}
	}
}
