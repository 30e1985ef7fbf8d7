using System.Collections.Generic;
using UnityEngine;

public class CachedObjectManager : Singleton<CachedObjectManager>
{
}
