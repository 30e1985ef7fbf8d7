using AISystem;
using AISystem.AI;
using AISystem.Actions;
using UnityEngine;
using UnityEngine.Internal;
using Xunit;

// The AI the stage's characters act by (AISystem): a state's actions run in turn, and a transition is
// taken only once its conditions hold, evaluated each frame on the AI's own parameters.
public class BattleTests
{
	[Fact]
	public void AiTakesItsTransitionOnlyOnceItsConditionHolds()
	{
		Engine.Reset();
		AIController asset = (AIController)ScriptableObject.CreateInstance(typeof(AIController));
		FloatParameter lastRoll = (FloatParameter)ScriptableObject.CreateInstance(typeof(FloatParameter));
		lastRoll.Name = "LastRoll";
		lastRoll.Value = Time.time;
		asset.parameters.Add(lastRoll);

		AIState wait = new AIState { name = "Wait" };
		wait.actions.Add(new SetParameterInt { store = "Phase", value = 1 });
		AITransition toRoll = new AITransition { to = "Roll" };
		toRoll.conditions.Add(new IsRollTime { LastRollTime = "LastRoll", IntervalTime = 1f });
		wait.transitions.Add(toRoll);
		AIState roll = new AIState { name = "Roll" };
		roll.actions.Add(new SetParameterInt { store = "Phase", value = 2 });
		asset.states.Add(wait);
		asset.states.Add(roll);

		AIRuntimeController ai = new GameObject("Monster").AddComponent<AIRuntimeController>();
		ai.originalController = asset;
		ai.SetAIController();

		Engine.RunFor(0.5f);
		Assert.Equal("Wait", ai.CurrentState.name);
		Assert.Equal(1, ai.GetInt("Phase"));

		Engine.RunFor(1f);
		Assert.Equal("Roll", ai.CurrentState.name);
		Assert.Equal(2, ai.GetInt("Phase"));
	}
}
