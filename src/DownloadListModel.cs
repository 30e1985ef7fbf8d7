/*
 * Describes the download list file: one entry for general assets and one for voice, each with
 * files, sizes, a total and version data.
 */
using System.Collections.Generic;

public class DownloadListModel : BaseModel
{
	/// <summary>
	/// A static field rather than a constant, so it can be reassigned at run time.
	/// </summary>
	public static string URL = "assets/450/a/zip/list.txt";
	
	public DownloadListModel.Param result = new DownloadListModel.Param();
	
	public class Param
	{
		public DownloadItem general;
		public DownloadItem voice;
		public Param(){}
	}
	
	public class DownloadItem
	{
		public int totalsize;					// 総ダウンロードサイズ
		public List<string> filelist;			// ファイル一覧
		public List<int> sizelist;				// ファイルサイズ一覧
		public int version;						// バージョン
		public string versionzip;				// バージョンzipファイル
		public string platform;					// プラットフォーム
	}
}
