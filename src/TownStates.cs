using UnityEngine;

/// <summary>
/// 街の状態: 街ができあがった直後. メニューを出して待機へ.
/// </summary>
public class TownStateSetup : StateBase<TownManager>
{
	public TownStateSetup(TownManager owner) : base(owner) {}
	public override int GetID() { return (int)TownManager.StateID.Setup; }
	public override void OnEnter(IState prevState)
	{
		// Shows the UI; Update then leaves for Idle on the first frame.
		owner.ScreenInUI(1f);
	}
	public override IState Update()
	{
		return new TownStateIdle(owner);
	}
}

/// <summary>
/// 街の状態: 待機. 建物や住人のタップを受け付ける (TownManager はこの状態でだけタッチを扱う).
/// </summary>
public class TownStateIdle : StateBase<TownManager>
{
	public TownStateIdle(TownManager owner) : base(owner) {}
	public override int GetID() { return (int)TownManager.StateID.Idle; }
}

/// <summary>
/// 街の状態: チュートリアルで初めて街が現れたとき. 街を見せてから待機へ.
/// </summary>
public class TownStateAppearEvent : StateBase<TownManager>
{
	public TownStateAppearEvent(TownManager owner) : base(owner) {}
	public override int GetID() { return (int)TownManager.StateID.AppearEvent; }
	public override void OnEnter(IState prevState)
	{
		owner.ScreenInUI(1f);
		// The tutorial step starts after the UI has been shown.
		owner.MainMenu.TutorialProc();
	}
	public override IState Update()
	{
		return new TownStateIdle(owner);
	}
}

/// <summary>
/// 街の状態: 建物のアクション (宿へ入る, お風呂に入る). 建物へ向かい, 着いたら TownManager.OnActionComplete.
/// </summary>
public class TownStateActionMove : StateBase<TownManager>
{
	public Building ActionBuilding;
	public TownStateActionMove(TownManager owner) : base(owner) {}
	public override int GetID() { return (int)TownManager.StateID.ActionMove; }
	public override IState Update()
	{
		owner.OnActionComplete(ActionBuilding);
		// OnActionComplete sets the next state itself when the action leads somewhere (the bath);
		// otherwise the town goes back to waiting.
		if (owner.State.CurrentState != this)
		{
			return null;
		}
		// The UI comes back here only on the way to Idle; leaving the bath shows it in OnExit.
		owner.ScreenInUI(1f);
		return new TownStateIdle(owner);
	}
}

/// <summary>
/// 街の状態: お風呂. 手持ちのキャラが湯につかり, 画面に触れると街に戻る.
/// </summary>
public class TownStateInTheBath : StateBase<TownManager>
{
	public Building targetBuilding;
	public TownStateInTheBath(TownManager owner) : base(owner) {}
	public override int GetID() { return (int)TownManager.StateID.InTheBath; }
	public override void OnEnter(IState prevState)
	{
		// The bath set up here is torn down in OnExit, whatever state comes next.
		owner.SetupBath(targetBuilding);
	}
	public override IState Update()
	{
		// The first press of button 0 (a touch on devices) returns to Idle.
		if (Input.GetMouseButtonDown(0))
		{
			return new TownStateIdle(owner);
		}
		return this;
	}
	public override void OnExit(IState nextState)
	{
		// The bath is cleaned up before the UI comes back.
		owner.CleanupBath();
		owner.ScreenInUI(1f);
	}
}

/// <summary>
/// 街の状態: 街を片付けて TownManager.nextScene へ移る.
/// </summary>
public class TownStateCleanup : StateBase<TownManager>
{
	public TownStateCleanup(TownManager owner) : base(owner) {}
	public override int GetID() { return (int)TownManager.StateID.Cleanup; }
	public override void OnEnter(IState prevState)
	{
		// The town is cleaned up before any mode or scene change.
		owner.Cleanup();
		switch (owner.nextScene)
		{
		// Odekake and ResetSaveData stay in the town and only switch mode, ResetSaveData back to
		// MyHome; any other next scene leaves for World.
		case TownManager.NextScene.Odekake:
			owner.SetMode(TownManager.PlayingMode.Odekake);
			break;
		case TownManager.NextScene.ResetSaveData:
			owner.SetMode(TownManager.PlayingMode.MyHome);
			break;
		default:
			SceneManager.ChangeOutGame(OutGameManager.Scene.World);
			break;
		}
	}
}

/// <summary>
/// 街の状態: 探索入口の建物から探索へ.
/// </summary>
public class TownStateExploreMove : StateBase<TownManager>
{
	public Building tapBuilding;
	public TownStateExploreMove(TownManager owner) : base(owner) {}
	public override int GetID() { return (int)TownManager.StateID.ExploreMove; }
	public override void OnEnter(IState prevState)
	{
		// Leaves for the Explore scene as soon as the state is entered.
		SceneManager.ChangeOutGame(OutGameManager.Scene.Explore);
	}
}
