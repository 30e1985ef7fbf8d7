/*
 * Keeps the town scene in step with server results and runs several town presentations.
 * UpdateBuildings and the compose coroutine write to the player's town data in GlobalDataManager
 * and to this manager's buildings list. The compose coroutine removes consumed buildings, moves
 * their counts into the material list, trims the keep list, merges items and builds new buildings,
 * then refreshes town info and rescans pathfinding. It waits for any construction completion or
 * rank-up to finish, then runs between ScreenOutUI/SetRegulateCamera(true)/InRegulateUI and their
 * reverse calls. Other members load the town UI prefab, preload town effects, recolour scene
 * materials, play jukebox music on a tap and switch to the explore-move state.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


public partial class TownManager : Singleton<TownManager>
{
	public class RequestObjectDelete
	{
		public static string path = "ajax/city/delete";
		public int id;
	}


	/// <summary>
	/// 建物リスト変更たしかめよう
	/// </summary>
	public void UpdateBuildings()
	{
		// Each building record in the player's town data is matched to a live Building by ubId. A
		// match gets the fresh record and has its construction start time reset to now. Records
		// with no live Building are skipped, and nothing is added or removed here.
		foreach (var city in Singleton<GlobalDataManager>.I.m_Player.town.userCityBuildingArr)
		{
			var exist_building = buildings.Find(o=>o.Info.ubId == city.ubId);

			if(exist_building != null)
			{
				exist_building.Info = city;
				exist_building.ConstructStartTime = GetNowDateTime();
			}
		}
	}


	



	/// <summary>
	/// ロード時に施設でつかうエフェクト先行読込んで演出がまつく。
	/// </summary>
	private IEnumerator PreLoadEffectForSD()
	{
		// Without asset bundles the coroutine ends at once, so neither the preload nor the GC call
		// runs.
		if(!NetworkManager.UseAssetBundle)
		{
			yield break;
		}
		
		var effectIds = new List<int>();
		EffectManager.PriorEffectTable priorEffectTable = new EffectManager.PriorEffectTable();
		
		// Only the ef_Town ids of a new PriorEffectTable are requested.
		for(int i=0;i<priorEffectTable.ef_Town.Length;i++)
		{
			effectIds.Add(priorEffectTable.ef_Town[i]);
		}
		
		
		// The completion callback clears isExec, and the loop checks it once per end of frame, so
		// the coroutine resumes only after PreLoadEffectForNeed reports completion.
		bool isExec = true;
		Singleton<EffectManager>.I.PreLoadEffectForNeed(effectIds,()=>{isExec = false;});
		while(isExec)
		{
			yield return new WaitForEndOfFrame();
		}
		
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		
		Util.GCCollect();
	}
	

	private void ResumeTownPanel()
	{
		// On HD builds nothing is created or destroyed here, so the menu fields keep whatever they
		// held.
		if (GAME_GLOBAL.IsHD()) return;

        TownPanel = Instantiate(Resources.Load("UI/Prefabs/Town/UI_TownPanel")) as GameObject;
        TownPanel.transform.parent = Singleton<UIManager>.I.UIParent.transform;
        TownPanel.transform.localScale = Vector3.one;
        TownPanel.transform.localPosition = Vector3.zero;
        
		// Each menu is found by child name; if a child is missing, FindChild returns null and the
		// .gameObject access throws a NullReferenceException.
		MainMenu = TownPanel.transform.FindChild("MainMenu").gameObject.GetComponent<TownMainMenu>();
		BuildingMenu = TownPanel.transform.FindChild("BuildingMenu").gameObject.GetComponent<BuildingMenu>();
		BuildingInfoMenu = TownPanel.transform.FindChild("BuildingInfo").gameObject.GetComponent<BuildingInfoMenu>();
		odekakeMenu = TownPanel.transform.FindChild("OdekakeMenu").gameObject.GetComponent<OdekakeMenu>();
		BuildingConfirmMenu = TownPanel.transform.FindChild("UI_BuildingConfirm").gameObject.GetComponent<UI_BuildingConfirm>();
		BuildingConfirmMenu.panel = TownPanel.GetComponent<UIPanel>();
		MoveMenu = TownPanel.transform.FindChild("BuildingMoveMenu").gameObject.GetComponent<BuildingMoveMenu>();
		carpenterMenu = TownPanel.transform.FindChild("UI_CarpenterMenu").gameObject.GetComponent<CarpenterMenu>();
		GiftMenu = TownPanel.transform.FindChild("UI_GiftMenu").gameObject.GetComponent<UI_GiftMenu>();
		regionUpgradeMenu = TownPanel.transform.FindChild("UI_RegionUpgrade").gameObject.GetComponent<UI_RegionUpgrade>();
    }

	private void CleanUpTownPanel()
	{
		if (GAME_GLOBAL.IsHD()) return;
		// Only TownPanel is cleared; the menu fields still point at components of the destroyed
		// panel.
		Destroy(TownPanel);
		TownPanel = null;
	}



	//あるキング施設きたしゅうとうよう
	private void WalkingBuildingAction(Vector2 screen_pos)
	{
		// The hit test has two stages. First a ray against StageObject-layer colliders takes the
		// Building among the collider's parents. If none is found, a ray against the Stage-layer
		// ground looks for a building covering a 1×1 rect at that point: a ground hit at (12.3, 0,
		// 7.8) checks Rect(12.3, 7.8, 1, 1).
		Building hit = null;

		RaycastHit hitInfo;
		if (Singleton<CameraManager>.I.GetHitInfoAtRayCastfromScreen(screen_pos, out hitInfo, (1 << LayerMask.NameToLayer("StageObject"))))
		{
			hit = hitInfo.collider.GetComponentInParent<Building>();
		}

		if (hit == null)
		{
			Vector3 worldPos = Vector3.zero;
			if (Singleton<CameraManager>.I.Get3DHitPositionAtRayCastfromScreen(screen_pos, ref worldPos, (1 << LayerMask.NameToLayer("Stage"))))
			{
				hit = GetInsideBuilding(new Rect(worldPos.x, worldPos.z, 1, 1));
			}
		}

		if (hit != null)
		{
			// Each category case starts JukeBoxRoutine by its string name, a form that
			// StopCoroutine(string) can stop.
			switch (hit.Data.category)
			{
			case BuildingModel.Category.BATH:
				StartCoroutine("JukeBoxRoutine");
				break;
			case BuildingModel.Category.RESTAURANT:
				StartCoroutine("JukeBoxRoutine");
				break;
			default:
				StartCoroutine("JukeBoxRoutine");
				break;
			}
		}
	}

	/// <summary>
	/// ジュークボックスてにウォーク
	/// </summary>
	private IEnumerator JukeBoxRoutine()
	{
		//もしかぶっているなら処理しない
		if( isRunningJukeBox ) yield break;

		// The flag blocks overlapping runs and is cleared both on the empty-playlist exit and
		// after playback starts.
		isRunningJukeBox = true;

		//じぶんきゃら
		TownUserController controller = (TownUserController)Singleton<CharacterManager>.I.myChara.controller;
		// The controller must be a TownUserController or the cast throws. The emotion plays before
		// the playlist check, so the motion happens even when no BGM follows.
		Player p = controller.owner as Player;


		//モーション
		CharacterStateAction seqcnc = p.PlayEmotion(Refer.EmotionType.Banzai, true);

		SoundManager.BGM bgm = GetNextBGM();

		//プレイリストにかけんかっただめかえし
		if( bgm == SoundManager.BGM.None ) { isRunningJukeBox = false; yield break; }

		//ほかのBGMとめる

		Singleton<SoundManager>.I.StopBGM(1f);
		
		//0.5びょうまつ
		yield return new WaitForSeconds(0.5f);

		//ほるそう
		Singleton<SoundManager>.I.Play(bgm, true);

		//フラグリセット
		isRunningJukeBox = false;
	}

	/// <summary>
	/// プレイリストからほるインデックス
	/// </summary>
	private SoundManager.BGM GetNextBGM()
	{
		// The index advances and wraps. With three entries and index 2 it becomes 3, wraps to 0
		// and returns bgmList[0]. An empty list returns None and leaves the index unchanged.
		if( bgmList.Count == 0 ) return SoundManager.BGM.None;

		currentBGMIndex++;

		if( currentBGMIndex >= bgmList.Count )
		{
			currentBGMIndex = 0;
		}

		return bgmList[currentBGMIndex];
	}

	/// <summary>
	/// マテリアル色変更いらい
	/// </summary>
	private void ChangeColor()
	{
		// The ship uses colors[2], the field colors[3] and the sky colors[1], so nightColor needs
		// at least four entries. Shaders are matched by substring in branch order, the first match
		// wins, and unmatched materials keep their shader. Reading m.materials gives each renderer
		// its own material instances.
		Color[] colors = nightColor;

		Renderer[] shipRenders = shipModel.GetComponentsInChildren<Renderer>(true);

		foreach (Renderer m in shipRenders )
		{
			for (var i = 0 ; i < m.materials.Length; i++)
			{	
				//ライトマップつないでフラグメントを適応するか
				if (m.materials[i].shader.name.Contains("Mobile/Unlit (Supports Lightmap)"))
				{	
					m.materials[i].shader = Shader.Find("Custom/Town/Unlit (Supports Lightmap)");
					m.materials[i].SetColor("_Color", colors[2]);
				}
				else if (m.materials[i].shader.name.Contains("Unlit/Transparent"))
				{	
					m.materials[i].shader = Shader.Find("Custom/Town/Transparent Color");
					m.materials[i].SetColor("_Color", colors[2]);
				}
				else if (m.materials[i].shader.name.Contains("Custom/Stage/Object/Cut"))
				{	
					m.materials[i].shader = Shader.Find("Custom/Town/Object/Cut");
					m.materials[i].SetColor("_Color", colors[2]);
				}
			}
		}
		
		// The field set has no Cut case.
		Renderer[] fieldmodeRenders = fieldMode.GetComponentsInChildren<Renderer>(true);
		
		foreach (Renderer m in fieldmodeRenders )
		{
			for (var i = 0 ; i < m.materials.Length; i++)
			{	
				//ライトマップつないでフラグメントを適応するか
				if (m.materials[i].shader.name.Contains("Mobile/Unlit (Supports Lightmap)"))
				{	
					m.materials[i].shader = Shader.Find("Custom/Town/Unlit (Supports Lightmap)");
					m.materials[i].SetColor("_Color", colors[3]);
				}
				else if (m.materials[i].shader.name.Contains("Unlit/Transparent"))
				{	
					m.materials[i].shader = Shader.Find("Custom/Town/Transparent Color");
					m.materials[i].SetColor("_Color", colors[3]);
				}
			}
		}
		
		// The sky set handles Alpha Blended particles in place of Transparent.
		Renderer[] skyRenders = skyModel.GetComponentsInChildren<Renderer>(true);
		
		foreach (Renderer m in skyRenders )
		{
			for (var i = 0 ; i < m.materials.Length; i++)
			{	
				//ライトマップつないでフラグメントを適応するか
				if (m.materials[i].shader.name.Contains("Mobile/Unlit (Supports Lightmap)"))
				{	
					m.materials[i].shader = Shader.Find("Custom/Town/Unlit (Supports Lightmap)");
					m.materials[i].SetColor("_Color", colors[1]);
				}
				else if (m.materials[i].shader.name.Contains("Mobile/Particles/Alpha Blended"))
				{	
					m.materials[i].shader = Shader.Find("Custom/Town/Alpha Blended");
					m.materials[i].SetColor("_Color", colors[1]);
				}
			}
		}
	}

	/// <summary>
	/// たてものこんぽうしてアクション
	/// </summary>
	public void StartBuildingComposeActing(BuildingComposeModel info)
	{
		// The caller returns at once; the compose sequence runs as a coroutine on this manager.
		StartCoroutine(CoroutineBuildingCompose(info));
	}

	/// <summary>
	/// たてものこんぽうしてアクションこうれん
	/// </summary>
	private IEnumerator CoroutineBuildingCompose( BuildingComposeModel ret )
	{
		// Composing waits until no construction-complete or rank-up presentation is in progress.
		while( IsConstructComplete || IsConstructRankup ){ yield return new WaitForEndOfFrame(); }

		//せんたくだされる前たてものリセットフラグだめかえし
		CancelSelectBuilding();

		//UIフェードのカメラいち搬入
		ScreenOutUI();

		//カメラとカメラきょり１はんうもり３だめかえし
		TownCamera camera = Singleton<CameraManager>.I.root3D.GetComponent<TownCamera>();
		// The camera is reset to the default rotation and distance before it is locked for the
		// presentation.
		camera.SetRotateH(TownCamera.defaultRotationH);
		camera.SetDistance(TownCamera.defaultDistance);

		SetRegulateCamera(true);
		
		//UIを0にして法令気造ビュー正常UI結合
		InRegulateUI();

		//こんぽうもするび出口
		bool bActing = true;
		// The data updates below start only after the upgrade menu's open callback fires.
		regionUpgradeMenu.Open(()=>{bActing = false;});
		while( bActing ){ yield return new WaitForEndOfFrame(); }


		//たてものステータスならとくっとため結合
		Singleton<GlobalDataManager>.I.m_Player.status = ret.result.userStatus;


		//こんぽうするまえまえした建物搬入
		var ubIdList = ret.result.materialIds;

		// For each consumed ubId, a live building adds 1 to the material entry with its bId, or
		// creates an entry with num 1, and is then destroyed. Two consumed buildings with one bId
		// and no entry give num 2. The ubId's record leaves userCityBuildingArr whether or not a
		// live building existed.
		foreach( var ubId in ubIdList )
		{
			var exist_building = buildings.Find(o=>o.Info.ubId == ubId);

			//たてものこわす
			if(exist_building != null)
			{
				//たてものざひょう
				var info = Singleton<GlobalDataManager>.I.m_Player.town.materialList.Find(o=>o.bId == exist_building.Info.bId);

				//あるたてもの介護しているならかずプラスし、すなわち新規搬入する
				if(info != null)
				{
					info.num++;
				}
				else
				{
					//商売たてものインフォ詰替えを足す
					TownModel.MaterialInfo tempInfo = new TownModel.MaterialInfo();
					tempInfo.bId = exist_building.Info.bId;
					tempInfo.num = 1;
					Singleton<GlobalDataManager>.I.m_Player.town.materialList.Add(tempInfo);
				}

				DestroyBuilding(exist_building);
			}

			var builtList = Singleton<GlobalDataManager>.I.m_Player.town.userCityBuildingArr;
			var builtInfo = builtList.Find(o=>o.ubId == ubId);
			if( builtInfo != null )
			{
				Singleton<GlobalDataManager>.I.m_Player.town.userCityBuildingArr.Remove(builtInfo);
			}
		}

		//こんぽうざいりょうしたたてもの
		var matlist = ret.result.subKeepBuildings;

		// Only the first keep entry with a matching bId whose bLevel equals the master's last
		// level is reduced; it is removed at zero or below. Then the material list gains
		// matInfo.num, or matInfo itself is appended. Example: keep 3, matInfo 2 gives keep 1 and
		// materials +2.
		foreach( var matInfo in matlist )
		{
			//たてものキープとうよう
			for( int i = 0; i < Singleton<GlobalDataManager>.I.m_Player.town.keepList.Count; i++ )
			{
				var keepInfo = Singleton<GlobalDataManager>.I.m_Player.town.keepList[i];
				if( matInfo.bId != keepInfo.bId ) continue;

				//取れるたてものの建物リストちいさい物渡しているかきいてみる
				var newBuildParam = Singleton<GlobalDataManager>.I.townMaster.cityBuildingMasterArr.Find(o=>o.bId == matInfo.bId);
				
				if( newBuildParam != null && keepInfo.bLevel == newBuildParam.GetLastBuildingInfo().bLevel )
				{
					keepInfo.num -= matInfo.num;
					if( keepInfo.num <= 0 )
					{
						//さくじょ
						Singleton<GlobalDataManager>.I.m_Player.town.keepList.Remove(keepInfo);
					}
					break;
				}
			}
			
			//たてものざいりょう
			var info = Singleton<GlobalDataManager>.I.m_Player.town.materialList.Find(o=>o.bId == matInfo.bId);
			//あるたてもの介護しているならかずプラスし、すなわち新規搬入する
			if(info != null)
			{
				info.num += matInfo.num;
			}
			else
			{
				//商売たてものインフォへ足す
				Singleton<GlobalDataManager>.I.m_Player.town.materialList.Add(matInfo);
			}
		}

		//アイテムが増えた
		var items = ret.result.afterItems;
		// Server item counts replace local ones instead of adding to them; unknown item ids are
		// appended.
		foreach(var item in items)
		{
			var tempItem = Singleton<GlobalDataManager>.I.m_Player.stockItems.Find(o=>o.iId == item.iId);
			
			if(tempItem == null)
			{
				Singleton<GlobalDataManager>.I.m_Player.stockItems.Add(item);
			}
			else
			{
				tempItem.num = item.num;
			}
		}

		var addBuilding = ret.result.addUserCityBuilding;

		foreach(var info in addBuilding)
		{
			// Each Build runs as its own coroutine and is not awaited, and the record joins
			// userCityBuildingArr only in its callback, so the refresh below can run before those
			// additions.
			StartCoroutine(
				Build
				(
					info,
					(Building building) => 
					{
						Singleton<GlobalDataManager>.I.m_Player.town.userCityBuildingArr.Add(info);
					}
				)
			);
		}

		// Data is reassigned before the tutorial step, the town info refresh and the pathfinding
		// rescan, so all three see the updated town.
		Data = Singleton<GlobalDataManager>.I.m_Player.town;
		Singleton<TownManager>.I.MainMenu.TutorialProc();
		Singleton<TownManager>.I.RefreshTownInfo();
		Singleton<PathFindingManager>.I.Scan();

		//開放演出		
		bActing = true;
		// The UI and camera are restored only after the close callback fires.
		regionUpgradeMenu.CloseNotInformation(()=>{bActing = false;});
		while( bActing ){ yield return new WaitForEndOfFrame(); }

		//UIフェードのカメラいち搬入
		ScreenInUI();

		SetRegulateCamera(false);

		//UIを元に妹型分けびを
		OutRegulateUI();
		
	}


	/// <summary>
	/// 探索入口たてものからの遷移
	/// </summary>
	public void ExploreEntrance(Building target)
	{
		// Non-entrance buildings do nothing. For an entrance, the transition flag is set, the menu
		// closes, the decide SE plays, and the state switches to explore-move with the tapped
		// building before the UI fades out and the tap target clears.
		if(target.IsExploreEntrance())
		{
			isExploreTransition = true;
			
			//メニューだめかえし
			BuildingMenu.Close();
			
			//SE
			Singleton<SoundManager>.I.PlaySE(SoundManager.SE.decide.ToString());
			
			//遷移
			TownStateExploreMove state = null;
			state = new TownStateExploreMove(this);
			state.tapBuilding = target;
			this.state.SetState(state);
			
			//UIフェードのカメラいち搬入
			ScreenOutUI();

			ClearTapTargetBuilding();
		}
	}
}
