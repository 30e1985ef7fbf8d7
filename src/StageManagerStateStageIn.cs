using System.Collections.Generic;
using UnityEngine;

public class StageManagerStateStageIn : StageManagerStateBase
{
}
