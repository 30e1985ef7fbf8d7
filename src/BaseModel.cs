using System;

/// <summary>
/// The base of every answer from the server: "error" is the server's result code (0 for success),
/// and the model's own public fields (result, ...) are filled from the rest of the answer. When
/// the request itself fails, NetworkManager sets Error to the client's code for it.
/// </summary>
[Serializable]
public class BaseModel
{
	public int error;

	public App.Network.Error Error
	{
		get { return (App.Network.Error)error; }
		set { error = (int)value; }
	}

	/// <summary>
	/// One entry of the asset version list: the name of a version file under "_Version/a/".
	/// </summary>
	[Serializable]
	public class AssetVersionInfo
	{
		public string name;
	}
}
