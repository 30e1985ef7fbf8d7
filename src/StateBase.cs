/// <summary>
/// A state of the owner's state machine. Every step does nothing and Update stays in the state,
/// unless a state overrides it.
/// </summary>
public class StateBase<T> : IState
{
	protected T owner;

	public StateBase(T owner)
	{
		this.owner = owner;
	}

	/// <summary>-1 when the state has no id of its own.</summary>
	public virtual int GetID()
	{
		return -1;
	}

	public virtual void OnEnter(IState prevState)
	{
	}

	public virtual void Start()
	{
	}

	public virtual IState Update()
	{
		return this;
	}

	public virtual void OnExit(IState nextState)
	{
	}
}
