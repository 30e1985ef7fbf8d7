/*
 * Drives the town's main menu overlay, with buttons for the brigade panel, going out to a friend's
 * town, the building shop and walking mode, plus a badge counting newly stored buildings. Open and
 * Close reset the overlay and destroy any travel list, talk window or tutorial finger it spawned.
 * ScreenIn and ScreenOut animate the buttons on and off with iTween. Clicking the shop calls
 * ScreenOut, and a false result from the shop runs ScreenIn again. Tutorial talks are chained
 * through completion callbacks, and the tanuki and build talks store save-data keys so they are
 * skipped once seen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TownMainMenu : MonoBehaviour
{
	#region SerializeField
	/// <summary>
	/// Slides from x = 200 to the origin in ScreenIn and back out in ScreenOut, while the other
	/// three buttons scale between zero and one instead.
	/// </summary>
	[SerializeField] private GameObject brigadeObject;
	/// <summary>
	/// ShowShopButton shows this going-out button only when the player's town has a nonzero
	/// enableFriendCity.
	/// </summary>
	[SerializeField] private GameObject odekakeObject;
	[SerializeField] private GameObject shopObject;
	/// <summary>
	/// Active only while UpdateShopBatch counts at least one newly stored building; the count
	/// itself goes into shopBatchNumLabel.
	/// </summary>
	[SerializeField] private GameObject shopBatchObject;
	[SerializeField] private UILabel shopBatchNumLabel;
	[SerializeField] private GameObject walkObject;
	/// <summary>
	/// walkItemObject and viewItemObject are alternative icons inside walkObject, chosen by the
	/// bWalk argument of ShowWalkButton.
	/// </summary>
	[SerializeField] private GameObject walkItemObject;
	[SerializeField] private GameObject viewItemObject;
	[SerializeField] private ShopMenu shopMenu;
	#endregion

	#region public methods
	/** @abstract open menu */
	public void Open()
	{
		// Closing first clears any travel list, talk or finger left from an earlier visit before
		// the menu is shown again.
		Close();
		gameObject.SetActive(true);

		ShowShopButton(true);
		// Open always starts with the walk icon rather than the view icon.
		ShowWalkButton(true, true);
	}

	/** @abstract close menu */
	public void Close()
	{
		gameObject.SetActive(false);
		if (null != travelListMenu ) {
			Object.Destroy(travelListMenu.gameObject); 
		}
		travelListMenu = null;

		DestroySimpleTalk();
		DestroyFinger();
	}

	/** @abstract destroy menu */
	public void Destroy()
	{
		// Close runs first so spawned children are gone before the shop menu is torn down.
		Close();
		shopMenu.Destroy();
	}

	/** @abstract screen in */
	public void ScreenIn( float time = 1.0f )
	{
		UpdateShopBatch();

		// A zero time snaps straight to the shown pose with no tween.
		if( time == 0.0f )
		{
			brigadeObject.transform.localPosition = Vector3.zero;
			odekakeObject.transform.localScale = Vector3.one;
			walkObject.transform.localScale = Vector3.one;
			shopObject.transform.localScale = Vector3.one;
		}
		else
		{
			
			// Completing the screen-out tweens started by ScreenOutiTween keeps them from fighting
			// the new ones, and each object is then reset to the hidden pose so the show tweens
			// always start from it.
			iTween.StopAndCompleteByName(brigadeObject.gameObject, "positionOutbrigadeObject");
			iTween.StopAndCompleteByName(odekakeObject.gameObject, "scaleOutOdekakeObject");
			iTween.StopAndCompleteByName(walkObject.gameObject, "scaleOutWalkObject");
			iTween.StopAndCompleteByName(shopObject.gameObject, "scaleOutShopObject");

			brigadeObject.transform.localPosition = new Vector3( 200, 0 );
			odekakeObject.transform.localScale = Vector3.zero;
			walkObject.transform.localScale = Vector3.zero;
			shopObject.transform.localScale = Vector3.zero;

			iTween.MoveTo( brigadeObject.gameObject, iTween.Hash( "position", Vector3.zero, "islocal", true, "time", time, "easetype", iTween.EaseType.easeOutExpo ) );
			iTween.ScaleTo( odekakeObject.gameObject, iTween.Hash( "scale", Vector3.one, "islocal", true, "time", time, "easetype", iTween.EaseType.easeOutExpo ) );
			iTween.ScaleTo( walkObject.gameObject, iTween.Hash( "scale", Vector3.one, "islocal", true, "time", time, "easetype", iTween.EaseType.easeOutExpo ) );
			// Only the shop button's tween carries a callback, so the auto-open below waits until
			// the buttons have finished appearing.
			iTween.ScaleTo( shopObject.gameObject, iTween.Hash( "scale", Vector3.one, "islocal", true, "time", time, "easetype", iTween.EaseType.easeOutExpo, "oncomplete", (System.Action)(()=>
			{
				// 町マスの建物検索リンクから遷移した場合、建物選択メニューを開く
				if(Singleton<GlobalDataManager>.I.m_Environment.autoOpenBuildMenu && Singleton<GlobalDataManager>.I.m_Environment.autoOpenBuildId != 0)
				{
					int openBuildId = Singleton<GlobalDataManager>.I.m_Environment.autoOpenBuildId;

					// The request is cleared before the search, so it is used up even when no
					// matching building or category is found.
					Singleton<GlobalDataManager>.I.m_Environment.autoOpenBuildId = 0;
					Singleton<GlobalDataManager>.I.m_Environment.autoOpenBuildMenu = false;

					foreach(BuildingModel.Param bParam in Singleton<GlobalDataManager>.I.townMaster.cityBuildingMasterArr)
					{
						if(bParam.bId == openBuildId)
						{
							// The panel and its UI_ShopCategory component only gate the open: if
							// either is missing, nothing opens.
							Transform categoryPanel = this.transform.parent.Find("ShopMenu/UI_BuildingCategory");
							if(categoryPanel != null)
							{
								UI_ShopCategory sc = categoryPanel.GetComponent<UI_ShopCategory>();
								if(sc != null)
								{
									bool setOk = false;
									Refer.BuildingCategory category = (Refer.BuildingCategory)bParam.category;
									ShopMenu.Category openCategory = ShopMenu.Category.None;
									// Only house, training field and decoration buildings map to a
									// shop tab; any other category leaves setOk false and the shop
									// stays closed. For example, a Decoration building opens the
									// shop on ShopMenu.Category.Decoration.
									switch(category)
									{
									case Refer.BuildingCategory.House:
										setOk = true;
										openCategory = ShopMenu.Category.House;
										break;
									case Refer.BuildingCategory.TrainingField:
										setOk = true;
										openCategory = ShopMenu.Category.Training;
										break;
									case Refer.BuildingCategory.Decoration:
										setOk = true;
										openCategory = ShopMenu.Category.Decoration;
										break;
									}
									if(setOk == true)
									{
										shopMenu.gameObject.SetActive(false);
										shopMenu.Open( ( bool result)=>
										               {
											// A false result from the shop brings the main buttons
											// back with a one-second tween.
											if( result == false )
											{
												ScreenIn( 1.0f );
											}
										}, openCategory );
									}
								}
							}
						}
					}
				}
			}) ) );
		}

		// チュートリアル確認
		TutorialProc();
	}

	/** @abstract screen out */
	public void ScreenOut( float time = 1.0f )
	{
		UpdateShopBatch();
		
		// With zero time the buttons jump to the hidden pose: brigade at x = 200, the rest at zero
		// scale.
		if( time == 0.0f )
		{
			brigadeObject.transform.localPosition = new Vector3( 200, 0 );
			odekakeObject.transform.localScale = Vector3.zero;
			walkObject.transform.localScale = Vector3.zero;
			shopObject.transform.localScale = Vector3.zero;
		}
		else
		{

			iTween.StopAndCompleteByName(brigadeObject.gameObject, "positionInbrigadeObject");
			iTween.StopAndCompleteByName(odekakeObject.gameObject, "scaleInOdekakeObject");
			iTween.StopAndCompleteByName(walkObject.gameObject, "scaleInWalkObject");
			iTween.StopAndCompleteByName(shopObject.gameObject, "scaleInShopObject");
			
			// The shown pose is set first so the delayed tweens in ScreenOutiTween always start
			// from it.
			brigadeObject.transform.localPosition = Vector3.zero;
			odekakeObject.transform.localScale = Vector3.one;
			walkObject.transform.localScale = Vector3.one;
			shopObject.transform.localScale = Vector3.one;

			// 遅延させないとレイアウト調整のタイミングで元の場所に戻ってしまう
			StartCoroutine(ScreenOutiTween(time));
		}
	}
	
	/// <summary>
	/// Waits for the end of the current frame, then starts the four hide tweens; their names are
	/// the ones ScreenIn completes before showing the buttons again.
	/// </summary>
	IEnumerator ScreenOutiTween(float time)
	{
		yield return new WaitForEndOfFrame();

		iTween.MoveTo( brigadeObject.gameObject, iTween.Hash( "name", "positionOutbrigadeObject", "position", new Vector3( 200, 0 ), "islocal", true, "time", time, "easetype", iTween.EaseType.easeOutExpo ) );
		iTween.ScaleTo( odekakeObject.gameObject, iTween.Hash( "name", "scaleOutOdekakeObject", "scale", Vector3.zero, "islocal", true, "time", time, "easetype", iTween.EaseType.easeOutExpo ) );
		iTween.ScaleTo( walkObject.gameObject, iTween.Hash( "name", "scaleOutWalkObject", "scale", Vector3.zero, "islocal", true, "time", time, "easetype", iTween.EaseType.easeOutExpo ) );
		iTween.ScaleTo( shopObject.gameObject, iTween.Hash( "name", "scaleOutShopObject", "scale", Vector3.zero, "islocal", true, "time", time, "easetype", iTween.EaseType.easeOutExpo ) );
	}

	/// <summary>
	/// Refreshes the badge and forwards to the shop menu so both reflect current town data.
	/// </summary>
	public void UpdateDisplay()
	{
		UpdateShopBatch();
		shopMenu.UpdateDisplay();
	}
	#endregion
	
	#region private methods
	private void OnBackScene( GameObject buttonObj )
	{
		Singleton<TownManager>.I.ChangeScene( TownManager.NextScene.OutGame );
	}

	private void OnClickShop(GameObject buttonObj)
	{
		// The main buttons leave the screen while the shop is open, and the shop's callback
		// decides whether they return.
		ScreenOut( 1.0f );
		// The shop is told up front whether the build tutorial is active, using the same check as
		// the branch below.
		shopMenu.SetTutorial( Singleton<GlobalDataManager>.I.m_Tutorial.IsTownBuildStartTutorial() );
		// Opened with Category.None, unlike the auto-open in ScreenIn, which passes a specific
		// tab.
		shopMenu.Open( ( bool result)=>
		               {
			if( result == false )
			{
				ScreenIn( 1.0f );
			}
			else
			{
				// チュートリアル用処理
				if( Singleton<GlobalDataManager>.I.m_Tutorial.IsTownBuildStartTutorial() && Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial( "town_build_position" ) == false )
				{
					// A true result during the build tutorial shows one more talk page unless
					// town_build_position is already saved; closing it saves that key and destroys
					// the talk window.
					m_SimpleTalk = CreateSimpleTalk( Singleton<UIManager>.I.SystemGUIParent );
					
					// 会話
					UI_SimpleTalk.OpenInfo openInfo = new UI_SimpleTalk.OpenInfo();
					UI_SimpleTalk.PageInfo pageInfo;
					pageInfo = new UI_SimpleTalk.PageInfo();
					pageInfo.m_Body = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TUTO_TALK_TOWN_BUILD_4 );
					pageInfo.SetCharacter( CardModel.Param.NPCIndex.Helena );
					openInfo.m_PageInfos.Add( pageInfo );
					
					
					m_SimpleTalk.Open( openInfo, ()=>
					                  {
						Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial( "town_build_position" );
						Destroy( m_SimpleTalk.gameObject );
						m_SimpleTalk = null;
					} );
				}
			}
		}
		               , ShopMenu.Category.None );
	}
	
	public void ShowShopButton(bool bShow)
	{
		// The going-out button needs both bShow and a nonzero enableFriendCity, while the shop
		// button follows bShow alone.
		odekakeObject.SetActive( ( bShow == true && Singleton<GlobalDataManager>.I.m_Player.town.enableFriendCity != 0 ) ? true : false );
		shopObject.SetActive( bShow );
		// The badge is recomputed whenever these buttons change visibility.
		UpdateShopBatch();
	}

	/// <summary>
	/// Computes the badge count in two phases. On the first access, as flagged in the common save
	/// data, it stores the current count of every built and kept building that has a master entry,
	/// marks the access and shows no badge. On later calls it compares, for each kept building, how
	/// many are in storage now with the saved figure and adds any increase.
	/// </summary>
	private void UpdateShopBatch()
	{
		int batchNum = 0;
		// With no built buildings the count stays zero and the badge is hidden, whatever keepList
		// holds.
		if(Singleton<GlobalDataManager>.I.m_Player.town.userCityBuildingArr.Count > 0)
		{
			if(Singleton<GlobalDataManager>.I.m_CommonSaveData.IsTownBuildingHaveNumAccessFirst() == true)
			{
				// 未バッチ表示状態の建物があれば、現在値をセーブデータに保存しておく
				foreach(TownModel.BuiltBuildingInfo buildingInfo in Singleton<GlobalDataManager>.I.m_Player.town.userCityBuildingArr)
				{
					// Entries whose bId has no master record are skipped in every loop here.
					BuildingModel.Param bParam = Singleton<GlobalDataManager>.I.townMaster.cityBuildingMasterArr.Find( (BuildingModel.Param o) =>{ return o.bId == buildingInfo.bId; } );
					if(bParam == null)
						continue;
					
					int buildCount = Singleton<TownManager>.I.GetBuildingCount( buildingInfo.bId );
					Singleton<GlobalDataManager>.I.m_CommonSaveData.SetTownBuildingHaveNum( buildingInfo.bId, buildCount );
				}

				{
					foreach(TownModel.KeepInfo keepInfo in Singleton<GlobalDataManager>.I.m_Player.town.keepList)
					{
						BuildingModel.Param bParam = Singleton<GlobalDataManager>.I.townMaster.cityBuildingMasterArr.Find( (BuildingModel.Param o) =>{ return o.bId == keepInfo.bId; } );
						if(bParam == null)
							continue;

						int buildCount = Singleton<TownManager>.I.GetBuildingCount( keepInfo.bId );
						Singleton<GlobalDataManager>.I.m_CommonSaveData.SetTownBuildingHaveNum( keepInfo.bId, buildCount );
					}
				}

				Singleton<GlobalDataManager>.I.m_CommonSaveData.SetTownBuildingHaveNumAccessed();
			}
			else
			{
				foreach(TownModel.KeepInfo keep in Singleton<GlobalDataManager>.I.m_Player.town.keepList)
				{
					BuildingModel.Param param = Singleton<GlobalDataManager>.I.townMaster.cityBuildingMasterArr.Find( (BuildingModel.Param o) =>{ return o.bId == keep.bId; } );
					if(param == null)
						continue;

					// 現在設置数
					int outsideStorageCount = Singleton<TownManager>.I.GetBuildingCountOutsideStorage( param.bId );
					// 倉庫内の建物
					int storageCount = Singleton<TownManager>.I.GetBuildingCount( param.bId ) - outsideStorageCount;
					// Total minus placed gives the number in storage, with negative results
					// clamped to zero.
					if(storageCount < 0) storageCount = 0;

					// Both counts have the placed figure taken off and are clamped at zero.
					// Example: total 5, placed 2, saved 4 gives storage 3 and saved 2, so the
					// badge adds 1.
					int saveNum = Singleton<GlobalDataManager>.I.m_CommonSaveData.GetTownBuildingHaveNum( param.bId ) - outsideStorageCount;	// 旧仕様があるので念の為0以上で
					if(saveNum < 0) saveNum = 0;

					// Only growth counts: if fewer are stored than were saved, nothing is added.
					if(storageCount > saveNum)
					{
						batchNum += (storageCount - saveNum);
					}
				}
			}
		}
		
		shopBatchObject.SetActive( 0 < batchNum );
		// The label is written even while the badge is hidden.
		shopBatchNumLabel.text = batchNum.ToString();
	}

	public void ShowWalkButton(bool bShow, bool bWalk)
	{
		// Hiding turns off only the parent, so the chosen icon is kept for the next show.
		if( bShow )
		{
			walkObject.SetActive( true );
			walkItemObject.SetActive( bWalk );
			viewItemObject.SetActive( !bWalk );
		}
		else
		{
			walkObject.SetActive( false );
		}
	}

	private void OnClickWalk(GameObject buttonObj)
	{
		// A null player character is taken as not walking: walking mode is set up and the shop
		// buttons are hidden. Otherwise walking mode is cleaned up and the buttons return.
		if( Singleton<CharacterManager>.I.myChara == null )
		{
			Singleton<TownManager>.I.SetupWalkingMode();
			ShowShopButton( false );
		}
		else
		{
			Singleton<TownManager>.I.CleanupWalkingMode();
			ShowShopButton( true );
		}
	}

	private void OnClickOdekake(GameObject buttonObj)
	{
		// The building menu is hidden while the travel list is open.
		Singleton<TownManager>.I.BuildingMenu.gameObject.SetActive( false );

		// The list is built from a Resources prefab and given an identity local transform under
		// TownPanel.
		travelListMenu = ((GameObject)Object.Instantiate( Resources.Load( "UI/Prefabs/Town/UI_TravelList" ) )).GetComponent<TravelListMenu>();
		travelListMenu.transform.parent = Singleton<TownManager>.I.TownPanel.transform;
		travelListMenu.transform.localPosition = Vector3.zero;
		travelListMenu.transform.localRotation = Quaternion.identity;
		travelListMenu.transform.localScale = Vector3.one;

		travelListMenu.Open( ( bool result, FriendInfo info )=>
		{
			// Picking a friend stores its info on TownManager and switches to the going-out scene.
			// In every case the list is destroyed and the field cleared, so Close does not try to
			// destroy it again.
			if( result )
			{
				Singleton<TownManager>.I.OdekakeFriendInfo = info;
				Singleton<TownManager>.I.ChangeScene( TownManager.NextScene.Odekake );
			}
			Object.Destroy( travelListMenu.gameObject );
			travelListMenu = null;
		} );
	}

	private void OnButtonBrigade()
	{
		Singleton<OutGameManager>.I.Menu.OpenBrigadeInfo( Singleton<GlobalDataManager>.I.m_Player );
	}
	
	private void OnClickSave(GameObject buttonObj)
	{
		// 強制セーブ
		Singleton<TownManager>.I.Save();
	}
	
	private void OnClickLoad(GameObject buttonObj)
	{
		Singleton<TownManager>.I.ChangeScene( TownManager.NextScene.ResetSaveData );
	}
	
	public void OnButton( GameObject buttonObj )
	{
		// Matches on the GameObject name, so the back button must keep this exact name.
		if( buttonObj.name == "Button Top Back" )
		{
			SceneManager.ChangeOutGame( OutGameManager.Scene.Area );
		}
	}

	/// <summary>
	/// Only one talk window exists at a time: any previous one is destroyed before a new prefab
	/// instance is parented and given unit scale. The component is also stored in m_SimpleTalk, so
	/// DestroySimpleTalk and Close can remove it.
	/// </summary>
	private UI_SimpleTalk CreateSimpleTalk( GameObject parent )
	{
		// 前の削除
		DestroySimpleTalk();
		
		// 生成
		GameObject obj = Object.Instantiate( Resources.Load( "UI/Prefabs/UI_SimpleTalk" ) ) as GameObject;
		obj.transform.parent = parent.transform;
		obj.transform.localScale = Vector3.one;
		
		m_SimpleTalk = obj.GetComponent<UI_SimpleTalk>();
		
		return m_SimpleTalk;
	}
	
	private void DestroySimpleTalk()
	{
		if( m_SimpleTalk != null )
		{
			Destroy( m_SimpleTalk.gameObject );
			m_SimpleTalk = null;
		}
	}
	
	private UI_Finger CreateFinger( GameObject parent )
	{
		// 前の削除
		DestroyFinger();
		
		// 生成
		GameObject obj = Object.Instantiate( Resources.Load( "UI/Prefabs/UI_Finger" ) ) as GameObject;
		obj.transform.parent = parent.transform;
		obj.transform.localScale = Vector3.one;
		// Placed at the parent's local origin, so passing shopObject puts the finger on the shop
		// button.
		obj.transform.localPosition = Vector3.zero;
		
		m_Finger = obj.GetComponent<UI_Finger>();
		
		return m_Finger;
	}
	
	private void DestroyFinger()
	{
		if( m_Finger != null )
		{
			Destroy( m_Finger.gameObject );
			m_Finger = null;
		}
	}
	
	#endregion

	#region tutorial
	/// <summary>
	/// Runs on every ScreenIn. For the build-start tutorial it plays the tanuki talk if unseen,
	/// then the build talk if unseen, and otherwise just points the finger at the shop. For the
	/// reset-user tutorial it plays only when the tanuki talk is unseen, chaining the rune driver
	/// talk and then the bottom menu. With no tutorial active it removes any leftover finger.
	/// </summary>
	public void TutorialProc()
	{
		if( Singleton<GlobalDataManager>.I.m_Tutorial.IsTownBuildStartTutorial() )
		{
			System.Action SimpleTalkProc = ()=>
			{
				if( Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial( "town_build_start" ) == false )
				{
					m_SimpleTalk = CreateSimpleTalk( Singleton<UIManager>.I.SystemGUIParent );
					
					// 会話
					UI_SimpleTalk.OpenInfo openInfo = new UI_SimpleTalk.OpenInfo();
					UI_SimpleTalk.PageInfo pageInfo;
					pageInfo = new UI_SimpleTalk.PageInfo();
					pageInfo.m_Body = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TUTO_TALK_TOWN_BUILD_0 );
					pageInfo.SetCharacter( CardModel.Param.NPCIndex.Helena );
					openInfo.m_PageInfos.Add( pageInfo );
					pageInfo = new UI_SimpleTalk.PageInfo();
					pageInfo.m_Body = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TUTO_TALK_TOWN_BUILD_1 );
					pageInfo.SetCharacter( CardModel.Param.NPCIndex.Helena );
					openInfo.m_PageInfos.Add( pageInfo );
					pageInfo = new UI_SimpleTalk.PageInfo();
					pageInfo.m_Body = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TUTO_TALK_TOWN_BUILD_2 );
					pageInfo.SetCharacter( CardModel.Param.NPCIndex.Helena );
					// The finger appears when the third page starts and points at the shop button
					// while that page is shown.
					pageInfo.m_OnStart = ()=>
					{
						CreateFinger( shopObject );
					};
					openInfo.m_PageInfos.Add( pageInfo );
					
					m_SimpleTalk.Open( openInfo, ()=>
					                  {
						Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial( "town_build_start" );
						Destroy( m_SimpleTalk.gameObject );
						m_SimpleTalk = null;
					} );
				}
				else
				{
					// When the build talk was already seen, the finger is shown straight away so
					// the player is still directed to the shop.
					CreateFinger( shopObject );

				}
			};
			
			if( Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial( "talk_machitsuku_tanuki" ) == false )
			{
				// 営舎のタヌキ
				Singleton<UIManager>.I.CommonUI.OpenTalk( "talk_machitsuku_tanuki", this.gameObject, ()=>
				{
					Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial( "talk_machitsuku_tanuki" );
					SimpleTalkProc();
				} );
			}
			else
			{
				SimpleTalkProc();
			}
		}
		else if( Singleton<GlobalDataManager>.I.m_Tutorial.IsResetUserGoToWorldTutorial() )
		{
			// Takes the action to run once the rune driver talk closes; that talk is recorded with
			// SetLocationTalk rather than SetTutorial.
			System.Action<System.Action> TalkRuneDriver = (System.Action oncomplete)=>
			{
				string talkEventName = "talk_runedriver";
				Singleton<UIManager>.I.CommonUI.OpenTalk( talkEventName, this.gameObject, ()=>
				{
					Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetLocationTalk( talkEventName );
					oncomplete();
				} );
			};
			
			// If the tanuki talk has already been seen, this branch does nothing, so neither the
			// rune driver talk nor the bottom menu is reached.
			if( Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial( "talk_machitsuku_tanuki" ) == false )
			{
				// 営舎のタヌキ
				Singleton<UIManager>.I.CommonUI.OpenTalk( "talk_machitsuku_tanuki", this.gameObject, ()=>
				{
					Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial( "talk_machitsuku_tanuki" );
					TalkRuneDriver( ()=>{ Singleton<OutGameManager>.I.Menu.OpenBottomMenu(); } );
				} );
			}
		}
		else
		{
			DestroyFinger();

		}
	}

	#endregion

	
	#region variable
	/// <summary>
	/// Set while the going-out list is open, and cleared by the list's own callback or by Close.
	/// </summary>
	TravelListMenu travelListMenu = null;
	
	/// <summary>
	/// m_SimpleTalk and m_Finger each hold at most one spawned instance; the Create methods replace
	/// it, and the Destroy methods and Close remove it.
	/// </summary>
	UI_SimpleTalk m_SimpleTalk = null;
	UI_Finger m_Finger = null;
	#endregion
	
}
