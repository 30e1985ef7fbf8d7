using System.Collections.Generic;
using UnityEngine;

public class DropItem : MonoBehaviour
{
}
