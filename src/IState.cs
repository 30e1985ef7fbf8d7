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
	/// <summary>Setting it changes the state at once, without leaving or entering any.</summary>
	IState CurrentState { get; set; }

	void SetState(IState state, bool isRequiredSync = true);

	void Update();

	/// <summary>The owner is destroyed: the machine stops.</summary>
	void OnDestroy();

	/// <summary>Draws the state in the editor's scene view.</summary>
	void OnDrawGizmos();
}
