/*
 * Shows the shop's category menu (house, training, decoration, storage). It marks the house,
 * training and decoration categories NEW when a listed building in them is not yet recorded as
 * built in save data, and shows how many stored buildings can be scouted in one batch. Open stores
 * the building list and a callback, then sets the badges and the batch count. It then either
 * slides the frame and buttons in with staggered iTween animations, or, when an auto-open category
 * is given, snaps them into place and fires that category's handler at once. Each button handler
 * only forwards its category to the stored callback, and Close hides the menu and removes the
 * tutorial objects.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Network;
using static SaveData;

public class UI_ShopCategory : MonoBehaviour {
	//******************************************************************************
	//	内部定義
	//******************************************************************************
	// なし


	//******************************************************************************
	//	インスタンス変数
	//******************************************************************************

	[SerializeField]
	private GameObject frameObject;			//背景	
	[SerializeField]
	private GameObject houseObject;			//家屋
	[SerializeField]
	private GameObject houseNewObject;      //NEW
	[SerializeField]
	private GameObject trainingObject;		//訓練
	[SerializeField]
	private GameObject trainingNewObject;   //NEW
	[SerializeField]
	private GameObject decoObject;			//装飾
	[SerializeField]
	private UISprite decoImgSprite;			//装飾サムネイル
	[SerializeField]
	private GameObject decoNewObject;       //NEW
	[SerializeField]
	private GameObject decoComingSoonObject;  //近日追加
	[SerializeField]
	private GameObject storageObject;		//拡張
	[SerializeField]
	private GameObject storageBatchObject;	//拡張の一括スカウト
	[SerializeField]
	private UILabel storageBatchNumLabel;	//拡張の一括スカウトで見つかるアイテムの数

	//用途別にくぎられたデータ
	public List<BuildingModel.Param> shopBuildingParamList;

	/// <summary>
	/// Receives the chosen category. It is replaced on every Open, and the button handlers skip it
	/// when it is null.
	/// </summary>
	Action<ShopMenu.Category> onCallbackDelegater;//!< 完了時デリゲータ

	/// <summary>
	/// Tutorial objects are created on demand; each Create method destroys the previous instance
	/// first, so at most one of each exists.
	/// </summary>
	UI_SimpleTalk	m_SimpleTalk;
	UI_Finger		m_Finger;


	//******************************************************************************
	//	インスタンス関数
	//******************************************************************************

	//--------------------------------------------------------------------------
	/*!
         * 開く
	*/
	public void Open(List<BuildingModel.Param> buildingParamList, Action<ShopMenu.Category> onCallback, ShopMenu.Category autoOpen = ShopMenu.Category.None ) {

		shopBuildingParamList = buildingParamList;
		onCallbackDelegater = onCallback;

		// Only House, Training and Decoration count as auto-open targets; any other value,
		// including None, keeps the animated path.
		bool immediately = false;
		switch (autoOpen)
		{
			case ShopMenu.Category.House:
			case ShopMenu.Category.Training:
			case ShopMenu.Category.Decoration:
				immediately = true;
				break;
		}

		// With an auto-open target the menu stays hidden and control passes straight to that
		// category's callback.
		gameObject.SetActive(!immediately);

		decoComingSoonObject.SetActive(false);

		// The decoration button's sprites and touch state are reset on each Open, so every opening
		// starts from the same button state.
		UISprite tex = decoObject.GetComponent<UISprite>();
		tex.spriteName = "pl_town_category";
		decoImgSprite.spriteName = "icn_decoration";

		//装飾ボタンのタッチON
		UIButton decoButton = null;

		decoButton = decoObject.GetComponent<UIButton>();


		decoButton.collider.enabled = true;
		decoButton.enabled = true;

		//===NEWアイコン===

		//家
		if (shopBuildingParamList != null) {
			bool isNewHouse = false;
			List<BuildingModel.Param> paramList = null;
			//-----コードレス対応-----
			if (Singleton<TownManager>.I.Data.enableShopList == 0)
			{
				paramList = shopBuildingParamList.FindAll((o) => { return o.category == (int)ShopMenu.Category.House && o.shop != 0; }); //category 2：家
			}
			else
			{
				paramList = shopBuildingParamList.FindAll((o) => { return o.category == (int)ShopMenu.Category.House; }); //category 2：家
			}
			//---------コードレス対応 終わり----------
			foreach (var param in paramList) {
				var saveName = UI_BuildingConfirm.GetBuildingItemSaveName(param.bId);
				if (string.IsNullOrEmpty(saveName)) {
					continue;
				}
				if (!Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTownBuilding(saveName)) {
					isNewHouse = true;
					break;
				}
			}
			houseNewObject.SetActive(isNewHouse);

			//訓練所
			bool isNewTraining = false;
		
			//-----コードレス対応-----
			if (Singleton<TownManager>.I.Data.enableShopList == 0)
			{
				paramList = shopBuildingParamList.FindAll((o) => { return o.category == (int)ShopMenu.Category.Training && o.shop != 0; }); //category 3：訓練所
			}
			else
			{
				paramList = shopBuildingParamList.FindAll((o) => { return o.category == (int)ShopMenu.Category.Training; }); //category 3：訓練所
			}

			foreach (var param in paramList) {
				var saveName = UI_BuildingConfirm.GetBuildingItemSaveName(param.bId);
				if (string.IsNullOrEmpty(saveName)) {
					continue;
				}
				if (!Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTownBuilding(saveName)) {
					isNewTraining = true;
					break;
				}
			}
			trainingNewObject.SetActive(isNewTraining);

			//装飾
			bool isNewDeco = false;
			//-----コードレス対応-----
			if (Singleton<TownManager>.I.Data.enableShopList == 0)
			{
				paramList = shopBuildingParamList.FindAll((o) => { return o.category == (int)ShopMenu.Category.Decoration && o.shop != 0; }); // category 4：装飾
			}
			else
			{
				paramList = shopBuildingParamList.FindAll((o) => { return o.category == (int)ShopMenu.Category.Decoration; }); // category 4：装飾
			}

			//-----コードレス対応終わり-----

			foreach (var param in paramList) {
				var saveName = UI_BuildingConfirm.GetBuildingItemSaveName(param.bId);
				if (string.IsNullOrEmpty(saveName)) {
					continue;
				}
				if (!Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTownBuilding(saveName)) {
					isNewDeco = true;
					break;
				}
			}
			decoNewObject.SetActive(isNewDeco);
		}

		//拡張の一括スカウト可能状態数
		{
			int scoutCount = 0;
			foreach (var keep in Singleton<GlobalDataManager>.I.m_Player.town.keepList) {
				// Kept entries with no matching master record are skipped.
				var p = Singleton<GlobalDataManager>.I.townMaster.cityBuildingMasterArr.Find((o) => { return o.bId == keep.bId; });
				if (null == p) {
					continue;
				}

				//------------------------------------------------------------------------
				//	保有数の他に拡張数も考慮して、一括スカウトできる数を計算
				//------------------------------------------------------------------------

				var outsideStorageCount = Singleton<TownManager>.I.GetBuildingCountOutsideStorage(p.bId);
				//-----コードレス対応-----
				var storageCount = Singleton<TownManager>.I.GetBuildingCount(p.bId) - outsideStorageCount;
				//-----コードレス対応終わり-----

				if (0 > storageCount) {
					storageCount = 0;
				}


				//-----コードレス対応-----
				var haveCount = Singleton<GlobalDataManager>.I.m_CommonSaveData.GetTownBuildingHaveNum(p.bId) - outsideStorageCount;
				//-----コードレス対応終わり-----

				if (0 > haveCount) {
					haveCount = 0;
				}

				if (storageCount > haveCount) {
					scoutCount += storageCount - haveCount;
				}
			}

			// A total of zero hides the batch badge; otherwise the badge shows the number.
			if (0 >= scoutCount) {
				storageBatchObject.SetActive(false);
			} else {
				storageBatchObject.SetActive(true);
				storageBatchNumLabel.text = scoutCount.ToString();
			}
		}
		
		// Running "open" tweens are stopped first so an earlier animation cannot move the objects
		// away from the new start pose.
		iTween.StopByName(frameObject.gameObject, "open");
		iTween.StopByName(houseObject, "open");
		iTween.StopByName(trainingObject, "open");
		iTween.StopByName(decoObject, "open");
		iTween.StopByName(storageObject, "open");

		// Start pose: the frame is collapsed to zero height and each button is shifted 960 to the
		// right. Both paths below then set x back to 0 absolutely.
		frameObject.transform.localScale = new Vector3(1f, 0f);
		houseObject.transform.localPosition += Vector3.right * 960.0f;
		trainingObject.transform.localPosition += Vector3.right * 960.0f;
		decoObject.transform.localPosition += Vector3.right * 960.0f;
		storageObject.transform.localPosition += Vector3.right * 960.0f;
		// The immediate path writes the final pose directly, then calls the matching handler so
		// the callback runs without a tap.
		if (immediately) {
			Vector3 v = frameObject.transform.localScale;
			v.y = 1;
			frameObject.transform.localScale = v;

			v = houseObject.transform.localPosition;
			v.x = 0;
			houseObject.transform.localPosition = v;

			v = trainingObject.transform.localPosition;
			v.x = 0;
			trainingObject.transform.localPosition = v;

			v = decoObject.transform.localPosition;
			v.x = 0;
			decoObject.transform.localPosition = v;

			v = storageObject.transform.localPosition;
			v.x = 0;
			storageObject.transform.localPosition = v;

			switch (autoOpen) {
				case ShopMenu.Category.House:
					OnButtonHouse();
					break;
				case ShopMenu.Category.Training:
					OnButtonTraining();
					break;
				case ShopMenu.Category.Decoration:
					OnButtonDeco();
					break;
			}
		} else {
			// The frame grows over 0.2 s. The buttons then slide in one after another, each for
			// 0.2 s, with delays of 0.2, 0.3, 0.4 and 0.5 s, so the last one lands at 0.7 s.
			iTween.ScaleTo(frameObject.gameObject, iTween.Hash("name", "open", "y", 1.0f, "islocal", true, "time", 0.2f, "easetype", iTween.EaseType.linear));
			iTween.MoveTo(houseObject, iTween.Hash("name", "open", "x", 0.0f, "islocal", true, "time", 0.2f, "delay", 0.2f, "easetype", iTween.EaseType.linear));
			iTween.MoveTo(trainingObject, iTween.Hash("name", "open", "x", 0.0f, "islocal", true, "time", 0.2f, "delay", 0.3f, "easetype", iTween.EaseType.linear));
			iTween.MoveTo(decoObject, iTween.Hash("name", "open", "x", 0.0f, "islocal", true, "time", 0.2f, "delay", 0.4f, "easetype", iTween.EaseType.linear));
			iTween.MoveTo(storageObject, iTween.Hash("name", "open", "x", 0.0f, "islocal", true, "time", 0.2f, "delay", 0.5f, "easetype", iTween.EaseType.linear));
		}

		//チュートリアル処理
		TutorialProc();
	}//Open()


	//--------------------------------------------------------------------------
	/*!
	* 閉じる
	*/
	public void Close() {

		// The tutorial finger and talk made during Open are removed so that a later Open starts
		// without them.
		gameObject.SetActive(false);

		//チュートリアル処理
		DestroyFinger();
		DestroySimpleTalk();
	}//Close()


	//--------------------------------------------------------------------------
	/*!
         * 家屋ボタン
	*/
	void OnButtonHouse() {
		// Every handler ignores the tap when no callback has been set by Open.
		if (null != onCallbackDelegater) {
			onCallbackDelegater(ShopMenu.Category.House);
		}
	}//onButtonHouse()


	//--------------------------------------------------------------------------
	/*!
         * 装飾ボタン
	*/
	void OnButtonDeco() {
		if (null != onCallbackDelegater) {
			onCallbackDelegater(ShopMenu.Category.Decoration);
		}
	}//onButtonDeco()

	//--------------------------------------------------------------------------
	/*!
	 * 素材交換ボタン
	*/
	void OnButtonResource() {
		if (null != onCallbackDelegater) {
			onCallbackDelegater(ShopMenu.Category.Resource);
		}
	}//onButtonResource()

	//--------------------------------------------------------------------------
	/*!
	 * 拡張ボタン
	*/
	void OnButtonStorage() {
		if (null != onCallbackDelegater) {
			onCallbackDelegater(ShopMenu.Category.Storage);
		}
	}//onButtonStorage()

	//--------------------------------------------------------------------------
	/*!
         * 訓練ボタン
	*/
	void OnButtonTraining() {
		if (null != onCallbackDelegater) {
			onCallbackDelegater(ShopMenu.Category.Training);
		}
	}//onButtonTraining()


	//--------------------------------------------------------------------------
	/*!
	 * チュートリアルトーク管理
	 */
	UI_SimpleTalk CreateSimpleTalk(GameObject parent) {
		// Loads the talk prefab from Resources, parents it to the given object at unit scale and
		// keeps its component, replacing any earlier instance.
		DestroySimpleTalk();

		GameObject self = Instantiate(Resources.Load("UI/Prefabs/UI_SimpleTalk")) as GameObject;
		self.transform.parent		= parent.transform;
		self.transform.localScale	= Vector3.one;

		m_SimpleTalk = self.GetComponent<UI_SimpleTalk>();

		return m_SimpleTalk;
	}
	void DestroySimpleTalk() {
		// The whole game object is destroyed and the reference cleared, so the null check is
		// correct the next time.
		if (m_SimpleTalk != null) {
			Destroy(m_SimpleTalk.gameObject);
			m_SimpleTalk = null;
		}
	}


	//--------------------------------------------------------------------------
	/*!
	 * フィンガー管理
	 */
	UI_Finger CreateFinger(GameObject parent) {
		// Works the same as CreateSimpleTalk, but also zeroes the local position so the finger
		// sits on the parent's origin.
		DestroyFinger();

		GameObject self = Instantiate(Resources.Load("UI/Prefabs/UI_Finger")) as GameObject;
		self.transform.parent			= parent.transform;
		self.transform.localScale		= Vector3.one;
		self.transform.localPosition	= Vector3.zero;

		m_Finger = self.GetComponent<UI_Finger>();

		return m_Finger;
	}
	void DestroyFinger() {
		if (m_Finger != null) {
			Destroy(m_Finger.gameObject);
			m_Finger = null;
		}
	}


	//--------------------------------------------------------------------------
	/*!
	 * チュートリアル処理
	 */
	void TutorialProc() {
		// During the build-start tutorial a finger is placed on the house button; otherwise any
		// existing finger is removed.
		if (Singleton<GlobalDataManager>.I.m_Tutorial.IsTownBuildStartTutorial()) {
			CreateFinger(houseObject);
		} else {
			DestroyFinger();
		}
	}
}//class UI_ShopCategory
