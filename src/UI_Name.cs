using System.Collections.Generic;
using UnityEngine;

public class UI_Name : MonoBehaviour
{
}
