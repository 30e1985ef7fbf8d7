/// <summary>
/// Response model for the download-finished call, whose result carries no fields.
/// </summary>
public class DownloadFinishModel : BaseModel
{
	public static string URL = "ajax/respkg/finishdownload";
	
	public DownloadFinishModel.Param result;
	public class Param
	{
		public Param(){}
	}
}
