using System.Collections.Generic;
using UnityEngine;

public class GlobalDefine
{
	public enum GuildEventType
	{
	}

}
