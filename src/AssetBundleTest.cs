using UnityEngine;
using System.Collections;


public class AssetBundleTest : MonoBehaviour {
	
	// Use this for initialization
	void Start () 
	{
		// The bundle is read from the asset host of the game server that the setting names.
		string bundle_path1 = NetworkManager.GetRequestURL("source/assets/450/i/Effect.unity3d", false);
		string bundle_path2 = "file:///Users/ixviren/Desktop/_Version_i_Area_txt.unity3d";
		StartCoroutine(LoadMainGameObject(bundle_path1));
	}
 
	IEnumerator LoadMainGameObject(string path)
	{
		WWW bundle = new WWW(path);
		
		// Waits for the download to finish before assetBundle is read.
		yield return bundle;
		Object[] ac = bundle.assetBundle.LoadAll();
		GameObject mainAsset = bundle.assetBundle.Load("Effect/ef_00000002") as GameObject;
		yield return Instantiate(ac[0]);
		// Passing false frees only the bundle data and keeps the spawned instance alive.
		bundle.assetBundle.Unload(false);

	}

}
