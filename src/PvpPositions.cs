using UnityEngine;

// The places of the arena where the parties stand: the leader and three members of each side. The
// match finds them by type (PvpManager) and sets each character at its marker's local position.

public class PvpSelfLeaderPos : MonoBehaviour
{
}

public class PvpSelfPos1 : MonoBehaviour
{
}

public class PvpSelfPos2 : MonoBehaviour
{
}

public class PvpSelfPos3 : MonoBehaviour
{
}

public class PvpTargetLeaderPos : MonoBehaviour
{
}

public class PvpTargetPos1 : MonoBehaviour
{
}

public class PvpTargetPos2 : MonoBehaviour
{
}

public class PvpTargetPos3 : MonoBehaviour
{
}
