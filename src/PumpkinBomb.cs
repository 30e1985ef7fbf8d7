using System.Collections.Generic;
using UnityEngine;

public class PumpkinBomb : MonoBehaviour
{
}
