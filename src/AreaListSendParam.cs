using System;

/// <summary>
/// The request of the areas of one world (WorldModel.URL).
/// </summary>
public class AreaListSendParam
{
	public int wid = 1;
}
