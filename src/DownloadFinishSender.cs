/// <summary>
/// Request body for the download-finished call: a receipt number and a status.
/// </summary>
public class DownloadFinishSender
{
	public int receipt;
	public int status;
}
