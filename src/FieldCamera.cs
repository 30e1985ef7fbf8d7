using System.Collections.Generic;
using UnityEngine;

public class FieldCamera : MonoBehaviour
{
}
