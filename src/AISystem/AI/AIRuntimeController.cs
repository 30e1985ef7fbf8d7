using System.Collections.Generic;
using UnityEngine;
using AISystem.AI;

namespace AISystem
{
	/// <summary>
	/// Runs a copy of an AIController on its GameObject: the actions of the current state in turn,
	/// then the first transition whose conditions all hold.
	/// </summary>
	public class AIRuntimeController : MonoBehaviour
	{
		public AIController originalController;

		/// <summary>
		/// Each runtime keeps its own copies of the parameters and states, so one AIController can
		/// drive several objects without them sharing values.
		/// </summary>
		Dictionary<string, NamedParameter> parameters = new Dictionary<string, NamedParameter>();
		Dictionary<string, AIState> states = new Dictionary<string, AIState>();
		AIState current;
		int actionIndex;

		public AIState CurrentState
		{
			get { return current; }
		}

		/// <summary>Builds the runtime from originalController and enters its first state.</summary>
		public void SetAIController()
		{
			parameters.Clear();
			states.Clear();
			current = null;
			if (originalController == null)
			{
				return;
			}

			foreach (NamedParameter param in originalController.parameters)
			{
				if (param != null)
				{
					// When two parameters share a name, the later one replaces the earlier.
					parameters[param.Name] = param.Copy();
				}
			}

			AIState first = null;
			foreach (AIState state in originalController.states)
			{
				AIState copy = state.Copy();
				// When two states share a name, only the later copy can be reached by a
				// transition, but the first state listed is still the one entered.
				states[copy.name] = copy;
				if (first == null)
				{
					first = copy;
				}
				foreach (BaseAction action in copy.actions)
				{
					// The owner is set before OnAwake so that OnAwake can already reach this
					// runtime.
					action.owner = this;
					action.OnAwake();
				}
				foreach (AITransition transition in copy.transitions)
				{
					foreach (BaseCondition condition in transition.conditions)
					{
						condition.owner = this;
						condition.OnAwake();
					}
				}
			}

			// With no states, first stays null and Update does nothing until this is called again.
			EnterState(first);
		}

		void EnterState(AIState state)
		{
			current = state;
			actionIndex = 0;
			if (current == null)
			{
				return;
			}
			// The conditions are told of the entry before the first action begins.
			foreach (AITransition transition in current.transitions)
			{
				foreach (BaseCondition condition in transition.conditions)
				{
					condition.OnEnter();
				}
			}
			if (current.actions.Count > 0)
			{
				current.actions[0].Begin();
			}
		}

		void Update()
		{
			if (current == null)
			{
				return;
			}

			// The actions run one after another; an action that finishes in OnEnter hands on in the same frame.
			while (actionIndex < current.actions.Count)
			{
				BaseAction action = current.actions[actionIndex];
				// An action that is already finished after Begin gets no OnUpdate call.
				if (!action.IsFinished)
				{
					action.OnUpdate();
				}
				if (!action.IsFinished)
				{
					break;
				}
				action.OnExit();
				actionIndex++;
				// Stop if no state remains after the action's exit.
				if (current == null)
				{
					return;
				}
				if (actionIndex < current.actions.Count)
				{
					current.actions[actionIndex].Begin();
				}
			}

			// Transitions are only checked once the action loop stops. The first one listed whose
			// conditions all hold wins, and a transition with no conditions always fires.
			foreach (AITransition transition in current.transitions)
			{
				bool valid = true;
				foreach (BaseCondition condition in transition.conditions)
				{
					if (!condition.Validate())
					{
						valid = false;
						break;
					}
				}
				if (valid)
				{
					AIState next;
					// An unknown target name leaves next null, which stops the runtime.
					states.TryGetValue(transition.to, out next);
					EnterState(next);
					break;
				}
			}
		}

		public NamedParameter GetParameter(string name)
		{
			NamedParameter param;
			if (name != null && parameters.TryGetValue(name, out param))
			{
				return param;
			}
			return null;
		}

		/// <summary>The object a GameObjectParameter holds, else the object of that name in the scene.</summary>
		public GameObject GetGameObject(string name)
		{
			GameObjectParameter param = GetParameter(name) as GameObjectParameter;
			if (param != null)
			{
				return param.Value;
			}
			return string.IsNullOrEmpty(name) ? null : GameObject.Find(name);
		}

		T Store<T>(string name) where T : NamedParameter
		{
			// When the name is missing or holds another parameter type, a new T replaces it. A
			// null or empty name gives null, so the setters then do nothing.
			T param = GetParameter(name) as T;
			if (param == null && !string.IsNullOrEmpty(name))
			{
				param = (T)ScriptableObject.CreateInstance(typeof(T));
				param.Name = name;
				parameters[name] = param;
			}
			return param;
		}

		public int GetInt(string name)
		{
			IntParameter param = GetParameter(name) as IntParameter;
			// A missing or non-int parameter reads as 0.
			return param != null ? param.Value : 0;
		}

		public void SetInt(string name, int value)
		{
			IntParameter param = Store<IntParameter>(name);
			if (param != null)
			{
				param.Value = value;
			}
		}

		public void SetFloat(string name, float value)
		{
			FloatParameter param = Store<FloatParameter>(name);
			if (param != null)
			{
				param.Value = value;
			}
		}

		public void SetBool(string name, bool value)
		{
			BoolParameter param = Store<BoolParameter>(name);
			if (param != null)
			{
				param.Value = value;
			}
		}
	}
}
