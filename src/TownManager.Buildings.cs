/*
 * Implements the town's building, touch and carpenter logic for the TownManager singleton. Touch
 * handling is split into two steps: OnTouchDown records the building under the finger in
 * tapTarget, and OnTouchUp selects a building only if the finger is released over that same
 * building. The current selection is held in BuildingMenu.targetBuilding, and SelectBuilding,
 * CancelSelectBuilding and GetTargetBuilding all read or write it there. Buildings are created
 * either synchronously from saved data (InstantiateBuilding) or through coroutines that wait for
 * the model to load (Build). Remaining construction time is the server's rest time minus the time
 * elapsed since updatedTime. Cleanup and OnDestroy tear down characters, buildings, path finding
 * and layer settings.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;


//---------------------------------------------------------------------
// タウンマネージャー.
//---------------------------------------------------------------------
public partial class TownManager : Singleton<TownManager>
{
	//=========================================================================
	/// <summary>
	/// 道かどうか.
	/// </summary>
	/// <returns>The is valid move road.</returns>
	/// <param name="posX">Position x.</param>
	/// <param name="posZ">Position z.</param>
	//=========================================================================
	public bool IsValidMoveRoad(int posX, int posZ)
	{
		// A cell counts as road only if its exact (posX, posZ) pair appears in RoadPosList; Find
		// returns null when no entry matches.
		TownMasterModel.RegionPos road_data = RoadPosList.Find((o) => o.posX == posX && o.posZ == posZ);
		if(road_data == null){
			return false;
		}

		// A road cell is also refused when a walking citizen has already chosen it as its next
		// target, so two citizens never pick the same cell.
		foreach(TownCharacter chara in this.walkCharas){
			TownCitizenController controller = chara.gameObject.GetComponent<TownCitizenController>();
			if(null == controller){
				continue;
			}
			if(null == controller.TargetRoadPos){
				continue;
			}
			if(controller.TargetRoadPos.posX == posX && controller.TargetRoadPos.posZ == posZ){
				return false;
			}
		}
		return true;
	}

	//=========================================================================
	/// <summary>
	/// 全OurAjitoの街歩きキャラの削除
	/// </summary>
	//=========================================================================
	//=========================================================================
	public void DestroyAllCitizen()
	{
		// Characters are only handed back to CharacterManager while it still exists, which matters
		// during teardown, but the list is cleared either way.
		foreach(TownCharacter chara in walkCharas)
		{
			if(Singleton<CharacterManager>.IsValid()){
				Singleton<CharacterManager>.I.DePopCharacter(chara, true);
			}
		}
		walkCharas.Clear();
	}

	//=========================================================================
	/// <summary>
	/// 全大工さん削除.
	/// </summary>
	//=========================================================================
	//=========================================================================
	public void DestroyAllCarpenter()
	{
		// Unlike DestroyAllCitizen, this does not check that CharacterManager is valid before
		// depopping.
		foreach(Character chara in carpenterList)
		{
			Singleton<CharacterManager>.I.DePopCharacter(chara, true);
		}
		carpenterList.Clear();
	}

	//=========================================================================
	/// <summary>
	/// 大工モデルを返す.
	/// </summary>
	/// <returns>The carpenter.</returns>
	/// <param name="target_building">Target building.</param>
	//=========================================================================
	public Character GetCarpenter(Building target_building)
	{
		// The city base model's transform is where new carpenters appear and where returning
		// carpenters head back to.
		Vector3 city_pos = CityBases.ModelObject.transform.position;
		Quaternion city_rot = CityBases.ModelObject.transform.rotation;
		
		// A carpenter that is walking back (ReturnToAjito or ReturnToCenter) is sent to the new
		// site instead of spawning another one, so the number of carpenters on screen stays small.
		foreach(Character character in carpenterList)
		{
			TownCarpenterController carpenter_controller = (TownCarpenterController)character.controller;
			if(
				carpenter_controller.Step == TownCarpenterController.StepID.ReturnToAjito ||
				carpenter_controller.Step == TownCarpenterController.StepID.ReturnToCenter
			)
			{
				carpenter_controller.StartBuilding(target_building);
				return character;
			}
		}

		Character town_carpenter = Singleton<CharacterManager>.I.PopTownCarpenter(new Vector3(city_pos.x, 0f, city_pos.z), city_rot);
		// Run speed is three times the character's move speed coefficient.
		town_carpenter.RunSpeed = town_carpenter.MoveSpeedCoefficient * 3f;
		town_carpenter.transform.position = CityBases.ModelObject.transform.position;
		town_carpenter.StatusColor = characterColor;
		TownCarpenterController controller = town_carpenter.gameObject.AddComponent<TownCarpenterController>(); 
		controller.StartBuilding(target_building);
		carpenterList.Add(town_carpenter);
		// The child named HitForOtherChara is switched off when it exists.
		Transform transform = town_carpenter.transform.FindChild("HitForOtherChara");
		if(null != transform){
			transform.gameObject.SetActive(false);
		}
		// Carpenters get the same CharactorScale as other town characters; the new one is added to
		// carpenterList so later calls can reuse it.
		town_carpenter.transform.localScale = CharactorScale;
		return town_carpenter; 
	}
	
	//=========================================================================
	/// <summary>
	/// OnEnable this instance.
	/// </summary>
	//=========================================================================
	#region OnEnable
	void OnEnable()
	{ 
		// The handlers are added here and removed in OnDisable, so disabling and re-enabling the
		// component never registers them twice.
		Gesture.onTouchDownE += OnTouchDown;
		Gesture.onTouchUpE	 += OnTouchUp;
	}
	#endregion

	//=========================================================================
	/// <summary>
	/// OnDisable this instance.
	/// </summary>
	//=========================================================================
	#region OnDisable
	void OnDisable()
	{
		Gesture.onTouchDownE -= OnTouchDown;
		Gesture.onTouchUpE	 -= OnTouchUp;
	}
	#endregion

	/// <summary>
	/// tapTarget holds the building pressed in OnTouchDown, and OnTouchUp compares against it.
	/// </summary>
	public void ClearTapTargetBuilding(){	tapTarget = null;	}

	//=========================================================================
	/// <summary>
	/// タッチした時の処理.
	/// </summary>
	/// <param name="screen_pos">Screen position.</param>
	//=========================================================================
	#region OnTouchDown
	void		OnTouchDown		(Vector2 screen_pos)
	{
		// Touches are ignored while UI input is regulated, outside MyHome mode, over NGUI widgets
		// or colliders, during multi-touch, in walking mode, or while moving to the explore
		// screen.
		if ( IsRegulateUI ) return ;
		if ( PlayingMode.MyHome != this.NowPlayingMode ) return;
		// UIの上でクリックされたらなにもしない
		if(UICamera.hoveredObject != null) return;
		if(UICamera.lastHit.collider != null) return;
		
		if ( 1 < Input.touchCount ) return ;		// マルチタッチ中の場合は終了.
		if ( isWalkingMode )		return;			// 散歩モード中の場合は終了.
		if ( isExploreTransition )	return;			// 探索画面移行中の場合は終了.
		IState current_state = state.CurrentState;
		// Input only goes through when no state is set or the current state's ID is 1.
		if ( current_state != null && current_state.GetID() != 1 ) return ;

		// The previous press is forgotten before each new hit test, so a stale tapTarget can't
		// carry over.
		ClearTapTargetBuilding();

		RaycastHit hit;
		// The StageObject layer is tested first, and the Building is looked up from the hit
		// collider's parents.
		if ( CameraManager.I.GetHitInfoAtRayCastfromScreen( screen_pos, out hit, (1 << LayerMask.NameToLayer("StageObject"))) )
			tapTarget = hit.collider.GetComponentInParent<Building>();

		if ( null == tapTarget )
		{
			Vector3 pos = Vector3.zero;
			// If no model is hit, the ground point on the Stage layer becomes a 1×1 rect at (x,
			// z), and GetInsideBuilding finds the building whose footprint covers it.
			if ( CameraManager.I.Get3DHitPositionAtRayCastfromScreen( screen_pos, ref pos, (1<< LayerMask.NameToLayer("Stage")) ) == true )
				tapTarget = GetInsideBuilding( new Rect( pos.x, pos.z, 1, 1 ) );
		}
		
		if (null != tapTarget)
		{
			// Buildings with stored production are collected right away on press, and tapTarget is
			// cleared so the release that follows doesn't select them.
			if ( tapTarget.IsAccumulateProduction() == true )
			{
				tapTarget.PickingProductionValue();
				ClearTapTargetBuilding();
			}
			else
			if ( tapTarget.IsTownMissionBoard() == true )
			{
				// The mission board opens only when nothing is selected or the selected building
				// is not being moved (MoveMode.None).
				Building target = GetTargetBuilding();
				bool tapTargetBoard = false;
				// Closing the mission menu cancels the building selection.
				if (null == target) {
					tapTargetBoard = true;
				} else {
					if(Building.MoveMode.None == target.MoveStateMode) tapTargetBoard = true;
				}
				if( tapTargetBoard ) {
					Singleton<OutGameManager>.I.Menu.OpenTownMission( () => { Singleton<TownManager>.I.CancelSelectBuilding(); } );
					ClearTapTargetBuilding();
				}
			}
			else
			if ( tapTarget.IsExploreEntrance() == true )
			{
				// The explore entrance uses the same move-mode rule as the mission board.
				Building target = GetTargetBuilding();
				bool tapTargetBoard = false;
				if (null == target) {
					tapTargetBoard = true;
				} else {
					if(Building.MoveMode.None == target.MoveStateMode) tapTargetBoard = true;
				}

				if( tapTargetBoard ) {
					isExploreTransition = true;
					BuildingMenu.Close();
					Singleton<SoundManager>.I.PlaySE(SoundManager.SE.decide.ToString());

					TownStateExploreMove next = null;
					next = new TownStateExploreMove(this);
					next.tapBuilding = tapTarget;
					// The pressed entrance is passed to the new TownStateExploreMove before the
					// state changes, and the UI is faded out over 1.0.
					state.SetState(next);

					ScreenOutUI( 1.0F );
					ClearTapTargetBuilding();
				}
			}
		}
		else
		{
			// Pressing empty ground deselects the current building, unless it is being moved, in
			// which case the selection is kept.
			Building target = GetTargetBuilding();
			if( target ) {
				if( Building.MoveMode.None != target.MoveStateMode ) return;
				SelectBuilding(null);
				target.OnUnselect();
			}
		}
	}
	#endregion
	
	//=========================================================================
	/// <summary>
	/// タッチを離した時の処理.
	/// </summary>
	/// <param name="screen_pos">Screen position.</param>
	//=========================================================================
	#region OnTouchUp
	void OnTouchUp(Vector2 screen_pos)
	{
		// Unlike OnTouchDown, the MyHome check comes after the character test, so tapping a
		// walking citizen works in any playing mode.
		if ( IsRegulateUI ) return ;
		// UIの上でクリックされたらなにもしない
		if(UICamera.hoveredObject != null) return;
		if(UICamera.lastHit.collider != null) return;
		
		if ( 1 < Input.touchCount ) return ;
		// 移動モードと建設中は動かない
		IState current_state = state.CurrentState;
		// Input only goes through when no state is set or the current state's ID is 1.
		if ( current_state != null && current_state.GetID() != 1 ) return ;
		// タッチしたら人ならぬがぎっこんばっこんする処理.
		RaycastHit touch_pos_hit;
		// Characters on the Friend layer are tested first; a citizen hit here gets OnSelectPlayer
		// and the release goes no further.
		if ( CameraManager.I.GetHitInfoAtRayCastfromScreen( screen_pos, out touch_pos_hit, (1<< LayerMask.NameToLayer("Friend") ) ) == true )
		{
			// Only characters in walkCharas count; carpenters on the same layer are not in this
			// list and do not respond.
			TownCharacter chara = walkCharas.Find((o) => o == touch_pos_hit.collider.gameObject.GetComponent<TownCharacter>());
			if ( null != chara )
			{
				chara.OnSelectPlayer();
				return;
			}
		}

		//建物の選択.
		if ( PlayingMode.MyHome != NowPlayingMode ) return;

		// The pressed building is copied before tapTarget is cleared, so the comparison below
		// still has it.
		Building tap_target = tapTarget;

		ClearTapTargetBuilding();

		Building target_building = null;
		RaycastHit hit;

		// The building is found the same way as in OnTouchDown: StageObject hit first, then a 1×1
		// rect at the ground point.
		if ( CameraManager.I.GetHitInfoAtRayCastfromScreen( screen_pos, out hit, (1 << LayerMask.NameToLayer("StageObject") ) ) == true )
			target_building = hit.collider.GetComponentInParent<Building>();

		if ( null == target_building )
		{
			Vector3 pos = Vector3.zero;
			if ( CameraManager.I.Get3DHitPositionAtRayCastfromScreen( screen_pos, ref pos, (1 << LayerMask.NameToLayer("Stage")) ) == true )
				target_building = GetInsideBuilding( new Rect( pos.x, pos.z, 1, 1 ) );
		}
		// Releasing over empty ground does nothing here; deselection on empty ground happens in
		// OnTouchDown.
		if ( null == target_building ) return ;

		// A release over a different building than the one pressed becomes null, so dragging
		// across buildings clears the selection instead of selecting the one under the finger.
		if ( tap_target != target_building )
			target_building = null;

		Building target = GetTargetBuilding();
		if( target ) {
			// While the selected building is in a move mode, the selection is left unchanged.
			if( Building.MoveMode.None != target.MoveStateMode ) return;
		}
		SelectBuilding(target_building);
		
		// When the selection moves away from the previous building, that building gets OnUnselect
		// after SelectBuilding has run.
		if ( target && target_building != target )
		{
			target.OnUnselect();
		}
	}
	#endregion

	//=========================================================================
	/// <summary>
	/// 建設中とする建物を決める
	/// </summary>
	/// <param name="building">Building.</param>
	//=========================================================================
	#region SetConstructBuilding
	public void SetConstructBuilding(Building building)
	{
		// A construction building that is already set is destroyed first, so at most one exists at
		// a time.
		if ( constructBuilding != null ) DestroyConstructBuilding();
		constructBuilding = building;
	}
	#endregion

	//=========================================================================
	/// <summary>
	/// 建設中の建物クリア.
	/// </summary>
	//=========================================================================
	#region ClearConstructBuilding
	public void ClearConstructBuilding()
	{
		// Unlike DestroyConstructBuilding, this only forgets the reference and leaves the object
		// in the scene.
		constructBuilding = null;
	}
	#endregion

	//=========================================================================
	/// <summary>
	/// 建設中の建物の破棄.
	/// </summary>
	//=========================================================================
	#region DestroyConstructBuilding
	public void DestroyConstructBuilding()
	{
		// DestroyBuilding ignores null, so this is safe to call when nothing is under
		// construction.
		DestroyBuilding( constructBuilding );
		constructBuilding = null;
	
	}
	#endregion
	
	//=========================================================================
	/// <summary>
	/// 建物を選択
	/// </summary>
	/// <param name="building">Building.</param>
	//=========================================================================
	#region SelectBuilding
	public void SelectBuilding(Building building)
	{
		// 今選択しているものと同じものだったら何もしない(オブジェクト自体はシーン上存在しているはずなので)
		if (GetTargetBuilding() == building)
		{
			// Selecting the current building again only calls OnSelect again; the menu and sound
			// are not repeated.
			if(null != building){
				building.OnSelect();
			}
			return;
		}else{
			// Any previous selection is closed (menu, main menu, camera lock) before the new one
			// is shown; passing null just deselects.
			CancelSelectBuilding();
			if ( null == building ) return;
			
			// BuildingMenu.Show is expected to set BuildingMenu.targetBuilding, which
			// GetTargetBuilding reads back.
			BuildingMenu.Show(building);
			MainMenu.ScreenOut(0.5F);
			
			building.OnSelect();
			
			// The selection sound plays only for buildings whose isPlaySelectSE is set.
			if ( building.isPlaySelectSE ) Singleton<SoundManager>.I.Play( SoundManager.SE.build );
		}
	}
	#endregion
	
	//=========================================================================
	/// <summary>
	/// 建物選択を解除する
	/// </summary>
	//=========================================================================
	#region CancelSelectBuilding
	public void CancelSelectBuilding(Building building = null)
	{
		Building targetBuilding = GetTargetBuilding();
		// When a building is given, the selection is cancelled only if that building is the
		// selected one; this lets DestroyBuilding call it without touching other selections.
		if ( null != building && building != targetBuilding) return;
		
		if (null != targetBuilding)
		{
			BuildingMenu.Close();
			MainMenu.ScreenIn(0.5F);
			
			// Camera move and zoom are switched back on here.
			TownCamera town_cam = CameraManager.I.root3D.GetComponent<TownCamera>();
			town_cam.IsEnableMove = true;
			town_cam.IsEnableZoom = true;
		}
		
		// The selection is cleared even when nothing was selected.
		BuildingMenu.targetBuilding = null;
	}
	#endregion
	
	//=========================================================================
	/// <summary>
	/// 選択中の建物を返す.
	/// </summary>
	/// <returns>The target building.</returns>
	//=========================================================================
	#region GetTargetBuilding
	public Building GetTargetBuilding()
	{
		// BuildingMenu.targetBuilding is the one place the selection is stored.
		return BuildingMenu.targetBuilding; 
	}
	#endregion

	//=========================================================================
	/// <summary>
	/// 建物移動用の矢印を位置.
	/// </summary>
	/// <param name="parent">Parent.</param>
	/// <param name="halfGridX">Half grid x.</param>
	/// <param name="halfGridZ">Half grid z.</param>
	//=========================================================================
	#region SetArrows
	public void SetArrows( Transform parent, float halfGridX , float halfGridZ )
	{
		//Down
		buildingMoveArrows[0].transform.parent = parent;
		// Rotate adds to the current rotation, so ResetArrows must have zeroed the angles first or
		// the rotations pile up; indexes 0–3 are down, left, up and right.
		buildingMoveArrows[0].transform.Rotate(new Vector3(0,0,0));
		// halfGridZ - halfGridZ - 2 comes out to -2, so the down arrow sits 2 units below the
		// footprint's near edge, centred in x; all arrows are 0.1 above the ground.
		buildingMoveArrows[0].transform.localPosition = new Vector3(halfGridX, 0.1f, halfGridZ - halfGridZ - 2);
		
		//Left
		buildingMoveArrows[1].transform.parent = parent;
		buildingMoveArrows[1].transform.Rotate(new Vector3(0,90,0));
		// The left arrow is at x = -2, centred in z.
		buildingMoveArrows[1].transform.localPosition = new Vector3(halfGridX - halfGridX - 2, 0.1f, halfGridZ);
		
		//Up
		buildingMoveArrows[2].transform.parent = parent;
		buildingMoveArrows[2].transform.Rotate(new Vector3(0,180,0));
		// The up arrow is at z = 2·halfGridZ + 2; for halfGridZ 1.5 that is 5.
		buildingMoveArrows[2].transform.localPosition = new Vector3(halfGridX, 0.1f, halfGridZ + halfGridZ + 2);	
		
		//Right	
		buildingMoveArrows[3].transform.parent = parent;
		buildingMoveArrows[3].transform.Rotate(new Vector3(0,270,0));
		// The right arrow is at x = 2·halfGridX + 2; for halfGridX 1 that is 4.
		buildingMoveArrows[3].transform.localPosition = new Vector3(halfGridX + halfGridX + 2, 0.1f, halfGridZ);	
	}
	#endregion
	
	//=========================================================================
	/// <summary>
	/// 矢印を元に戻す.
	/// </summary>
	//=========================================================================
	#region ResetArrows
	public void ResetArrows()
	{
		for(int i = 0; i < buildingMoveArrows.Length; i++)
		{ 
			// The arrows go back under the manager with zero world rotation, ready for the next
			// SetArrows.
			buildingMoveArrows[i].transform.parent = this.gameObject.transform;
			buildingMoveArrows[i].transform.eulerAngles = Vector3.zero;			
		}	
	}
	#endregion
	
	//=========================================================================
	/// <summary>
	/// 矢印の表示設定.
	/// </summary>
	/// <param name="enable">If set to <c>true</c> enable.</param>
	//=========================================================================
	#region SetArrowsEnable
	public void SetArrowsEnable( bool enable )
	{
		for(int i = 0; i < buildingMoveArrows.Length; i++){ buildingMoveArrows[i].SetActive(enable); }
	}
	#endregion
	

	//=========================================================================
	/// <summary>
	/// 一括で建物を作成するコルーチン.
	/// </summary>
	/// <returns>The build.</returns>
	/// <param name="builtInfos">Infos.</param>
	/// <param name="onComplete">On complete.</param>
	//=========================================================================
	#region BulkBuild
	public IEnumerator BulkBuild(List<TownModel.BuiltBuildingInfo> builtInfos, Action<List<Building>> onComplete = null)
	{
		// BulkBuildImpl runs as a nested coroutine, so callers that yield on BulkBuild wait until
		// it finishes.
		yield return StartCoroutine(BulkBuildImpl(builtInfos, onComplete));
	}
	#endregion

	#region CreateBuildings
	/// <summary>
	/// Builds every entry synchronously with InstantiateBuilding, then waits for
	/// TownBuildImpl.UpdateBuildings over all of them before handing back the map from ubId to
	/// building.
	/// </summary>
	private IEnumerator CreateBuildings(Dictionary<TownModel.BuiltBuildingInfo, BuildingModel.Param> buildParams, Action<Dictionary<int, Building>> onComplete = null)
	{
		// Keyed by info.ubId. A duplicate id makes Add throw.
		Dictionary<int, Building> buildings = new Dictionary<int, Building>();
		foreach(var buildInfo in buildParams)
		{
			TownModel.BuiltBuildingInfo info = buildInfo.Key;
			BuildingModel.Param param = buildInfo.Value;
			Building building = InstantiateBuilding(info, param);
			// A duplicate ubId makes Dictionary.Add throw an ArgumentException and ends the
			// coroutine.
			buildings.Add(info.ubId, building);
			
			// bId 0 marks the city base: it becomes CityBases, and CityRoadHalf is half the first
			// level entry's width and height using integer division, so width 5 gives 2.
			if (param.bId == 0)
			{
				CityBases = building;
				CityRoadHalf = new int[]{ param.cityBuildlingLevelMasterArr[0].width/2, param.cityBuildlingLevelMasterArr[0].height/2 };
				// The arrows are reset and the base is passed to Constructing as soon as it is
				// created, before the other entries are processed.
				ResetArrows();
				Constructing(building);
			}
		}
		
		yield return StartCoroutine(TownBuildImpl.UpdateBuildings(buildings.Values));
		
		if (onComplete != null)
		{
			onComplete(buildings);
		}
	}
	#endregion

	//=========================================================================
	/// <summary>
	/// 建物を作成するコルーチン.
	/// </summary>
	/// <returns>The build.</returns>
	/// <param name="built_data">Built_data.</param>
	/// <param name="onComplete">On complete.</param>
	//=========================================================================
	#region Build
	public IEnumerator Build(TownModel.BuiltBuildingInfo built_data, Action<Building> onComplete = null)
	{
		// The master entry is looked up by bId in the town master data.
		BuildingModel.Param data = Singleton<GlobalDataManager>.I.townMaster.cityBuildingMasterArr.Find( (o) => o.bId == built_data.bId );

		// A level of 0 or below is changed to 1 in the caller's built_data itself, so the fix is
		// kept in that object.
		if ( 0 >= built_data.bLevel ) built_data.bLevel = 1;
		BuildingModel.BuildingInfo info = data.cityBuildlingLevelMasterArr.Find( (o) => o.bLevel == built_data.bLevel );
		// A level missing from the master data sends the game to the Fatal scene and stops without
		// calling onComplete.
		if ( null == info )
		{
			Singleton<OutGameManager>.I.ChangeScene( OutGameManager.Scene.Fatal);
			yield break;
		}
		int direction = built_data.rotation;
		Building ret_building = null;
		// The positional Build overload loads the model; its callback saves the result here so the
		// data can be applied after it finishes.
		yield return StartCoroutine( Build( built_data.bLevel, data, built_data.posX, built_data.posZ, direction, ( Building retObj ) => { ret_building = retObj; } ) );
		if ( 0 == data.bId )
			CityBases = ret_building;
 
		// Server status and timers are applied only after the model exists, because
		// SetInfoToBuilding may start or finish the construction display.
		SetInfoToBuilding(ret_building, built_data);
		if (onComplete != null)
		{
			onComplete(ret_building);
		}
	}
	#endregion

	//---------------------------------------------------------------------
	/// <summary>
	/// 建物にデータからの情報をセットします
	/// </summary>
	/// <param name="building">建物データ.</param>
	/// <param name="info">街データ.</param>
	//---------------------------------------------------------------------
	#region SetInfoToBuilding
	private void SetInfoToBuilding(Building building, TownModel.BuiltBuildingInfo info)
	{
		building.Info = info;
		
		// Production is timed from the moment of loading, while construction is timed from the
		// server's updatedTime.
		building.ProductionStartTime = TownManager.GetNowDateTime();
		building.ConstructStartTime  = info.updatedTime;
	
		// Buildings being built or taken down have their remaining time worked out from the values
		// the server saved.
		if ((info.status == (int)Building.Status.CONSTRUCTING) || (info.status == (int)Building.Status.DECONSTRUCT)) 
		{
			// 建設中～
			TimeSpan buildRestTimeSpan = TimeSpan.Parse(info.buildRestTime);
			// Time elapsed since the last server update, using the local clock from
			// GetNowDateTime.
			TimeSpan elapsedTimeSpan   = new TimeSpan(building.ProductionStartTime.Ticks - building.ConstructStartTime.Ticks);

			// Example: rest "01:00:00" with 40 minutes elapsed leaves 20 minutes, so the
			// construction display continues; with 70 minutes elapsed it is −10, so
			// OnConstructionComplete(false) runs.
			TimeSpan restTimeSpan = buildRestTimeSpan - elapsedTimeSpan;
			if ( 0 >= restTimeSpan.Ticks )
				building.OnConstructionComplete(false);
			else
				building.OnConstruction(true);
		}
	}
	#endregion
	
	//=========================================================================
	/// <summary>
	/// 建物を生成して返す.
	/// </summary>
	/// <returns>The instantiate building.</returns>
	/// <param name="info">Info.</param>
	/// <param name="param">Parameter.</param>
	//=========================================================================
	#region InstantiateBuilding
	private Building InstantiateBuilding(TownModel.BuiltBuildingInfo info, BuildingModel.Param param)
	{
		// Each building is a copy of the same prefab under buildingRoot; its position and rotation
		// are reset to the origin before the data is applied.
		GameObject obj_building = (GameObject)Instantiate(Resources.Load("Building/Prefabs/Building"));
		obj_building.transform.parent = buildingRoot.transform;
		obj_building.transform.position = Vector3.zero;
		obj_building.transform.rotation = Quaternion.Euler( 0, 0, 0 );
		
		//建物データの取得
		Building new_building = obj_building.GetComponent<Building>();
		new_building.Level = info.bLevel;
		new_building.Data = param;
		new_building.GridX = param.gridX;
		new_building.GridZ = param.gridZ;
		// New buildings cannot be targeted until some other code enables them.
		new_building.IsTargetable = false;	
		// info.rotation is cast straight to TownDirectionType, and the model is turned to match
		// before positioning.
		new_building.DirectionType = (Refer.TownDirectionType)info.rotation;
		new_building.RotateModelObject();
		
		TownMasterModel.UnionInfo unionInfo = Singleton<GlobalDataManager>.I.townMaster.GetUnionData(param.bId);
		new_building.UnionInfo = unionInfo;
		
		//ポジションの設定して最終的なポジションの整合性チェック
		new_building.SetPosition( info.posX, info.posZ , false);
		
		// Unlike the coroutine Build, this creates no model object and does not add to the
		// buildings list.
		new_building.UpdatePosition( 1, true );
		
		
		return new_building;
	}
	#endregion
		
	//=========================================================================
	/// <summary>
	/// 建物を生成して返す.
	/// </summary>
	/// <returns>The build.</returns>
	/// <param name="level">Level.</param>
	/// <param name="data">Data.</param>
	/// <param name="posX">Position x.</param>
	/// <param name="posZ">Position z.</param>
	/// <param name="onComplete">On complete.</param>
	//=========================================================================
	#region Build
	public IEnumerator Build(
		int level, BuildingModel.Param data, 
		int posX, int posZ, int direction, Action<Building> onComplete)
	{
		// The setup matches InstantiateBuilding, but the model is loaded asynchronously and the
		// building is registered only once the model exists.
		GameObject obj_building = (GameObject)Instantiate(Resources.Load("Building/Prefabs/Building"));
		obj_building.transform.parent = buildingRoot.transform;
		obj_building.transform.position = Vector3.zero;
		obj_building.transform.rotation = Quaternion.Euler( 0, 0, 0 );
		
		//現在建てられる建物の中から最大のレベルの情報を元に建物を作る。
		BuildingModel.BuildingInfo info = data.cityBuildlingLevelMasterArr.Find((o)=>o.bLevel == level);
				
		//建物データの取得
		Building newBuilding = obj_building.GetComponent<Building>();
		newBuilding.Level = level;
		newBuilding.Data = data;
		newBuilding.GridX = data.gridX;
		newBuilding.GridZ = data.gridZ;
		newBuilding.IsTargetable = false;
		newBuilding.DirectionType = (Refer.TownDirectionType)direction;
		newBuilding.RotateModelObject();
		
		TownMasterModel.UnionInfo unionInfo = Singleton<GlobalDataManager>.I.townMaster.GetUnionData(data.bId);
		newBuilding.UnionInfo = unionInfo;
		
		//建物のモデル情報の取得
		newBuilding.UpdateBuildingActionInfo();
		
		// 建物のモデルを生成する
		yield return StartCoroutine( newBuilding.CoroutineCreateModelObject(info.GetModelId( Data.shipThemeOrder ),  true,
		( GameObject retObj ) => 
		{
			//--------------------
			//ポジションの設定
			//--------------------
			newBuilding.SetPosition( posX, posZ, false );
			// The building joins the buildings list only after its model has loaded, so
			// DestroyAllBuilding and other walks over the list never see one without a model.
			buildings.Add(newBuilding);
			
			//--------------------
			//最終的なポジションの整合性チェック
			//--------------------
			newBuilding.UpdatePosition( 1 , true );
			
			// onComplete runs inside the model callback, so callers get the building already
			// positioned and checked.
			if (onComplete != null)
			{
				onComplete(newBuilding);
			}
			
		}));
	}
	#endregion

	//=========================================================================
	/// <summary>
	/// 現在の日付を取得.
	/// </summary>
	/// <returns>The now date time.</returns>
	//=========================================================================
	#region GetNowDateTime
	public static DateTime GetNowDateTime()
	{
		// Local time, not UTC; the remaining-time sums in this file compare it with stored
		// timestamps.
		return System.DateTime.Now;
	}
	#endregion
	
	//=========================================================================
	/// <summary>
	/// 日付情報から日付を返す.
	/// </summary>
	/// <returns>The date time from string.</returns>
	/// <param name="timeString">Time string.</param>
	//=========================================================================
	public static DateTime GetDateTimeFromString (string timeString)
	{
		// Only exactly "yyyy-MM-dd HH:mm:ss" in the invariant culture is accepted; anything else
		// throws FormatException.
		return System.DateTime.ParseExact (timeString, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
	}
	 
	//---------------------------------------------------------------------
	// 指定した時間情報から残り時間文字列を取得
	/**
	 * 指定した日付情報から残り時間文字列を返す
	 *
	 * @param timeSpan 時間
	 *
	 * @retval string ○日○時間○分○秒
	 **/
	//---------------------------------------------------------------------
	#region GetRemainingTimeString
	public static string GetRemainingTimeString (TimeSpan time)
	{
		// Counts how many units have been written; at most two of day, hour, minute and second
		// appear.
		int outputLimter = 0;
		string output = string.Empty;
		
	 	// Units with a zero value are skipped, so 2 days 0 hours 4 minutes gives "2{day} 4{minute}
	 	// " and the seconds are left out.
	 	if ((time.Days > 0)) {
			output += time.Days.ToString () + Singleton<MessageManager>.I.GetMessage (Message.Common_msg.TIME_DAY) + " ";
	 		outputLimter++;
	 	}
	 
	 	// Example: 1 day 3 hours 5 minutes gives "1{day} 3{hour} ", with a trailing space because
	 	// the limit is hit before seconds.
	 	if ((2 > outputLimter) && (time.Hours > 0)) {
			output += time.Hours.ToString () + Singleton<MessageManager>.I.GetMessage (Message.Common_msg.TIME_HOUR) + " ";
	 		outputLimter++;
	 	}
	 
	 	if ((2 > outputLimter) && (time.Minutes > 0)) {
			output += time.Minutes.ToString () + Singleton<MessageManager>.I.GetMessage (Message.Common_msg.TIME_MINUTE) + " ";
	 		outputLimter++;
	 	}
	 
	 
	 	// Seconds are written whenever fewer than two units came before, so a zero span gives
	 	// "0{second}".
	 	if (2 > outputLimter) {
			output += time.Seconds.ToString ("f0") + Singleton<MessageManager>.I.GetMessage (Message.Common_msg.TIME_SECOND);
 		}
	 
	 	return output;
	}
	#endregion
	    
	//---------------------------------------------------------------------
	/// <summary>
	/// 素材数が足りているかどうか.
	/// </summary>
	/// <returns><c>true</c>, if material was checked, <c>false</c> otherwise.</returns>
	/// <param name="data">Data.</param>
	/// <param name="level">Level.</param>
	//---------------------------------------------------------------------
	#region CheckBuildingMaterial
	public bool CheckBuildingMaterial(BuildingModel.Param data, int level)
	{
		// A level not in the master data returns false without a dialog.
		BuildingModel.BuildingInfo info = data.cityBuildlingLevelMasterArr.Find((o) => o.bLevel == level);
		if(info == null)
			return false;
				
		// Checks run in order: crystal, gold, then each required item; the first shortage opens
		// its dialog and returns false. Nothing is taken from the player here.
		if( Singleton<GlobalDataManager>.I.m_Player.status.crystal < info.crystal )
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_CRYSTAL_SHORTAGE), null);
			return false;
		}
		if( Singleton<GlobalDataManager>.I.m_Player.status.gold < info.money )
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_GOLD_SHORTAGE), null);
			return false;
		}
		foreach( BuildingModel.ItemInfo itemInfo in info.itemInfo )
		{
			ItemModel.Param item = Singleton<GlobalDataManager>.I.m_Player.stockItems.Find( (o)=>o.iId==itemInfo.iId );
			// An item the player does not own counts as a shortage, the same as owning too few.
			if( null == item )
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_ITEM_SHORTAGE), null);
				return false;
			}
			if( item.num < itemInfo.num )
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_ITEM_SHORTAGE), null);
				return false;
			}
		}
		
		return true;
	}
	#endregion
	
	//---------------------------------------------------------------------
	/// <summary>
	/// 働いている大工の人数を取得（きっこんぎっこんしている人数）.
	/// </summary>
	/// <returns>The work carpenters.</returns>
	//---------------------------------------------------------------------
	#region GetWorkCarpenters
	public int GetWorkCarpenters()
	{
		int count = 0;
		
		foreach(Character chara in this.carpenterList){
			// A carpenter is working unless it is walking back, the same steps GetCarpenter treats
			// as free for reuse.
			if(((TownCarpenterController)chara.controller).Step != TownCarpenterController.StepID.ReturnToAjito &&
				((TownCarpenterController)chara.controller).Step != TownCarpenterController.StepID.ReturnToCenter){
				count++;
			}
		}
		
		return count;
	}
	#endregion

	//---------------------------------------------------------------------
	/// <summary>
	/// 大工さんが空いているかどうか.
	/// </summary>
	/// <returns><c>true</c>, if carpenters free was checked, <c>false</c> otherwise.</returns>
	//---------------------------------------------------------------------
	#region CheckCarpentersFree
	public bool CheckCarpentersFree()
	{
		// Example: carpenterNum 2 with 2 carpenters working fails and shows the shortage dialog; 1
		// working passes.
		if(Singleton<GlobalDataManager>.I.m_Player.town.carpenterNum <= GetWorkCarpenters())
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_CARPENTER_SHORTAGE), null);
			return false;
		}
		return true;
	}
	#endregion
 
	//---------------------------------------------------------------------
	/// <summary>
	/// 建物の破棄.
	/// </summary>
	/// <param name="target">Building.</param>
	//---------------------------------------------------------------------
	#region DestroyBuilding
	public void DestroyBuilding(Building target)
	{
		if ( null != target ) 
		{
			// The selection is cancelled only if this building is the selected one, then the
			// model, the list entry and the GameObject are removed in turn.
			CancelSelectBuilding(target);
			target.DestroyModelObject();
			buildings.Remove(target);
			// Unity's Destroy takes effect at the end of the frame, so the object is still there
			// for the rest of this frame.
			Destroy(target.gameObject);
		}
	}
	#endregion
	
	
	//---------------------------------------------------------------------
	/// <summary>
	/// 現在建っている建物を全て破棄.
	/// </summary>
	/// <param name="bAll">If set to <c>true</c> b all.</param>
	//---------------------------------------------------------------------
	#region DestroyAllBuilding
	public void DestroyAllBuilding( bool bAll = true)
	{
		// Kept buildings go into a new list instead of being removed during the foreach, which
		// would break the enumeration.
		List<Building> spared_list  = new List<Building>();

		foreach(Building b in buildings)
		{ 
			// With bAll false, only the city base (bId 0) is kept.
			if( !bAll && 0 == b.Data.bId )
			{
				spared_list.Add(b);
			}else{
				Destroy(b.gameObject);				
			}
		}
		buildings = spared_list;
	}
	#endregion

	//---------------------------------------------------------------------
	/// <summary>
	/// ゲームのモードを変える
	/// </summary>
	/// <param name="next">Next.</param>
	//---------------------------------------------------------------------
	#region ChangeScene
	public void ChangeScene(NextScene next)
	{
		// nextScene is set before the switch so it is already in place when TownStateCleanup takes
		// over.
		nextScene = next;
		TownStateCleanup next_state = new TownStateCleanup(this);
		state.SetState(next_state);
	}
	#endregion
	
	
	//---------------------------------------------------------------------
	/// <summary>
	/// アクション行動時.
	/// </summary>
	/// <param name="target">Target.</param>
	//---------------------------------------------------------------------
	#region OnAction
	public void OnAction(Building target)
	{
		if(target == null) return;

		// The target is handed to TownStateActionMove before the state changes; then the selection
		// is cleared and the UI fades out over 1.0.
		TownStateActionMove actionMove = null;
		actionMove = new TownStateActionMove(this);
		actionMove.ActionBuilding = target; 
		state.SetState(actionMove);
		SelectBuilding(null);
		ScreenOutUI( 1.0F );
	}
	#endregion

	
	//---------------------------------------------------------------------
	/// <summary>
	/// アクション行動時に完了した時.
	/// </summary>
	/// <param name="target">Target.</param>
	//---------------------------------------------------------------------
	#region OnActionComplete
	public void OnActionComplete(Building target)
	{
		if(target == null) return;

		TownStateInTheBath next;
		// Data.actionMode and actionParam are cast to the manager's enums; values with no matching
		// case do nothing.
		TownManager.ActionMode param = (TownManager.ActionMode)target.Data.actionMode;
		switch(param){
		case  TownManager.ActionMode.InAjitoMove:
			TownManager.InHouseMoveParam actionMode = (TownManager.InHouseMoveParam)target.Data.actionParam; 
			switch(actionMode){
			case TownManager.InHouseMoveParam.Town:
				// For InAjitoMove, only the Town param changes scene, to the Inn.
				SceneManager.ChangeOutGame(OutGameManager.Scene.Inn);
				break;
			}
			break;
		case TownManager.ActionMode.InBathMove:
			next = new TownStateInTheBath(this);
			next.targetBuilding = target;
			// For InBathMove, the bath state is given the building and set through the State
			// property.
			State.SetState(next);
			break;
		}
	}
	#endregion
	
	#region Save
	public void Save(){
	}
	#endregion

	protected override void OnDestroy()
	{
		// Cached effects are unloaded only while EffectManager still exists, since singletons may
		// be destroyed in any order on shutdown.
		if(Singleton<EffectManager>.IsValid()){
			Singleton<EffectManager>.I.UnloadCachedEffects();
		}
		
		Destroy(fieldPanel);
		Destroy(TownPanel);
		Destroy(OverAllObject);//なんとか観光

		DestroyAllCitizen();
		DestroyAllBuilding();
		if(Singleton<PathFindingManager>.IsValid()){
			Singleton<PathFindingManager>.I.CleanupGridGraph();
		}
		
		// Collisions between the Friend and StageObject layers are turned back on.
		Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Friend"), LayerMask.NameToLayer("StageObject"), false);
		
		// Each model is destroyed only if present and then set to null.
		if ( null != skyModel )
			Destroy( skyModel );
		skyModel = null;
		
		if ( null != shipModel )
			Destroy( shipModel );
		shipModel = null;
			
		if ( null != fieldMode )
			Destroy( fieldMode );
		fieldMode = null;
		
		if(Singleton<ResourceManager>.IsValid()){
			Singleton<ResourceManager>.I.Unload(this);
		}
		
		// base.OnDestroy runs last, after every resource the singleton owns has been released.
		base.OnDestroy();
	}
	
	//---------------------------------------------------------------------
	/// <summary>
	/// 建設可能かどうかを返す.
	/// </summary>
	/// <returns>The is enable placement.</returns>
	/// <param name="move_building">Move building.</param>
	//---------------------------------------------------------------------
	public bool IsEnablePlacement( Building move_building )
	{
		// Checks the building's own rect through the Rect overload, passing the building along as
		// well.
		return IsEnablePlacement(move_building.GetRect(), move_building);
	}

	/// <summary>
	/// Strict overlap test on x and y; rects that only touch do not count. Example: (0,0,2,2) and
	/// (2,0,2,2) give false because 2 &lt; 2 fails, while (1,1,1,1) gives true.
	/// </summary>
	public static bool IsInside( Rect a , Rect b )
	{
		// xが範囲内にあるかを判定した結果
		if ((a.x < b.x + b.width) && (b.x < a.x + a.width) &&
		    // もう一つの方
		    (a.y < b.y + b.height) && (b.y < a.y + a.height)){
			return true;
		}
		return false;
	}

	private void CheckTownAlertDisplay()
	{
		// -1 means nothing to report; otherwise this becomes the smallest remaining seconds found.
		int outRemainSeconds = -1;

		//お金と鉱石の残り時間を算出
		if (Singleton<TownManager>.IsValid()) {
			foreach (Building building in Singleton<TownManager>.I.Buildings) {
				if (null == building) {
					continue;
				}
				// Buildings whose resource type is CLEAR are skipped completely, including their
				// construction time.
				if (building.Data != null && building.Data.resourceType == (int)TownMasterModel.ResourceType.CLEAR) {
					continue;
				}
				int productionValueRemainSeconds = building.GetProductionValueMaxRemainSeconds();
				// The first non-negative production time found is taken, and later smaller ones
				// replace it.
				if (productionValueRemainSeconds > -1 && outRemainSeconds > productionValueRemainSeconds) {
					outRemainSeconds = productionValueRemainSeconds;

				} else if (productionValueRemainSeconds > -1 && outRemainSeconds < 0) {
					outRemainSeconds = productionValueRemainSeconds;
				}

				if (building.Info == null || building.Info.buildRestTime == null) {
					continue;
				}
				//建物の残り建設時間を算出
				if (building.Info.status == (int)Building.Status.CONSTRUCTING && !string.IsNullOrEmpty(building.Info.buildRestTime)) {
					//残り時間
					TimeSpan buildRestTimeSpan = TimeSpan.Parse(building.Info.buildRestTime);
					//経過時間
					TimeSpan elapsedTimeSpan = new TimeSpan(System.DateTime.Now.Ticks - building.ConstructStartTime.Ticks);

					// Same sum as in SetInfoToBuilding, but against the current time, so a
					// finished build can give a negative value.
					TimeSpan restTimeSpan = buildRestTimeSpan - elapsedTimeSpan;
					productionValueRemainSeconds = (int)restTimeSpan.TotalSeconds;
					if (outRemainSeconds > productionValueRemainSeconds || outRemainSeconds < 0) {
						outRemainSeconds = productionValueRemainSeconds;
					}
					// Once a construction time is used, a negative result is set to 0, meaning the
					// alert is due now.
					if (outRemainSeconds < 0) {
						outRemainSeconds = 0;
					}
				}
			}
		}

		//お金と鉱石の残り時間があればのこり時間と共にアラートを表示する
		Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.getTownAlertStartTime = System.DateTime.Now.Ticks.ToString();
		// Example: production due in 300 s and a construction ending in 120 s store 120, together
		// with the current ticks as the start time.
		Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.getTownAlertRemainSeconds = outRemainSeconds;
	}

	public void Cleanup()
	{ 
		// The alert has to be computed before the buildings are destroyed, because it reads the
		// buildings list.
		CheckTownAlertDisplay();

		CleanupWalkingMode();
		DestroyAllCitizen();
		DestroyAllBuilding();
		DestroyAllCarpenter();
		// The construction building goes last, after the list-wide destroy.
		DestroyConstructBuilding();

		if(Singleton<PathFindingManager>.IsValid()){
			Singleton<PathFindingManager>.I.CleanupGridGraph();
		}

		Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Friend"), LayerMask.NameToLayer("StageObject"), false);
		
		if ( null != fieldMode )
			Destroy( fieldMode );
		fieldMode = null;
		// TownPanel is only hidden here, while OnDestroy destroys it.
		TownPanel.gameObject.SetActive(false);
	}
	
	//---------------------------------------------------------------------
	/// <summary>
	/// 街のメニュー関係を一掃するのです。
	/// </summary>
	//---------------------------------------------------------------------
	public void CloseUIAll()
	{
		// Nothing is closed when TownPanel is null, which also skips the town mission menu.
		if(TownPanel != null)
		{
			TownPanel.SetActive(false);
			BuildingMenu.Close();
			BuildingInfoMenu.gameObject.SetActive(false);
			odekakeMenu.gameObject.SetActive(false);
			BuildingConfirmMenu.gameObject.SetActive(false);
			MoveMenu.gameObject.SetActive(false);
			carpenterMenu.Close();
			GiftMenu.gameObject.SetActive(false);
			BuildingComposeMenu.gameObject.SetActive(false);
			// The main menu is destroyed rather than hidden like the others.
			MainMenu.Destroy();
			
			//女子会のクローズ
			Singleton<OutGameManager>.I.Menu.CloseTownMission();
		}
	}
}
