/*
 * Holds the PvP background objects; setting PvpStartFace shows or hides the upper image together
 * with its camera.
 */
using UnityEngine;

public class PVP_MainBG : MonoBehaviour {
	public GameObject blurCamera;
	public GameObject upImgCamera;
	public GameObject upImg;

	public void Awake () {
	}
	
	public bool PvpStartFace {
		set {
			upImgCamera.SetActive(value);
			upImg.SetActive(value);
		}
	}
}
