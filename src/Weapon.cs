using UnityEngine;

/// <summary>
/// The weapon a character holds: its parameters (from the weapon's data), its kind, element and
/// attribute, and its model(s) in the hands, with the trail its swings draw.
/// </summary>
public class Weapon
{
	public WeaponModel.Param param;
	public Refer.WeaponType type = Refer.WeaponType.None;
	public Player user;

	public GameObject model;
	public GameObject model2;
	public Renderer renderer;
	public Renderer renderer2;
	public GraphicsManager.ShaderType shaderType1;
	public GraphicsManager.ShaderType shaderType2;

	bool isTrailActive;

	public int weaponId
	{
		get { return param != null ? param.wId : 0; }
	}

	public Refer.ElementType Element
	{
		get { return param != null ? (Refer.ElementType)param.elem : Refer.ElementType.None; }
	}

	public int ElementAttack
	{
		get { return param != null ? param.elemAtk : 0; }
	}

	public Refer.WeaponAttribute WeaponAttribute
	{
		get { return param != null ? (Refer.WeaponAttribute)param.abil : Refer.WeaponAttribute.None; }
	}

	/// <summary>The weapon's parameters, and its model.</summary>
	public void SetupParameter(WeaponModel.Param sourceParam)
	{
		param = sourceParam;
		type = sourceParam.WeaponType;
		SetupModel(sourceParam.wId);
	}

	/// <summary>
	/// The weapon's model and, where the kind is held in both hands, its second: a glove's is the
	/// same model again (mirrored by its holder), a double sword's the sub model.
	/// </summary>
	public void SetupModel(int id)
	{
		CleanupModel();
		if (param == null)
		{
			param = new WeaponModel.Param();
			param.wId = id;
		}
		model = LoadModel(WeaponModel.GetModelPath(id));
		if (model != null)
		{
			renderer = model.GetComponentInChildren<Renderer>();
		}
		Refer.WeaponType kind = (Refer.WeaponType)(id / 10000 % 10);
		if (kind == Refer.WeaponType.Glove || kind == Refer.WeaponType.DoubleSword)
		{
			model2 = LoadModel(WeaponModel.GetModelPath(id, kind == Refer.WeaponType.DoubleSword));
			if (model2 != null)
			{
				renderer2 = model2.GetComponentInChildren<Renderer>();
			}
		}
	}

	static GameObject LoadModel(string path)
	{
		Object prefab = Singleton<ResourceManager>.I.Load(path);
		return prefab != null ? (GameObject)Object.Instantiate(prefab) : null;
	}

	public void CleanupModel()
	{
		if (model != null)
		{
			Object.Destroy(model);
			model = null;
		}
		if (model2 != null)
		{
			Object.Destroy(model2);
			model2 = null;
		}
		renderer = null;
		renderer2 = null;
	}

	public void SetTrailActive(bool isVisible)
	{
		isTrailActive = isVisible;
		UpdateTrail();
	}

	/// <summary>The trail objects of the models follow whether the swing draws one.</summary>
	public void UpdateTrail()
	{
		foreach (GameObject m in new GameObject[] { model, model2 })
		{
			if (m == null)
			{
				continue;
			}
			Transform trail = m.transform.Find("Trail");
			if (trail != null)
			{
				trail.gameObject.SetActive(isTrailActive);
			}
		}
	}
}
