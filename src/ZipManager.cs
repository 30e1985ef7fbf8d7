using System.Collections.Generic;

/// <summary>
/// The unpacking of downloaded resource packages: the package being unpacked (entries done of its
/// total, which the common download overlay shows) and the asset versions the download brings.
/// </summary>
public class ZipManager
{
	public class ZipInfo
	{
		public int m_totalCount;
		public int m_decomplessCount;
	}

	public static ZipManager sInstance = new ZipManager();

	public ZipInfo m_cCurrentZip = new ZipInfo();

	/// <summary>The versions of the assets held (GlobalDataManager.m_AssetVersions).</summary>
	public static Dictionary<string, int> DL_AssetVersions = new Dictionary<string, int>();
	/// <summary>The versions the packages being downloaded bring, until they are unpacked.</summary>
	public static Dictionary<string, int> DL_TmpAssetVersions = new Dictionary<string, int>();
	/// <summary>The packages whose versions are set.</summary>
	public static HashSet<string> DL_VersionSet = new HashSet<string>();
}
