using System.Collections.Generic;
using UnityEngine;
using AISystem.AI;

namespace AISystem
{
	/// <summary>
	/// An AI as it is stored: its parameters and its states, each a list of actions run in turn and
	/// the transitions out of it. The first state is where it starts.
	/// </summary>
	public class AIController : ScriptableObject
	{
		public List<NamedParameter> parameters = new List<NamedParameter>();
		public List<AIState> states = new List<AIState>();
	}
}

namespace AISystem.AI
{
	[System.Serializable]
	public class AIState
	{
		public string name;
		public List<BaseAction> actions = new List<BaseAction>();
		public List<AITransition> transitions = new List<AITransition>();

		public AIState Copy()
		{
			AIState copy = new AIState();
			copy.name = name;
			foreach (BaseAction action in actions)
			{
				copy.actions.Add(action.Copy());
			}
			foreach (AITransition transition in transitions)
			{
				copy.transitions.Add(transition.Copy());
			}
			return copy;
		}
	}

	/// <summary>Leads to the state named to once every one of its conditions holds.</summary>
	[System.Serializable]
	public class AITransition
	{
		public string to;
		public List<BaseCondition> conditions = new List<BaseCondition>();

		public AITransition Copy()
		{
			AITransition copy = new AITransition();
			copy.to = to;
			foreach (BaseCondition condition in conditions)
			{
				copy.conditions.Add(condition.Copy());
			}
			return copy;
		}
	}
}
