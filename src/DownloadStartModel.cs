/// <summary>
/// Response model for the download-start call, returning a receipt number in result.
/// </summary>
public class DownloadStartModel : BaseModel
{
	public static string URL = "ajax/respkg/startdownload";
	
	public DownloadStartModel.Param result;
	public class Param
	{
		public int receipt;
		public Param(){}
	}
}
