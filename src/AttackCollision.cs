using System.Collections.Generic;
using UnityEngine;

public class AttackCollision : MonoBehaviour
{
	public class Attack
	{
	}

}
