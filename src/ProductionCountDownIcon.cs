/*
 * Shows a countdown label above a building, with the same follow-and-fade behaviour as the
 * production icons. Show starts a fade in or out for a target. SetCountTime turns a number of
 * seconds into an hh:mm:ss label.
 */
using UnityEngine;

public class ProductionCountDownIcon : MonoBehaviour
{
	Building targetBuilding;
	float alphaValue;
	bool bShow;
	bool bProcess;

	public UILabel titleText;
	public UILabel infoText;

	public int totalSecs;

	void LateUpdate()
	{
		if (null != targetBuilding && null != targetBuilding.ModelObject)
		{
			Vector3 worldPos = targetBuilding.ModelObject.transform.position;
			worldPos.y += 4.0f;

			Vector3 pos = Singleton<CameraManager>.I.root3D.camera.WorldToViewportPoint(worldPos);
			pos = Singleton<CameraManager>.I.root2D.camera.ViewportToWorldPoint(pos);
			pos.z = 0.0f;

			transform.position = pos;
		}


		// Position tracking runs every frame; the alpha fade runs only while a Show request is in
		// progress.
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
		UISprite[] spriteArray = GetComponentsInChildren<UISprite>();
		foreach (UISprite sprite in spriteArray)
		{
			sprite.alpha = alphaValue;
		}
	}

	public void Show(bool show, Building target = null)
	{
		if (show == bShow)
			return;

		// Activation is needed even when hiding, because LateUpdate, which runs the fade-out, only
		// runs on an active object.
		gameObject.SetActive(true);
		if (null != target)
			targetBuilding = target;

		bProcess = true;
		bShow = show;

		if (show == true)
			alphaValue = 0.0f;
		else
			alphaValue = 1.0f;

	}


	// 残り時間をセットする(秒で指定)
	public void SetCountTime(int totalsecs)
	{
		// The label is rebuilt only when the value changes; totalSecs starts at 0, so a first call
		// with 0 leaves the label untouched. Example: 3725 gives hour 1, min 2, sec 5, shown as
		// 01:02:05, and hours above 99 print more digits.
		if (totalSecs != totalsecs)
		{
			totalSecs = totalsecs;
			int hour = totalSecs / (60 * 60);
			int min = (totalSecs - (hour * 60 * 60)) / 60;
			int sec = totalSecs - (hour * 60 * 60) - (min * 60);

			infoText.text = hour.ToString().PadLeft(2, '0') + ":" + min.ToString().PadLeft(2, '0') + ":" + sec.ToString().PadLeft(2, '0');
		}

	}

	void OnButton()
	{
		if (null == targetBuilding)
			return;

	}

	public bool IsShow()
	{
		return bShow;
	}
}
