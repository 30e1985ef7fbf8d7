using UnityEngine;

/// <summary>
/// Frees the materials that the renderers under its object made for themselves when the object
/// goes (the title background adds it to itself), so they don't outlive the screen.
/// </summary>
public class MaterialDisposer : MonoBehaviour
{
	private void OnDestroy()
	{
		foreach (Renderer renderer in GetComponentsInChildren<Renderer>(true))
		{
			foreach (Material material in renderer.sharedMaterials)
			{
				if (material != null)
				{
					Destroy(material);
				}
			}
		}
	}
}
