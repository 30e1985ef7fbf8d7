/*
 * Base for stage-manager states, with input turned off unless a subclass overrides it.
 */
using UnityEngine;

public class StageManagerStateBase : StateBase<StageManager>
{
	public StageManagerStateBase(StageManager sm) : base(sm)
	{
	}
	
	public virtual bool IsInputEnable()
	{
		return (false);
	}
}
