using UnityEngine;
using System;

/// <summary>
/// 建物の状態の基底. 選択・選択解除を状態ごとに受ける.
/// </summary>
public class BuildingStateBase : StateBase<Building>
{
	public BuildingStateBase(Building owner) : base(owner) {}
	public virtual void OnSelect() {}
	public virtual void OnUnselect() {}
}

/// <summary>
/// 建物の状態: 待機 (完成して生産中).
/// </summary>
public class BuildingStateIdle : BuildingStateBase
{
	public BuildingStateIdle(Building owner) : base(owner) {}
	public override int GetID() { return (int)Building.State.Idle; }
}

/// <summary>
/// 建物の状態: 建設中 (建設・レベルアップ・解体). 大工が働き, 残り時間がゲージに出て, 時間が来たら建設完了へ.
/// </summary>
public class BuildingStateConstruction : BuildingStateBase
{
	/// <summary>True when the work was already under way (loaded from the server).</summary>
	public bool IsWorking;
	private TimeSpan totalTime = TimeSpan.Zero;

	public BuildingStateConstruction(Building owner) : base(owner) {}
	public override int GetID() { return (int)Building.State.Construction; }

	public override void OnEnter(IState prevState)
	{
		owner.isStartup = true;
		AssignCarpenter();
	}

	public override IState Update()
	{
		// The record gets its rest time from the server's answer; until then the work waits.
		if (owner.Info == null || string.IsNullOrEmpty(owner.Info.buildRestTime))
		{
			return this;
		}
		AssignCarpenter();
		TimeSpan rest = TimeSpan.Parse(owner.Info.buildRestTime);
		if (totalTime == TimeSpan.Zero)
		{
			totalTime = rest;
		}
		TimeSpan remain = rest - (TownManager.GetNowDateTime() - owner.ConstructStartTime);
		if (remain.Ticks <= 0)
		{
			owner.OnConstructionComplete(false);
			return null;
		}
		owner.ProgressObject.SetActive(true);
		owner.ProgressSlider.value = (totalTime.Ticks <= 0) ? 1f : 1f - (float)((double)remain.Ticks / totalTime.Ticks);
		owner.ProgressLabel.text = TownManager.GetRemainingTimeString(remain);
		return this;
	}

	public override void OnExit(IState nextState)
	{
		owner.ProgressObject.SetActive(false);
	}

	/// <summary>
	/// A carpenter comes out of the city base to work here, once the base stands.
	/// </summary>
	private void AssignCarpenter()
	{
		TownManager town = Singleton<TownManager>.I;
		if (null == owner.Character && town.CityBases != null && town.CityBases.ModelObject != null)
		{
			owner.SetCharacter(town.GetCarpenter(owner));
		}
	}

	/// <summary>
	/// 今すぐ完成させる (クリスタルで残り時間を飛ばす).
	/// </summary>
	public void ComplateNow()
	{
		owner.OnConstructionComplete(true);
	}

	/// <summary>
	/// 建設をやめる (サーバーに取り消しを送る).
	/// </summary>
	public void CancelConstruct()
	{
		Singleton<TownManager>.I.RequestServerConstructCancelBuilding(owner);
	}
}

/// <summary>
/// 建物の状態: 建設完了待ち. 選ぶと完成をサーバーに送り, 待機に戻る.
/// </summary>
public class BuildingStateConstructionComplete : BuildingStateBase
{
	/// <summary>The completion is bought with crystal instead of waited for.</summary>
	public bool Skip;
	private bool requested = false;

	public BuildingStateConstructionComplete(Building owner) : base(owner) {}
	public override int GetID() { return (int)Building.State.ConstructionComplete; }

	public override void OnSelect()
	{
		if (requested)
		{
			return;
		}
		requested = true;
		owner.isStartup = false;
		Singleton<TownManager>.I.RequestServerConstructCompleteBuilding(owner, Skip);
		owner.OnIdle();
	}
}
