using UnityEngine;

/// <summary>A monster on its guard: it stands facing its target.</summary>
public class MonsterStateCautionIdle : CharacterState
{
	public MonsterStateCautionIdle(Monster owner) : base(owner)
	{
	}

	public override int GetID()
	{
		return (int)Character.StateID.Idle;
	}

	public override IState Update()
	{
		owner.LookupTarget();
		Stay();
		return this;
	}
}

/// <summary>A monster warps away: it is gone for a while and comes back where it is put.</summary>
public class MonsterStateWarp : CharacterState
{
	const float WarpTime = 1.0f;

	public MonsterStateWarp(Monster owner) : base(owner)
	{
	}

	public override int GetID()
	{
		return (int)Character.StateID.Warp;
	}

	public override IState Update()
	{
		Stay();
		if (elapsedTime >= WarpTime)
		{
			CharacterStateIdle idle = new CharacterStateIdle(owner);
			idle.Setup(false);
			return idle;
		}
		return this;
	}
}
