namespace AISystem
{
	/// <summary>A check that a transition of the AI waits for.</summary>
	[System.Serializable]
	public abstract class BaseCondition
	{
		[System.NonSerialized]
		public AIRuntimeController owner;

		/// <summary>Once, when the runtime is built.</summary>
		public virtual void OnAwake()
		{
		}

		/// <summary>Each time the state that holds this check is entered.</summary>
		public virtual void OnEnter()
		{
		}

		public abstract bool Validate();

		public BaseCondition Copy()
		{
			return (BaseCondition)MemberwiseClone();
		}
	}

	/// <summary>A step of a state of the AI: entered once, updated each frame until it calls Finish.</summary>
	[System.Serializable]
	public abstract class BaseAction
	{
		[System.NonSerialized]
		public AIRuntimeController owner;

		[System.NonSerialized]
		bool finished;

		public bool IsFinished
		{
			get { return finished; }
		}

		public virtual void OnAwake()
		{
		}

		public virtual void OnEnter()
		{
		}

		public virtual void OnUpdate()
		{
		}

		public virtual void OnExit()
		{
		}

		public void Finish()
		{
			finished = true;
		}

		public void Begin()
		{
			finished = false;
			OnEnter();
		}

		public BaseAction Copy()
		{
			return (BaseAction)MemberwiseClone();
		}
	}
}
