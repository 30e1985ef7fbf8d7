/// <summary>
/// Request body for the download-start call; the asset type defaults to "res".
/// </summary>
public class DownloadStartModelSender
{
	// アセットの種類
	public string type = "res";
}
