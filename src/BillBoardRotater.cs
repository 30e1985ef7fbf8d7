using UnityEngine;

/// <summary>
/// Turns this object toward the 3D camera root every frame; it stays still until CameraManager
/// exists and has a 3D root.
/// </summary>
public class BillBoardRotater : MonoBehaviour {
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		if ( Singleton<CameraManager>.IsValid() == false ) {
			return;
		}
		
		if ( Singleton<CameraManager>.I.root3D == null ) {
			return;
		}
		
		transform.LookAt( Singleton<CameraManager>.I.root3D.transform.position );
	}
}
