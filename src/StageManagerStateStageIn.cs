using UnityEngine;

/// <summary>
/// The party enters the stage: the first time it comes on the field at the stage's start point,
/// after a stage change it moves there; the camera follows the user's character, the screen fades
/// in, and play begins.
/// </summary>
public class StageManagerStateStageIn : StageManagerStateBase
{
	const float FadeTime = 0.5f;
	float timer;

	public StageManagerStateStageIn(StageManager sm) : base(sm)
	{
	}

	public override int GetID()
	{
		return (int)StageManager.State.STAGE_IN;
	}

	public override void Start()
	{
		bool isFuture;
		Transform start = owner.GetStartTransform(out isFuture);
		InGameManager game = Singleton<InGameManager>.I;
		if (game.partyMembers.Count == 0)
		{
			game.SetupParty(start.position, start.rotation);
		}
		else
		{
			game.MoveParty(start.position, start.rotation);
		}
		Character myChara = Singleton<CharacterManager>.I.myChara;
		if (myChara != null)
		{
			myChara.characterController.enabled = true;
			if (owner.mainCamera != null)
			{
				StageData map = owner.CurrentStage.map;
				owner.mainCamera.Init(myChara, map.CameraDegH, map.CameraDegV, (map.CameraDistanceMin + map.CameraDistanceMax) * 0.5f, map.CameraDistanceMin, map.CameraDistanceMax, map.CameraOffset);
			}
		}
		Singleton<TransitionManager>.I.FadeIn(0.0f, FadeTime);
	}

	/// <summary>Play begins once the screen has faded in.</summary>
	public override IState Update()
	{
		timer += Time.deltaTime;
		return timer >= FadeTime ? new StageManagerStatePlaying(owner) : (IState)this;
	}
}
