using System.Collections;

public partial class EffectManager
{
	/// <summary>
	/// With split bundles, the effects every stage shows (the in-game ones of the prior table) are
	/// fetched first; the manager is ready once they are.
	/// </summary>
	IEnumerator LoadSplitBundleAsync()
	{
		if (!splitBundleLoaded)
		{
			PriorEffectTable table = new PriorEffectTable();
			yield return StartCoroutine(DownloadBundles(EffectIdsToBundles(table.ef_InGame)));
			splitBundleLoaded = true;
		}
	}
}
