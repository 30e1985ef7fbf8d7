using System.Collections.Generic;
using UnityEngine;

public class EffectController : MonoBehaviour
{
}

public class PoisonEffectController : EffectController
{
}
