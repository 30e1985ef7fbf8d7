using System.Collections.Generic;
using UnityEngine;

public class UI_Life : MonoBehaviour
{
	public enum IconType
	{
	}

}
