using System.Collections.Generic;
using UnityEngine;

public class PlayerChaseBulletListener : MonoBehaviour
{
}
