using System.Collections.Generic;
using UnityEngine;

public class StageManager : Singleton<StageManager>
{
	public enum State
	{
	}

}
