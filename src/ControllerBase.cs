using System.Collections.Generic;
using UnityEngine;

public class ControllerBase : MonoBehaviour
{
}
