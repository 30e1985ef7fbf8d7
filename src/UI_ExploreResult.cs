using System.Collections.Generic;
using UnityEngine;

public class UI_ExploreResult : MonoBehaviour
{
}
