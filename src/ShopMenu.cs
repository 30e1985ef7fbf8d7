/*
 * Runs the town shop flow. Open picks the building list (the whole master list, or a server-sent
 * list of ids matched against it) and shows either the category menu or one category's building
 * list at once. Picking a Storage item places it straight away as a storage move, while any other
 * item first goes through a confirm dialog and is then placed as new construction where the screen
 * centre hits the Stage layer. The step field records which view is showing, so back and refresh
 * actions know what to rebuild, and Close passes the callback from Open whether a build started.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ShopMenu : MonoBehaviour {
  /// <summary>
  /// Which view is showing; OnShopListClose and UpdateDisplay act only on Category and Item.
  /// </summary>
  private enum Step {
    None,

    /// <summary>
    /// カテゴリー選択
    /// </summary>
    Category,

    /// <summary>
    /// 購入アイテム選択
    /// </summary>
    Item,

    /// <summary>
    /// 建築
    /// </summary>
    Construct,
    Cancel,

    Max
  }
  /// <summary>
  /// None means no category was asked for, so Open shows the category menu instead of jumping to a
  /// list.
  /// </summary>
  public enum Category {
    House,
    Laboratory,
    Training,
    Resource,
    Decoration,
    Storage,
    None,
  }

  private Step step;
  [SerializeField]
  private UI_ShopCategory caetgoryMenu = null;

  private ShopBuildingList shopBuildingList;
  private Action<bool> callbackComplete;

  private Category buildingCategory;

  private List<BuildingModel.Param> shopBuildingParamList = null;
  private Category autoOpen = Category.None;

  public void Open(Action<bool> onComplete, Category autoOpen = Category.None) {
    // Tears down any menus and list from an earlier Open and resets step, so each Open starts from
    // nothing.
    Destroy();

    this.autoOpen = autoOpen;

    callbackComplete = onComplete;

    // For an auto-open the category object is hidden, since the building list is shown directly.
    if (autoOpen != Category.None){
      var obj = transform.Find("UI_BuildingCategory");
      if(obj != null){
        obj.gameObject.SetActive(false);
      }
    }
    gameObject.SetActive(true);

    // When enableShopList is 0 the master list is used and the menu is built at once; otherwise
    // the list is filled from the reply's ids, skipping any id missing from the master.
    if( Singleton<TownManager>.I.Data.enableShopList == 0 ) {
      shopBuildingParamList = Singleton<GlobalDataManager>.I.townMaster.cityBuildingMasterArr;
      SetupCategoryMenu();
    }
    else {
      shopBuildingParamList = new List<BuildingModel.Param>();
      Singleton<TownManager>.I.RequestShopList( ( TownShopModel.Param ret ) => {
        foreach( var bid in ret.bIds ) {
          var per = Singleton<GlobalDataManager>.I.townMaster.cityBuildingMasterArr
            .Find( o => o.bId == bid );
          if( per == null )
            continue;
          shopBuildingParamList.Add( per );
        }
        this.autoOpen = autoOpen;
        SetupCategoryMenu();
      } );
    }

    // If the request completes later, its reply restores autoOpen before building the menu.
    this.autoOpen = Category.None;
  }

  /// <summary>
  /// Destroy runs before the callback, and the callback is cleared afterwards, so a second Close
  /// reports nothing.
  /// </summary>
  public void Close(bool decision = false) {
    Destroy();

    if(callbackComplete != null) {
      callbackComplete(decision);
    }
    callbackComplete = null;
  }

  /// <summary>
  /// Rebuilds whichever view is current; in any other step it does nothing.
  /// </summary>
  public void UpdateDisplay() {
    switch(step) {
    case Step.Category:
      CleanupCategoryMenu();
      SetupCategoryMenu();
      break;
    case Step.Item:
      CleanupBuildingMenu();
      SetupBuildingMenu(buildingCategory);
      break;
    }
  }

  public void Destroy() {
    CleanupBuildingMenu();
    CleanupCategoryMenu();
    gameObject.SetActive(false);

    step = Step.None;

    shopBuildingParamList = null;
  }

  /// <summary>
  /// With an auto-open the building list is built while autoOpen is still set, so SetupBuildingMenu
  /// skips the category cleanup and the list's Open; autoOpen is cleared after that. Step is then
  /// set to Category even then, so the back action closes the whole shop.
  /// </summary>
  private void SetupCategoryMenu() {

    if(autoOpen != Category.None){
      SetupBuildingMenu(autoOpen);
      autoOpen = Category.None;
    }
    else{
      caetgoryMenu.Open(shopBuildingParamList, new Action<Category>( SetupBuildingMenu ), Category.None );
    }
    step = Step.Category;
  }

  /// <summary>
  /// Back from the category menu cancels and closes with false; back from a building list returns
  /// to the categories.
  /// </summary>
  void OnShopListClose() {
    switch(step) {
    case Step.Category:
      step = Step.Cancel;
      Close();
      break;
    case Step.Item:
      CleanupBuildingMenu();
      SetupCategoryMenu();
      break;
    }
  }

  void OnClickCategoryItem(Category category) {
    CleanupCategoryMenu();
    SetupBuildingMenu(category);
  }

  private void CleanupCategoryMenu() {
    caetgoryMenu.Close();
  }

  void SetupBuildingMenu(Category category) {
    if(autoOpen == Category.None){
      CleanupCategoryMenu();
    }
    buildingCategory = category;

    // A new list prefab is loaded for each call, parented here, and given an identity local
    // transform so it sits at the menu's origin.
    shopBuildingList = ((GameObject)GameObject.Instantiate(Resources.Load("UI/Prefabs/Town/UI_ShopList"))).GetComponent<ShopBuildingList>();
    shopBuildingList.transform.parent = transform;
    shopBuildingList.transform.localPosition = Vector3.zero;
    shopBuildingList.transform.localRotation = Quaternion.identity;
    shopBuildingList.transform.localScale = Vector3.one;

    shopBuildingList.CreateShopBuildingList(gameObject, category, shopBuildingParamList, OnClickBuildingItem);

    //オートオープン時は自分でOpenを呼ぶ
    if(autoOpen == Category.None){
      shopBuildingList.Open();
      shopBuildingList.SetTutorial( IsTutorialEnable );
    }

    step = Step.Item;
  }

  /// <summary>
  /// Setting the field to null lets later cleanup calls return early.
  /// </summary>
  private void CleanupBuildingMenu() {
    if(null == shopBuildingList) {
      return;
    }

    shopBuildingList.Close();

    shopBuildingList.DestroyShopBuildingList();

    GameObject.Destroy(shopBuildingList.gameObject);
    shopBuildingList = null;
  }

  private void OnClickBuildingItem(GameObject obj) {
    // The list is hidden while placing or confirming; a declined confirm opens it again.
    shopBuildingList.Close();
    ShopBuildingListItem item = obj.transform.GetComponent<ShopBuildingListItem>();

    // 倉庫は特殊ビルド
    if(item.Category == Category.Storage) {
      var build_param = Singleton<GlobalDataManager>.I.townMaster.cityBuildingMasterArr.Find(o => o.bId == item.BuiltBuilding.bId);
      var build_pos = Vector3.zero;
      // Casts from the screen centre against the Stage layer only (1 << layer index); a miss
      // closes the shop with false and builds nothing.
      if(!Singleton<CameraManager>.I.Get3DHitPositionAtRayCastfromScreen(
        new Vector2(Screen.width/2, Screen.height/2),
        ref build_pos,
        1 << LayerMask.NameToLayer("Stage")))
      {
        Close();
      } else {
        // Level falls back to 1 unless the item carries a built building.
        var level = 1;
        if(item.BuiltBuilding != null) {
          level = item.BuiltBuilding.bLevel;
        }

        StartCoroutine( Singleton<TownManager>.I.Build(level, build_param, 0,0,0, ( building ) => {
          building.Info = item.BuiltBuilding;
          building.Info.status = 2;
          building.isStartup = true;
          building.SetPosition(build_pos, false);

          building.OnMoving(Building.MoveMode.StorageMove);

          Singleton<TownManager>.I.SelectBuilding(building);

          Singleton<TownManager>.I.BuildingMenu.gameObject.SetActive(false);

          step = Step.Construct;
          Close(true);
        }) );
      }
    } else {
      // 倉庫以外のビルド
      string name = UI_BuildingConfirm.GetBuildingItemSaveName(item.BuildingId);
      // Records the building's save name once, only when it is not recorded yet.
      if( !Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTownBuilding(name) ) {
        Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTownBuilding(name);
      }

      Singleton<TownManager>.I.BuildingConfirmMenu.Open( item.BuildingId, 1, false, ( bool result ) => {
        if(result) {
          var build_param = Singleton<GlobalDataManager>.I.townMaster.cityBuildingMasterArr.Find(o => o.bId == Singleton<TownManager>.I.BuildingConfirmMenu.BuildingId);
          var build_pos = Vector3.zero;
          if(!Singleton<CameraManager>.I.Get3DHitPositionAtRayCastfromScreen(
            new Vector2(Screen.width/2, Screen.height/2),
            ref build_pos,
            1 << LayerMask.NameToLayer("Stage")))
          {
            Close();
          } else {
            //当たったら建築処理を走らせる
            var info = build_param.cityBuildlingLevelMasterArr.Find( o => o.bLevel == 1 );

            StartCoroutine( Singleton<TownManager>.I.Build(1, build_param, 0,0,0, ( building ) => {
              building.SetPosition(build_pos, false);
              building.isStartup = true;
              Singleton<TownManager>.I.SetConstructBuilding(building);

              if(0 < info.crystal) {
                building.OnMoving(Building.MoveMode.ConstructCrystalMove);
              } else {
                building.OnMoving(Building.MoveMode.ConstructMove);
              }
              Singleton<TownManager>.I.SelectBuilding(building);
              Singleton<TownManager>.I.BuildingMenu.gameObject.SetActive(false);

              step = Step.Construct;
              Close(true);
            }) );
          }
        } else {
          shopBuildingList.Open();
        }
      } );

      // The tutorial flag is applied after the confirm menu has been opened.
      Singleton<TownManager>.I.BuildingConfirmMenu.SetTutorial( IsTutorialEnable );
    }
  }

  bool IsTutorialEnable { get; set; }

  public void SetTutorial(bool isTutorialEnable) {
    IsTutorialEnable = isTutorialEnable;
  }
}
