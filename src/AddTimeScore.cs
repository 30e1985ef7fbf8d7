/*
 * Shows a floating bonus-time popup such as "+12.5 sec", built from plus, digit, comma and sec
 * sprites. The caller must set scoreValue, startPosition and parentLabel before Start runs. Start
 * picks the digit sprites and slides the plus and sec sprites to fit them. Each Update first lifts
 * the popup above its projected start point with a pop in scale, then slides it onto parentLabel
 * while it fades, with the hue cycling throughout. IsEnd turns true at the end and freezes the
 * popup, which is not destroyed here.
 */
using UnityEngine;

public class AddTimeScore : CachedObject
{
	[SerializeField]
	exSprite sprPlus;
	[SerializeField]
	exSprite sprV001;
	[SerializeField]
	exSprite sprV010;
	[SerializeField]
	exSprite sprV100;
	[SerializeField]
	exSprite sprComma;
	[SerializeField]
	exSprite sprC10;
	[SerializeField]
	exSprite sprC01;
	[SerializeField]
	exSprite sprSec;

	public GameObject parentLabel {
		get; set;
	}
	public float scoreValue {
		get; set;
	}
	public Vector3 startPosition {
		get; set;
	}
	Vector3 startLocalPosition = Vector3.zero;
	
	public bool IsEnd {
		get; private set;
	}

	float timeDirection;
	float colorCounter;
	float eraseRate;
	float startScale;
	float rateGetMove;

	void Awake()
	{
		IsEnd = false;
	}
	void Start()
	{
		startLocalPosition = this.transform.localPosition;

		timeDirection = 0f;
		colorCounter = 0f;
		eraseRate = 0f;

		// Splits the value into ones, tens, hundreds, tenths and hundredths; for 12.5 this gives
		// 2, 1, 0, 5 and 0, so the popup reads 12.5.
		int c1 = (int)scoreValue % 10;
		int c2 = (int)scoreValue / 10 % 10;
		int c3 = (int)scoreValue / 100 % 10;
		int c4 = (int)(scoreValue * 10f) % 10;
		int c5 = (int)(scoreValue * 100f) % 10;
		sprV001.SetSprite(sprV001.atlas, sprV001.atlas.GetIndexByName("battle_font_" + c1), false);

		float plusX;
		// Each extra integer digit pushes the plus sign 35 units left; a value of 105 also shows
		// the tens sprite, as 0.
		if (c2 > 0 || c3 > 0) {
			plusX = sprPlus.transform.localPosition.x;
			sprV010.gameObject.SetActive(true);
			sprV010.SetSprite(sprV010.atlas, sprV010.atlas.GetIndexByName("battle_font_" + c2), false);
			plusX -= 35;
			if (c3 > 0) {
				sprV100.gameObject.SetActive(true);
				sprV100.SetSprite(sprV100.atlas, sprV100.atlas.GetIndexByName("battle_font_" + c3), false);
				plusX -= 35;
			}

			var pos = sprPlus.transform.localPosition;
			pos.x = plusX;
			sprPlus.transform.localPosition = pos;
		}
		// The comma adds 15 units and each decimal digit adds 35 before the sec sprite; 3.05 shows
		// both 0 and 5 after the comma.
		if (c4 > 0 || c5 > 0) {
			float secX = sprSec.transform.localPosition.x;
			sprComma.gameObject.SetActive(true);
			secX += 15f;
			sprC10.gameObject.SetActive(true);
			sprC10.SetSprite(sprC10.atlas, sprC10.atlas.GetIndexByName("battle_font_" + c4), false);
			secX += 35;
			if (c5 > 0) {
				sprC01.gameObject.SetActive(true);
				sprC01.SetSprite(sprC01.atlas, sprC01.atlas.GetIndexByName("battle_font_" + c5), false);
				secX += 35;
			}
			
			var pos = sprSec.transform.localPosition;
			pos.x = secX;
			sprSec.transform.localPosition = pos;
		}
	}

	/// <summary>
	/// Projects the 3D startPosition to the screen through root3D and back into 2D space through
	/// root2D, negating the vector when the point lies behind the camera; without both cameras it
	/// falls back to the local position read in Start.
	/// </summary>
	public Vector3 Get2DStartPosition()
	{
		if (Singleton<CameraManager>.I.root3D != null && Singleton<CameraManager>.I.root2D != null) {
			Vector3 pos = Singleton<CameraManager>.I.root3D.WorldToScreenPoint(startPosition);
			if (pos.z < 0) pos *= -1;
			pos.z = 0;

			return Singleton<CameraManager>.I.root2D.ScreenToWorldPoint(pos);
		} else {
			return startLocalPosition;
		}
	}

	void Update()
	{
		if (IsEnd) {
			return;
		}

		colorCounter += 360f * 2f * Singleton<TimeManager>.I.DeltaTimeUI;

		// startScale runs from 0 to 1 in 0.25 seconds; the scale formula below gives 1 at 0, peaks
		// at 3 at 0.5 and returns to 1.
		if (startScale < 1f) {
			startScale += 4f * Singleton<TimeManager>.I.DeltaTimeUI;
			if (startScale >= 1f) {
				startScale = 1f;
			}
		}

		// The rise phase lasts 0.5 seconds and lifts the popup 100 units; then rateGetMove reaches
		// 1 in 0.25 seconds, and eraseRate starts growing once rateGetMove passes 0.75.
		if (timeDirection < 1f) {
			timeDirection += 2f * Singleton<TimeManager>.I.DeltaTimeUI;
		} else {
			rateGetMove += 4f * Singleton<TimeManager>.I.DeltaTimeUI;
			if (rateGetMove >= 0.75f) {
				eraseRate += 1f / 0.0625f * Singleton<TimeManager>.I.DeltaTimeUI;
			}
			if (rateGetMove >= 1f) {
				IsEnd = true;
				return;
			}
		}

		Vector4 pos = this.transform.parent.worldToLocalMatrix.MultiplyPoint3x4(Get2DStartPosition());
		Vector4 getPos = this.transform.parent.worldToLocalMatrix.MultiplyPoint3x4(parentLabel.transform.position);
		// Blends the risen start position toward the label by rateGetMove, so at 0.5 the popup
		// sits halfway between them.
		pos.x = getPos.x * rateGetMove + pos.x * (1f - rateGetMove);
		pos.y = getPos.y * rateGetMove + (pos.y + timeDirection * 100f) * (1f - rateGetMove);
		pos.z = getPos.z * rateGetMove + pos.z * (1f - rateGetMove);
		this.transform.localPosition = new Vector3(pos.x, pos.y, pos.z);

		float scale = Mathf.Lerp(1f, 3f, Mathf.Sin(Mathf.Deg2Rad * startScale * 180f));
		this.transform.localScale = new Vector3(scale, scale, scale);

		// Alpha stays 1 until eraseRate passes 0.75, then drops linearly to 0 at 1.
		var color = RainbowStarIcon.HsvToRgb(colorCounter, 0.25f, 1f, (eraseRate > 0.75f ? 1f - ((eraseRate - 0.75f) * 4f) : 1f));
		sprSec.color = sprC01.color = sprC10.color = sprComma.color = sprV100.color = sprV010.color = sprV001.color = sprPlus.color = color;
	}
}
