/*
 * Shows a "+n" or "-n" label that follows a 3D object on the 2D UI, rises, fades out and hides
 * itself. Show sets the text and color and starts the coroutine. Each frame, LateUpdate projects
 * the owner position plus the offsets into 2D space.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 増減を表示するUIパーツ
/// </summary>
public class UI_TownAddValue : MonoBehaviour {
	//===Instance===
	[SerializeField]
	UILabel		labelAddValue;

	GameObject	ownerObject;
	float		moveOffsetY;
	float		staticOffsetY;

	public void Show(GameObject owner, int value, Color valueColor, float offsetY = 4.0f) {
		// Stopping earlier coroutines lets a visible label be reused and restarted.
		StopAllCoroutines();

		ownerObject			= owner;
		// Zero shows as "+0"; a negative value shows as "-" plus its absolute value, so -3 becomes
		// "-3".
		labelAddValue.text	= ((0 <= value) ? "+" : "-") + Mathf.Abs(value).ToString();
		labelAddValue.color	= valueColor;
		staticOffsetY		= offsetY;
		moveOffsetY			= 0;

		gameObject.SetActive(true);

		StartCoroutine(ShowImp());
	}

	IEnumerator ShowImp() {
		iTween.Stop(labelAddValue.gameObject);
		iTween.ValueTo(labelAddValue.gameObject, iTween.Hash(
					"from", 0,
					"to", 2,
					"time", 1.2f,
					"onupdate", (System.Action<float>)((v) => {
						moveOffsetY = v;
					})));

		// The rise lasts 1.2 s but the fade starts at 1.0 s, so the label is still rising while it
		// fades; Hide runs at 1.2 s.
		yield return new WaitForSeconds(1.0f);

		iTween.ValueTo(labelAddValue.gameObject, iTween.Hash(
					"from", 1,
					"to", 0,
					"time", 0.2f,
					"onupdate", (System.Action<float>)((v) => {
						Color color = labelAddValue.color;
						color.a = v;
						labelAddValue.color = color;
					})));

		yield return new WaitForSeconds(0.2f);

		Hide();
	}

	public void Hide() {
		StopAllCoroutines();

		gameObject.SetActive(false);
		// Clearing the owner stops LateUpdate from positioning the label.
		ownerObject = null;
	}

	void LateUpdate() {
		if (null == ownerObject) {
			return;
		}

		var camera = Singleton<CameraManager>.I.root3D.GetComponent<TownCamera>();
		Polar polar = camera.GetCurrentModePolar();

		//距離に応じてスケーリング
		if (TownCamera.kMaxDistance / 2.0f < polar.d) {
			var scale = TownCamera.kMaxDistance / 2.0f / polar.d;
			transform.localScale = new Vector3(scale,scale);
		} else {
			transform.localScale = Vector3.one;
		}

		var owner = ownerObject.transform.position;
		owner.y += (staticOffsetY + moveOffsetY);

		// The point goes from world to viewport through the 3D camera, then back to world through
		// the 2D camera, so it lands over the owner on screen.
		var dispPos = Singleton<CameraManager>.I.root3D.camera.WorldToViewportPoint(owner);
		dispPos = Singleton<CameraManager>.I.root2D.camera.ViewportToWorldPoint(dispPos);
		dispPos.z = 0.0f;

		transform.position = dispPos;
	}
}
