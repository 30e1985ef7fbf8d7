/// <summary>
/// A state of a state machine (StateContext): entered, updated each frame, left.
/// </summary>
public interface IState
{
	int GetID();

	void OnEnter(IState prevState);

	/// <summary>Runs after OnEnter, when the state has become the current one.</summary>
	void Start();

	/// <summary>Gives the state to go on with: itself to stay, another to change, null to end.</summary>
	IState Update();

	void OnExit(IState nextState);
}

/// <summary>A state machine whatever its owner's type (StageObject.StateContext).</summary>
public interface IStateContext
{
	IState CurrentState { get; }

	void SetState(IState state, bool isRequiredSync = true);

	void Update();
}
