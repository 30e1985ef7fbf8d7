using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The field of a stage: a grid of map chips read from the map table (a first line "x,z" with the
/// size, then one line of chip ids per row), each chip's model on the grid, and the colour of the ground attribute under a point
/// (poison floors, slipping floors) from the attribute texture.
/// </summary>
public class FieldModel : MonoBehaviour
{
	public const float ChipSize = 10.0f;

	public int mapChipXSize;
	public int mapChipZSize;
	public Texture2D AttributeTexture;

	List<int> mapChips = new List<int>();

	/// <summary>The chip ids of the table, row by row; null when the table cannot be read.</summary>
	public static List<int> ParseMapChipData(TextAsset table, out int xSize, out int zSize)
	{
		xSize = 0;
		zSize = 0;
		string[] lines = table.text.Split(new char[] { '\n' }, System.StringSplitOptions.RemoveEmptyEntries);
		if (lines.Length == 0)
		{
			return null;
		}
		string[] size = lines[0].Trim().Split(',');
		if (size.Length < 2 || !int.TryParse(size[0], out xSize) || !int.TryParse(size[1], out zSize))
		{
			return null;
		}
		List<int> chips = new List<int>();
		for (int i = 1; i < lines.Length; ++i)
		{
			foreach (string chip in lines[i].Trim().Split(','))
			{
				int id;
				if (int.TryParse(chip, out id))
				{
					chips.Add(id);
				}
			}
		}
		return chips;
	}

	/// <summary>
	/// The field's chips are laid out row by row, each chip's prefab (loaded with the stage) at its
	/// place on the grid.
	/// </summary>
	public void Setup(List<int> chips)
	{
		mapChips = chips ?? new List<int>();
		foreach (Transform child in transform)
		{
			Destroy(child.gameObject);
		}
		for (int i = 0; i < mapChips.Count && mapChipXSize > 0; ++i)
		{
			Object prefab = Singleton<ResourceManager>.I.Load(AssetModel.MapChip.GetPrefabAssetPath(mapChips[i]));
			if (prefab == null)
			{
				continue;
			}
			GameObject chip = (GameObject)Instantiate(prefab);
			chip.transform.parent = transform;
			chip.transform.localPosition = new Vector3(i % mapChipXSize * ChipSize, 0.0f, i / mapChipXSize * ChipSize);
		}
		SetupMaterials();
	}

	public void SetupMaterials()
	{
		string key = mapChips.Count > 0 ? AssetModel.MapChip.GetAttributeTextureAssetPath(mapChips[0]) : null;
		Texture2D texture;
		if (key != null && Singleton<GlobalDataManager>.I.m_MapchipAttributeTextures.TryGetValue(key, out texture))
		{
			AttributeTexture = texture;
		}
	}

	public void ApplyMaterial()
	{
		SetupMaterials();
	}

	/// <summary>The ground attribute at a point of the field; white where the field has none.</summary>
	public Color32 GetAttributeColor(float x, float z)
	{
		if (AttributeTexture == null || mapChipXSize <= 0 || mapChipZSize <= 0)
		{
			return new Color32(255, 255, 255, 255);
		}
		float u = x / (mapChipXSize * ChipSize);
		float v = z / (mapChipZSize * ChipSize);
		return AttributeTexture.GetPixelBilinear(u, v);
	}
}
