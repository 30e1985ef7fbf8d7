using System.Collections.Generic;
using UnityEngine;

public class CoopEventDispatcher : MonoBehaviour
{
}
