using System.Collections.Generic;
using UnityEngine;

public class BulletCannonShellController : BulletController
{
}

public class BulletParabolaController : BulletController
{
}

public class HoveringBulletController : BulletController
{
}
