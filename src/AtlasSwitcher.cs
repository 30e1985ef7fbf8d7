/*
 * Swaps NGUI reference atlases to resolution-specific prefabs loaded from Resources. In HD, Awake
 * points each Japanese and Chinese reference atlas at its HD prefab, while replaceAtlasesForTool
 * does the same with SD prefabs when called. Start runs as a coroutine and, after three
 * end-of-frame waits, destroys the whole game object in SD; in HD the object stays.
 */
using UnityEngine;
using System.Collections;

public class AtlasSwitcher : MonoBehaviour {
	
	/// <summary>
	/// Looked up under UI/SDatlas or UI/HDatlas; null entries are skipped, and a null array skips
	/// the whole group.
	/// </summary>
	public UIAtlas[] ReferenceAtlas_Japan;
	/// <summary>
	/// Same handling as the Japanese list, but looked up under Resources_CN/UI/.
	/// </summary>
	public UIAtlas[] ReferenceAtlas_China;
	
	// Use this for initialization
	void Awake ()
	{
		if(GAME_GLOBAL.IsHD() == true)
		{
			replaceHighQualityAtlases();
		}
	}
	
	public IEnumerator Start() {
		// 数フレーム待ってから、SD版ではこのオブジェクトを破棄する
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		
		if (GAME_GLOBAL.IsHD() == false) {
			Object.Destroy(this.gameObject);
		}
	}
	
	//ツール用のatlas差し替え。
	public void replaceAtlasesForTool()
	{
		replaceLowQualityAtlases();
	}
	
	private void replaceLowQualityAtlases()
	{
		//日本版の場合
		if(ReferenceAtlas_Japan != null)
		{
			for(int i=0;i<ReferenceAtlas_Japan.Length;i++)
			{
				UIAtlas atlas = ReferenceAtlas_Japan[i];
				
				if(atlas == null)
				{
					continue;
				}
				
				// Spaces become underscores to form the resource name, e.g. an atlas named "Main
				// UI" loads from "UI/SDatlas/Main_UI".
				string name = atlas.name.Replace(" ","_");
				GameObject loadedAtlasObj = Resources.Load("UI/SDatlas/" + name) as GameObject;
				
				// A missing prefab leaves the atlas's current replacement untouched.
				if(loadedAtlasObj != null)
				{
					atlas.replacement = loadedAtlasObj.GetComponent<UIAtlas>();
				}
			}
		}

		//中国版の場合
		if(ReferenceAtlas_China != null)
		{
			for(int i=0;i<ReferenceAtlas_China.Length;i++)
			{
				UIAtlas atlas = ReferenceAtlas_China[i];
				
				if(atlas == null)
				{
					continue;
				}
				
				string name = atlas.name.Replace(" ","_");
				GameObject loadedAtlasObj = Resources.Load("Resources_CN/UI/SDatlas/" + name) as GameObject;
				
				if(loadedAtlasObj != null)
				{
					atlas.replacement = loadedAtlasObj.GetComponent<UIAtlas>();
				}
			}
		}
	}
	
	private void replaceHighQualityAtlases()
	{
		//日本版の場合
		if(ReferenceAtlas_Japan != null)
		{
			for(int i=0;i<ReferenceAtlas_Japan.Length;i++)
			{
				UIAtlas atlas = ReferenceAtlas_Japan[i];
				
				if(atlas == null)
				{
					continue;
				}
				
				string name = atlas.name.Replace(" ","_");
				GameObject loadedAtlasObj = Resources.Load("UI/HDatlas/" + name) as GameObject;
				
				if(loadedAtlasObj != null)
				{
					atlas.replacement = loadedAtlasObj.GetComponent<UIAtlas>();
				}
			}
		}
		
		//中国版の場合
		if(ReferenceAtlas_China != null)
		{
			for(int i=0;i<ReferenceAtlas_China.Length;i++)
			{
				UIAtlas atlas = ReferenceAtlas_China[i];
				
				if(atlas == null)
				{
					continue;
				}
				
				string name = atlas.name.Replace(" ","_");
				GameObject loadedAtlasObj = Resources.Load("Resources_CN/UI/HDatlas/" + name) as GameObject;
				
				if(loadedAtlasObj != null)
				{
					atlas.replacement = loadedAtlasObj.GetComponent<UIAtlas>();
				}
			}
		}
	}
}
