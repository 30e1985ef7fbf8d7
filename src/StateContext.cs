/// <summary>
/// The state machine of an owner of type T: SetState leaves the current state and enters the new
/// one at once; Update runs the current state and changes to the state it gives.
/// </summary>
public class StateContext<T> : IStateContext
{
	private IState m_CurrentState;

	public IState CurrentState
	{
		get { return m_CurrentState; }
		set { m_CurrentState = value; }
	}

	/// <summary>
	/// isRequiredSync: the change comes from this side and is to be shared in co-op play
	/// (isSyncState says which states are shared).
	/// </summary>
	public virtual void SetState(IState state, bool isRequiredSync = true)
	{
		IState prev = m_CurrentState;
		if (prev != null)
		{
			prev.OnExit(state);
		}
		m_CurrentState = state;
		if (state != null)
		{
			state.OnEnter(prev);
			// OnEnter may already have moved on to another state.
			if (m_CurrentState == state)
			{
				state.Start();
			}
		}
	}

	public virtual void Update()
	{
		IState state = m_CurrentState;
		if (state == null)
		{
			return;
		}
		IState next = state.Update();
		// A state that set another state itself during its Update keeps that one.
		if (next != state && m_CurrentState == state)
		{
			SetState(next);
		}
	}

	public void OnDestroy()
	{
		m_CurrentState = null;
	}

	/// <summary>This engine has no scene view to draw in.</summary>
	public void OnDrawGizmos()
	{
	}

	/// <summary>Whether a change to the state is shared with the other players in co-op play.</summary>
	protected virtual bool isSyncState(IState state)
	{
		return false;
	}
}

/// <summary>
/// The state machine of a screen whose states are of type T.
/// </summary>
public class UIStateContext<T> where T : class, IState
{
	private T m_CurrentState;

	public T CurrentState
	{
		get { return m_CurrentState; }
	}

	public virtual void SetState(T state)
	{
		T prev = m_CurrentState;
		if (prev != null)
		{
			prev.OnExit(state);
		}
		m_CurrentState = state;
		if (state != null)
		{
			state.OnEnter(prev);
			if (m_CurrentState == state)
			{
				state.Start();
			}
		}
	}

	public virtual void Update()
	{
		T state = m_CurrentState;
		if (state == null)
		{
			return;
		}
		IState next = state.Update();
		if (next != state && m_CurrentState == state)
		{
			SetState(next as T);
		}
	}
}
