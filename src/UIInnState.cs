/// <summary>
/// A state of the inn screen: entered when its context takes it as the current state.
/// </summary>
public abstract class UIInnState
{
	public virtual void OnEnter()
	{
	}
}

/// <summary>
/// Holds the inn screen's current state; setting a state enters it (null leaves no state).
/// </summary>
public class UIInnStateContext<T> where T : UIInnState
{
	private T m_State;

	public T State
	{
		get { return m_State; }
		set
		{
			m_State = value;
			if (m_State != null)
			{
				m_State.OnEnter();
			}
		}
	}
}
