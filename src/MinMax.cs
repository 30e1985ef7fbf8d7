using System.Collections.Generic;
using UnityEngine;

public class MinMax
{
}

public class MinMaxAttribute
{
}
