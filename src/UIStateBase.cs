/// <summary>
/// A state of a screen's state machine (UIStateContext) whose owner is of type T: it does nothing
/// unless the screen's state overrides it, and stays the current state until the screen changes it.
/// </summary>
public abstract class UIStateBase<T> : IState
{
	public virtual int GetID()
	{
		return 0;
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
