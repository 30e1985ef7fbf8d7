using System.Collections.Generic;
using UnityEngine;

public class Beehive : StageObject
{
}

public class BreakableObjectBase : StageObject
{
}

public class BreakableSpawnObjectBase : StageObject
{
}

public class CarryableObjectBase : StageObject
{
}

public class Door : StageObject
{
}

public class EnemySpawnPoint : StageObject
{
}

public class FlagSwitch : StageObject
{
}

public class FlowerBell : StageObject
{
}

public class FlowerSpRecovery : StageObject
{
}

public class FookShotTarget : StageObject
{
}

public class MonitoringCameraObjectBase : StageObject
{
}

public class MoveObject : StageObject
{
}

public class PlacementObject : StageObject
{
}

public class PuzzleSwitchBase : StageObject
{
}

public class RecoverCapsule : StageObject
{
	public enum State
	{
	}

}

public class StageMoveObject : StageObject
{
	public enum State
	{
	}

}

public class TreasureBox : StageObject
{
}

public class WallDoor : StageObject
{
}
