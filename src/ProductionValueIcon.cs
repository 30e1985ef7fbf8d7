using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// GOLD の生産アイコン: 建物の上に浮かんでフェードし, タップで生産物を回収する.
/// 他の資源のアイコン (ソウル, ルーン, 噴水, 親密度) と同じふるまい.
/// </summary>
public class ProductionValueIcon : MonoBehaviour
{
	/// <summary>
	/// 生産アイコンのスプライト名: 0 は GOLD, 98 はソウル.
	/// </summary>
	public static readonly Dictionary<int, string> RESOURCE_ICON_NAME = new Dictionary<int, string>()
	{
		{ 0, "icn_money" },
		{ 98, "icn_soul" },
	};

	Building targetBuilding;
	float alphaValue;
	bool bShow;
	bool bProcess;

	void LateUpdate()
	{
		if (null != targetBuilding && null != targetBuilding.ModelObject)
		{
			Vector3 worldPos = targetBuilding.ModelObject.transform.position;
			// Places the icon 4 units above the model, projected from the 3D camera into the 2D
			// camera.
			worldPos.y += 4.0f;

			Vector3 pos = Singleton<CameraManager>.I.root3D.camera.WorldToViewportPoint(worldPos);
			pos = Singleton<CameraManager>.I.root2D.camera.ViewportToWorldPoint(pos);
			pos.z = 0.0f;

			transform.position = pos;
		}

		if (false == bProcess)
			return;

		UpdateSpriteAlpha();
		if (true == bShow)
		{
			if (1.0f <= alphaValue)
				bProcess = false;
			else
				alphaValue += 0.2f;
		}
		else
		{
			if (true == gameObject.activeInHierarchy)
			{
				if (0.0f >= alphaValue)
				{
					gameObject.SetActive(false);
					targetBuilding = null;
					bProcess = false;
				}
				else
					alphaValue -= 0.2f;
			}
		}
	}

	void UpdateSpriteAlpha()
	{
		foreach (UISprite sprite in GetComponentsInChildren<UISprite>())
		{
			sprite.alpha = alphaValue;
		}
	}

	public void Show(bool show, Building target = null)
	{
		// Ignores a repeated state so that a running fade is not reset.
		if (show == bShow)
			return;

		gameObject.SetActive(true);
		if (null != target)
			targetBuilding = target;

		bProcess = true;
		bShow = show;
		alphaValue = show ? 0.0f : 1.0f;
	}

	void OnButton()
	{
		if (null == targetBuilding)
			return;

		targetBuilding.PickingProductionValue();
	}

	public bool IsShow()
	{
		return bShow;
	}
}
