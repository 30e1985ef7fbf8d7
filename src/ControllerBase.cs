using UnityEngine;

/// <summary>
/// What drives a character: the user's touches, the AI of a party member or a monster, or another
/// player over the network. The character asks it to think each frame.
/// </summary>
public class ControllerBase : MonoBehaviour
{
	public enum TargetMode
	{
		Auto,
		OwnerHandling,
	}

	public TargetMode targetMode = TargetMode.Auto;
	[System.NonSerialized]
	public Character owner;

	protected Player leader;

	/// <summary>The controller drives the character it is put on.</summary>
	protected virtual void Awake()
	{
		owner = GetComponent<Character>();
		// A controller added to a character drives it (the town's carpenters, citizens and walker
		// are given theirs by AddComponent alone).
		if (owner != null) owner.controller = this;
	}

	/// <summary>The user's own character is driven by the user.</summary>
	public virtual bool IsUser()
	{
		return false;
	}

	public virtual void Thinking()
	{
	}

	public virtual void OnActionEnd(ActionSkillTable.Data skill)
	{
	}

	public virtual void OnDamage(DamageData damage)
	{
	}

	public virtual void OnForceCharacterToIdle()
	{
	}

	public virtual void Death()
	{
		enabled = false;
	}

	public Player GetLeaderCharacter()
	{
		return leader;
	}

	public void SetLeaderCharacter(Player newLeader)
	{
		leader = newLeader;
	}
}
