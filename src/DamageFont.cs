using System.Collections.Generic;
using UnityEngine;

public class DamageFont : MonoBehaviour
{
	public enum ColorType
	{
	}

}

public class HealFont : MonoBehaviour
{
}

public class SpDamageFont : MonoBehaviour
{
}

public class SpDistributeFont : MonoBehaviour
{
}

public class SpHealFont : MonoBehaviour
{
}
