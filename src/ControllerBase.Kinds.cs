using System.Collections.Generic;
using UnityEngine;

public class EnemyAIController : ControllerBase
{
}

public class FriendAIController : ControllerBase
{
}

public class NetworkController : ControllerBase
{
}

public class PvpAIController : ControllerBase
{
}

public class UserController : ControllerBase
{
}
