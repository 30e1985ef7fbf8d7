using System.Collections.Generic;
using UnityEngine;

/// <summary>The party enters the stage; play begins once the stage is set.</summary>
public class StageManagerStateStageIn : StageManagerStateBase
{
	public StageManagerStateStageIn(StageManager sm) : base(sm)
	{
	}

	public override int GetID()
	{
		return (int)StageManager.State.STAGE_IN;
	}

	public override IState Update()
	{
		return new StageManagerStatePlaying(owner);
	}
}
