using System.Collections.Generic;
using UnityEngine;

public class CircleShadow : MonoBehaviour
{
}
