using System.Collections.Generic;
using UnityEngine;

public class GachaCharacterEvent : MonoBehaviour
{
	public enum SEType
	{
	}

}
