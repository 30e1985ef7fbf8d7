using UnityEngine;

/// <summary>
/// 街の大工: 街の基盤から建設中の建物へ走って働き, 終わると基盤に帰って消える.
/// </summary>
public class TownCarpenterController : ControllerBase
{
	public enum StepID
	{
		Idle,				// 帰り着いた (TownManager が消す)
		MoveToBuilding,		// 建物へ向かう
		Working,			// 建設中
		ReturnToCenter,		// 基盤へ戻る
		ReturnToAjito,		// 基盤に入る
	}
	public StepID Step { get; private set; }
	private Building targetBuilding;

	/// <summary>
	/// 建物へ向かって働き始める. 帰り道の大工もそのまま次の建物へ向かう.
	/// </summary>
	public void StartBuilding(Building building)
	{
		targetBuilding = building;
		Step = StepID.MoveToBuilding;
	}

	/// <summary>
	/// 仕事を終えて基盤へ帰る.
	/// </summary>
	public void ReturnBackCityBase()
	{
		targetBuilding = null;
		Step = StepID.ReturnToCenter;
	}

	public override void Thinking()
	{
		switch (Step)
		{
		case StepID.MoveToBuilding:
			if (null == targetBuilding)
			{
				ReturnBackCityBase();
			}
			else if (TownMove.Toward(owner, targetBuilding.GetFrontPosition()))
			{
				Step = StepID.Working;
			}
			break;
		case StepID.ReturnToCenter:
			Building cityBase = Singleton<TownManager>.I.CityBases;
			if (null == cityBase || TownMove.Toward(owner, cityBase.GetFrontPosition()))
			{
				Step = StepID.ReturnToAjito;
			}
			break;
		case StepID.ReturnToAjito:
			Step = StepID.Idle;
			break;
		}
	}
}

/// <summary>
/// 街拡張の演出の大工: 指定の場所まで走って働く.
/// </summary>
public class TownRegionCarpenterController : ControllerBase
{
	public enum StepID
	{
		Move,			// 向かう
		Working,		// 着いて働いている
	}
	public StepID Step { get; private set; }
	public Vector3 TargetPosition { get; set; }

	public override void Thinking()
	{
		if (Step == StepID.Move && TownMove.Toward(owner, TargetPosition))
		{
			Step = StepID.Working;
		}
	}
}

/// <summary>
/// 街を歩く住人: 道のマスを隣へ隣へと歩く. 他の住人が目指しているマスは避ける.
/// </summary>
public class TownCitizenController : ControllerBase
{
	public int TargetRoad { get; set; }								// 最初に立つマス (RoadPosList の番号)
	public TownMasterModel.RegionPos TargetRoadPos { get; private set; }	// 今目指しているマス
	private bool isStopThinking = false;

	/// <summary>
	/// 考えるのをやめる (その場に留まる).
	/// </summary>
	public void SetStopThinking(bool stop)
	{
		isStopThinking = stop;
	}

	public override void Thinking()
	{
		if (isStopThinking)
		{
			return;
		}
		TownManager town = Singleton<TownManager>.I;
		if (null == TargetRoadPos)
		{
			if (0 <= TargetRoad && TargetRoad < town.RoadPosList.Count)
			{
				TargetRoadPos = town.RoadPosList[TargetRoad];
			}
			return;
		}
		if (!TownMove.Toward(owner, Building.GetFieldPosition(TargetRoadPos.posX, TargetRoadPos.posZ)))
		{
			return;
		}
		// Arrived: the next cell is a free road cell next to this one, tried in a random order.
		int[] dx = { 1, -1, 0, 0 };
		int[] dz = { 0, 0, 1, -1 };
		int start = Random.Range(0, 4);
		for (int i = 0; i < 4; i++)
		{
			int d = (start + i) % 4;
			int x = TargetRoadPos.posX + dx[d];
			int z = TargetRoadPos.posZ + dz[d];
			if (town.IsValidMoveRoad(x, z))
			{
				TargetRoadPos = town.RoadPosList.Find(o => o.posX == x && o.posZ == z);
				return;
			}
		}
	}
}

/// <summary>
/// 散歩モードの自キャラ: バーチャルスティックとカメラを持つ.
/// </summary>
public class TownUserController : ControllerBase
{
	public VirtualStick virtualStick;
	public Camera mainCamera;

	public override bool IsUser()
	{
		return true;
	}
}

/// <summary>
/// 街のキャラを地面に沿って目標へ歩かせる.
/// </summary>
public static class TownMove
{
	/// <summary>
	/// Moves the character one frame toward the target on the ground; true once it is there.
	/// </summary>
	public static bool Toward(Character chara, Vector3 target)
	{
		Vector3 pos = chara.transform.position;
		target.y = pos.y;
		chara.transform.position = Vector3.MoveTowards(pos, target, chara.RunSpeed * Time.deltaTime);
		return (chara.transform.position - target).sqrMagnitude < 0.01f;
	}
}
