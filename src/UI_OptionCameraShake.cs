using UnityEngine;

//-----------------------------------------------
//画面演出の入り切り
//-----------------------------------------------
public class UI_OptionCameraShake : MonoBehaviour {

	[SerializeField]
	private UI_Toggle toggle;

	// Use this for initialization
	void Start() 
	{
		// Any value other than None shows as on.
		toggle.IsValid = ( Singleton<GlobalDataManager>.I.m_Config.CameraShake == ConfigModel.Param.CameraShakeType.None ) ? false : true;
	}
	
	// Update is called once per frame
	void Update() 
	{
		// Runs every frame, so on always stores 3 and off stores 0, whatever nonzero level was set
		// before.
		Singleton<GlobalDataManager>.I.m_Config.cameraShake = toggle.IsValid ? 3 : 0;
	}
}
