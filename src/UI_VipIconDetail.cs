/*
 * Shows a detail panel for one VIP reward: a title, a description and a preview that is a 3D
 * character, a weapon, an instantiated model or a flat texture, chosen by the reward type. Open
 * hides every earlier preview and computes an asset path. If the path equals
 * m_LastLoadedmodelPath, it shows the preview it already has; otherwise it destroys that preview
 * and starts an async load whose callback builds, places and layers the new one under
 * m_PlaceItemObject. Update spins item models and weapon previews from real time.
 * Character-fragment rewards first fetch card data from the server through RequestCardInfo. Close
 * passes control to the caller's callback when one is set, and OnDestroy unloads the last loaded
 * path.
 */
using UnityEngine;
using System.Collections.Generic;
using Refer;
using App;
using TutorialFlow;

/// <summary>
/// Panel component; one instance keeps at most one character, one weapon and one instantiated model
/// alive and reuses them between Open calls.
/// </summary>
public class UI_VipIconDetail : FeatureBase
{
	public		const string				UI_PATH					= "UI_VipIconDetail";

	[SerializeField]
	private	UILabel							m_TitleLabel;
	[SerializeField]
	private	UILabel							m_DetailLabel;
	[SerializeField]
	private	UILabel							m_WarningLabel;

	[SerializeField]
	private	GameObject						m_PlaceItemObject;
	[SerializeField]
	private	UITexture						m_PlaceItemTexture;
	[SerializeField]
	private	UISprite						m_PlaceItemSprite;
	[SerializeField]
	private	UISprite						m_PlaceItemSpriteCn;
    [SerializeField]
	private	UIButton						m_UseButton;
    [SerializeField]
	private	UISprite 						m_UseButtonTxtSprite;
	[SerializeField]
	private	UISprite						m_DebrisIcon;


    /// <summary>
    /// Inspector flag, read only in Awake, that shows or hides the use button.
    /// </summary>
    [SerializeField]
	private	bool							m_IsUseButton;

	/// <summary>
	/// Set by Open. While it is non-null, Close calls it instead of destroying the panel.
	/// </summary>
	public		System.Action				m_OnClose;

	private		GameObject					m_ModelObject = null;
	/// <summary>
	/// Asset path of the last preview that was requested, shared by all reward types. It is set
	/// when the load is requested, not when it finishes. Open compares a new path against it to
	/// pick reuse or reload, and CleanAsset unloads it.
	/// </summary>
	private		string						m_LastLoadedmodelPath = null;
	private		Player						m_PlayerModel = null;
	
	private		Weapon                       m_WeaponModel = null;

	/// <summary>
	/// Real seconds added up since the panel was created; it is never reset and drives the weapon
	/// spin angle.
	/// </summary>
	private		float						m_Timer;

	/// <summary>
	/// Reward type of the current Open, read each frame to decide which previews rotate.
	/// </summary>
	private		VipRewardTemplate.TypeIndex	m_CurrentType;

	public		void Close()
	{
		if (m_OnClose != null)
		{
			m_OnClose();
			// Cleared after one call, so the next Close finds it null and destroys the panel.
			m_OnClose = null;
		}
		else
		{
			GameObject.Destroy(gameObject);
		}
	}

    /// <summary>
    /// Dispatches on the clicked object's name; any name other than "Button Back" is ignored.
    /// </summary>
    void OnButton(GameObject buttonObj)
    {
		switch (buttonObj.name)
		{
		case "Button Back":				Close();	break;
		}
    }

    public void OnDestroy()
    {
		CleanAsset();
    }

	/// <summary>
	/// Unloads only when a path is recorded and ResourceManager reports itself valid. The path is
	/// then blanked, so a second call unloads nothing.
	/// </summary>
	private void CleanAsset()
	{
		if (!string.IsNullOrEmpty(m_LastLoadedmodelPath) && ResourceManager.IsValid())
		{
			ResourceManager.I.Unload(m_LastLoadedmodelPath, this);
		}

		m_LastLoadedmodelPath = string.Empty;
	}

    public void Awake()
    {
		m_UseButton.gameObject.SetActive(m_IsUseButton);
        m_WarningLabel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Both rotations read m_Timer before this frame's time is added to it.
    /// </summary>
    void Update()
    {
		UpdateItemRotation();
		UpdateWeaponRotation();

		m_Timer += TimeManager.I.RealTimeSpan;
    }

	/// <summary>
	/// Turns the model about Y at 40 degrees per real second; a 0.5 s frame adds 20 degrees.
	/// Building and Package previews stay still even if an earlier model object still exists.
	/// </summary>
	void UpdateItemRotation()
	{
		if (m_ModelObject == null) return;

		if (m_CurrentType == VipRewardTemplate.TypeIndex.Building ||
			m_CurrentType == VipRewardTemplate.TypeIndex.Package) return;

		m_ModelObject.transform.Rotate(0, 40 * TimeManager.I.RealTimeSpan, 0);
	}

	/// <summary>
	/// Sets an absolute target angle that starts at 135 degrees. 360 / 40 is integer division, so
	/// the rate is 9 degrees per second; at m_Timer 10 the target is 225 degrees.
	/// </summary>
	void UpdatePlayerRotation()
	{
		if (m_PlayerModel == null) return;
		m_PlayerModel.TargetRotate = Quaternion.Euler(0, 135 + m_Timer * (360 / 40), 0);
	}
	
	/// <summary>
	/// Sets the container's absolute local rotation, so every child under m_PlaceItemObject turns,
	/// not just the weapon. 360 / 4 gives 90 degrees per second; at m_Timer 2.5 the angle is 225
	/// degrees. This overwrites the identity rotation that Open sets.
	/// </summary>
	void UpdateWeaponRotation()
	{
		if (m_WeaponModel == null) return;

		if (m_CurrentType == VipRewardTemplate.TypeIndex.Weapon ||
			m_CurrentType == VipRewardTemplate.TypeIndex.WeaponFragment)
			m_PlaceItemObject.transform.localRotation = Quaternion.Euler(0f, m_Timer * (360 / 4), 0f);
	}

	/// <summary>
	/// The debris item groups change info.Type on the caller's object and call Open again, so the
	/// caller's template is modified.
	/// </summary>
	public void Open(VipRewardTemplate info, System.Action onClose)
	{
		m_OnClose = onClose;

		gameObject.SetActive(true);

		m_DebrisIcon.gameObject.SetActive(false);

		m_PlaceItemObject.SetActive(false);
		m_PlaceItemTexture.gameObject.SetActive(false);
		m_PlaceItemSprite.gameObject.SetActive(false);
	    m_PlaceItemSpriteCn.gameObject.SetActive(false);

		// Parks the container far off on X with unit scale and no rotation. Weapon branches later
		// set their own position; the other types keep this one.
		m_PlaceItemObject.transform.localPosition = new Vector3(5000, 300, -800);
		m_PlaceItemObject.transform.localScale = Vector3.one;
		m_PlaceItemObject.transform.localRotation = Quaternion.identity;

			// Earlier previews are hidden rather than destroyed, so a later Open with the same
			// path can show them again.
			if(null != m_PlayerModel)
				m_PlayerModel.gameObject.SetActive(false);

			if(null != m_WeaponModel)
			{
				m_WeaponModel.model.gameObject.SetActive(false);
				if(null != m_WeaponModel.model2)
					m_WeaponModel.model2.gameObject.SetActive(false);
			}

			if(null != m_ModelObject)
				m_ModelObject.gameObject.SetActive(false);

		m_TitleLabel.text = info.name;
		// Descriptions hold line breaks as a literal backslash-n pair, which is turned into real
		// newlines here.
		m_DetailLabel.text = info.desc.Replace("\\n","\n");
		
		m_CurrentType = info.Type;

		switch (info.Type)
		{
		case VipRewardTemplate.TypeIndex.Card:
		{
			string modelPath = CardModel.Param.GetModelPath(info.cId, CardModel.Param.JobStyleScene.None);
			// A matching path means m_PlayerModel already shows this card and only needs to be
			// reactivated below.
			if(m_LastLoadedmodelPath != modelPath)
			{
				if(null != m_PlayerModel)
				{
					Destroy(m_PlayerModel.gameObject);
					m_PlayerModel = null;
				}
							
				m_LastLoadedmodelPath = modelPath;
				// Builds the character once its assets are loaded; if CreatePlayer returns null,
				// the container is shown empty.
				CharacterManager.I.RequestLoadIconDetailChara(info.cId, info.cMotionType, (AssetsModel assets) =>
					{
						m_PlaceItemObject.SetActive(true);
						m_PlayerModel = CharacterManager.I.CreatePlayer(info.cId, Vector3.zero, Quaternion.identity, CardModel.Param.JobStyleScene.Inn);
						if (m_PlayerModel != null)
						{
							m_PlayerModel.gameObject.name = "Player";
							m_PlayerModel.gameObject.layer = LayerMask.NameToLayer ("WCAT_UI (3D)");
							m_PlayerModel.SetupWeapon (WeaponModel.GetDefaultWeapon ((WeaponType)((info.cId / 100000) % 10)));
							m_PlayerModel.motionType = info.cMotionType;
							
							CharacterManager.I.AttachPlayerAnimationSoulBoard(m_PlayerModel);

							m_PlayerModel.PlayMotionIdle();
							m_PlayerModel.IsGravity = false;
							
							// Gives the model placeholder data: empty base and quest data, HP and
							// max HP of 100, and team 0.
							m_PlayerModel.baseData = new InGameManager.Data();
							m_PlayerModel.baseData.questData = new StageObject.QuestData();
							
							m_PlayerModel.Hp = m_PlayerModel.MaxHp = 100;
							m_PlayerModel.TeamID = 0;

							m_PlayerModel.gameObject.SetActive(true);
					
							m_PlayerModel.transform.parent = m_PlaceItemObject.transform;
							// The model is scaled by 640, set 2800 units deep and turned 180
							// degrees. TargetRotate gets the same rotation as the transform.
							m_PlayerModel.transform.localScale = Vector3.one * 640;
							m_PlayerModel.transform.localPosition = new Vector3(0, -650, 2800);
							m_PlayerModel.transform.localRotation = m_PlayerModel.TargetRotate = Quaternion.Euler(0, 180, 0);
							
							m_PlayerModel.HideWeapon ();

						

							Util.SetLayerInChildren(m_PlayerModel.transform, "WCAT_UI (3D)");
						}
					});
			}
			else
			{
	            // Reuse path: the idle motion is restarted on the existing character.
	            m_PlaceItemObject.SetActive(true);
				if(null != m_PlayerModel)
				{
					
					m_PlayerModel.gameObject.SetActive(true);
					m_PlayerModel.PlayMotionIdle();
				}

			}

		}
		break;
		case VipRewardTemplate.TypeIndex.CardFragment:
        {
			m_DebrisIcon.gameObject.SetActive( true );

			// Resolves the fragment id from entityValue into cached debris data, which supplies
			// the card id used for the model path.
			DebrisCardModel newInfo = GAME_GLOBAL.I.CachedDebrisData.GetCharaDebrisSimple (info.TryValueToId (info.entityValue), info.Num);

			string modelPath = CardModel.Param.GetModelPath(newInfo.cardId, CardModel.Param.JobStyleScene.None);
			if(m_LastLoadedmodelPath != modelPath)
			{
				if(null != m_PlayerModel)
				{
					GameObject.Destroy(m_PlayerModel.gameObject);
					m_PlayerModel = null;
				}

				m_LastLoadedmodelPath = modelPath;

				// Unlike the Card branch, the motion type comes from the server reply, and the
				// first card in that reply is also stored on newInfo.
				System.Action<DebrisModel.Param> onSuccess = (DebrisModel.Param ret) =>
				{
					newInfo.m_Card = ret.card[0];

					int motionType = (int)ret.card[0].motionType;

					CharacterManager.I.RequestLoadIconDetailChara(newInfo.cardId, motionType, (AssetsModel assets) =>
						{
							m_PlaceItemObject.SetActive(true);
							m_PlayerModel = CharacterManager.I.CreatePlayer(newInfo.cardId, Vector3.zero, Quaternion.identity, CardModel.Param.JobStyleScene.Inn);
							if (m_PlayerModel != null)
							{
								m_PlayerModel.gameObject.name = "Player";
								m_PlayerModel.gameObject.layer = LayerMask.NameToLayer ("WCAT_UI (3D)");
								m_PlayerModel.SetupWeapon (WeaponModel.GetDefaultWeapon ((WeaponType)((newInfo.cardId / 100000) % 10)));
								m_PlayerModel.motionType = motionType;

								CharacterManager.I.AttachPlayerAnimationSoulBoard(m_PlayerModel);

								m_PlayerModel.PlayMotionIdle();
								m_PlayerModel.IsGravity = false;
								
								m_PlayerModel.baseData = new InGameManager.Data();
								m_PlayerModel.baseData.questData = new StageObject.QuestData();
								
								m_PlayerModel.Hp = m_PlayerModel.MaxHp = 100;
								m_PlayerModel.TeamID = 0;
								
								m_PlayerModel.gameObject.SetActive(true);
								
								m_PlayerModel.transform.parent = m_PlaceItemObject.transform;
								m_PlayerModel.transform.localScale = Vector3.one * 640;
								m_PlayerModel.transform.localPosition = new Vector3(0, -650, 2800);
								m_PlayerModel.transform.localRotation = m_PlayerModel.TargetRotate = Quaternion.Euler(0, 180, 0);
								
								m_PlayerModel.HideWeapon ();

								Util.SetLayerInChildren(m_PlayerModel.transform, "WCAT_UI (3D)");
							}
						});
				};

				// Chain: server preview request, then onSuccess, then the character asset load,
				// then the same build steps as the Card branch.
				this.RequestCardInfo(info.TryValueToId(info.entityValue),onSuccess);
			}
			else
			{
	            m_PlaceItemObject.SetActive(true);
				if(null != m_PlayerModel)
				{
					
					m_PlayerModel.gameObject.SetActive(true);
					m_PlayerModel.PlayMotionIdle();
				}

			}
			break;
		}
		case VipRewardTemplate.TypeIndex.Item:
		{
			// Item groups other than those handled below leave the path empty and show only the
			// labels.
			string modelPath = "";
			switch(info.Group)
			{
			// Rune items get an instantiated 3D model, which Update rotates.
			case ItemModel.Param.CategoryGroup.Rune:
				modelPath = ItemModel.GetModelPath( info.iId );

				if(m_LastLoadedmodelPath != modelPath)
				{
					if(m_ModelObject != null)
					{
						GameObject.Destroy(m_ModelObject);
						m_ModelObject = null;
					}
					
					m_LastLoadedmodelPath = modelPath;
					ResourceManager.I.LoadAsyncRequest(modelPath, this, asset =>
				    {
						Object obj = asset.asset;
						if (obj == null) return;

						m_PlaceItemObject.SetActive(true);

						m_ModelObject = GameObject.Instantiate(obj) as GameObject;
						m_ModelObject.gameObject.SetActive(true);

						m_ModelObject.transform.parent = m_PlaceItemObject.transform;
						m_ModelObject.transform.localPosition = new Vector3(0, -300, 2800);
						m_ModelObject.transform.localRotation = Quaternion.Euler(0, -135, 0);
						m_ModelObject.transform.localScale = Vector3.one * 640;

						Util.SetLayerInChildren(m_ModelObject.transform, "WCAT_UI (3D)");

					});
				}
				else
				{
		            m_PlaceItemObject.SetActive(true);
					if(null != m_ModelObject)
					{
						m_ModelObject.gameObject.SetActive(true);
					}

				}
				break;

			// Consumption items show their large image in the texture widget.
			case ItemModel.Param.CategoryGroup.Consumption:

				modelPath = ItemModel.GetLargeImagePath( info.iId );
				if(m_LastLoadedmodelPath != modelPath)
				{
					if(m_PlaceItemTexture != null)
					{
						m_PlaceItemTexture.mainTexture = null;
					}
					m_LastLoadedmodelPath = modelPath;
					ResourceManager.I.LoadAsyncRequest(modelPath, this, asset =>
					{
						m_PlaceItemTexture.mainTexture = null;
						if (m_PlaceItemTexture != null)
						{
							m_PlaceItemTexture.mainTexture = asset.asset as Texture;
							m_PlaceItemTexture.gameObject.SetActive(true);
						}
					});
				}
				else
				{
					m_PlaceItemTexture.gameObject.SetActive(true);
				}
				break;

			// Debris items are shown by switching to the matching fragment type and opening again.
			// The return skips the rest of this call, since the nested Open redoes the reset and
			// sets m_CurrentType.
			case ItemModel.Param.CategoryGroup.Debris_Character:
				{
					info.Type = VipRewardTemplate.TypeIndex.CardFragment;
					Open(info, onClose);
					return;
				}
			case ItemModel.Param.CategoryGroup.Debris_Weapon:
				{
					info.Type = VipRewardTemplate.TypeIndex.WeaponFragment;
					Open(info, onClose);
					return;
				}
			}
			break;
		}
		case VipRewardTemplate.TypeIndex.Weapon:
		case VipRewardTemplate.TypeIndex.WeaponFragment:
		{
			// The debris icon appears only for weapon fragments.
			m_DebrisIcon.gameObject.SetActive(info.Type == VipRewardTemplate.TypeIndex.WeaponFragment );
			// The debris lookup runs for both weapon types, but its result is used for the id only
			// for fragments.
			DebrisWeaponModel newInfo = GAME_GLOBAL.I.CachedDebrisData.GetWeaponDebrisSimple (info.TryValueToId (info.entityValue), info.Num);

			int weaponId = info.Type != VipRewardTemplate.TypeIndex.WeaponFragment ? info.wId : newInfo.weaponId;
			string modelPath = WeaponModel.GetModelPath( weaponId, false );
			List<string> modelPaths = new List<string>();

			modelPaths.Add(modelPath);
			
			WeaponModel.Param weaponParam = new WeaponModel.Param();
			weaponParam.wId = weaponId;
			
			// Double swords need a second model (the true flag), so both paths load before the
			// callback runs.
			if(weaponParam.WeaponType == WeaponType.DoubleSword)
			{
				modelPaths.Add(WeaponModel.GetModelPath( weaponId, true ));
			}
			
			// Only the first model path is compared and recorded for reuse.
			if(m_LastLoadedmodelPath != modelPath)
			{
				if(m_WeaponModel != null)
				{
					GameObject.Destroy(m_WeaponModel.model);
					if(m_WeaponModel.model2 != null)
					{
						GameObject.Destroy(m_WeaponModel.model2);
					}
					
					m_WeaponModel = null;
				}
							
				m_LastLoadedmodelPath = modelPath;

				ResourceManager.I.LoadAsyncRequest(modelPaths, this, assets =>
				{
					m_PlaceItemObject.SetActive(true);

					// Temporary container position; the type switch below replaces it in every
					// case.
					m_PlaceItemObject.transform.localPosition = new Vector3(5000, -300, 2800);
					m_WeaponModel = new Weapon();
					m_WeaponModel.SetupModel (weaponId);
						
					m_WeaponModel.model.transform.parent = m_PlaceItemObject.transform;
					
					m_WeaponModel.model.transform.localScale = Vector3.one * 640;


					// The weapon type comes from a digit of the weapon id, with a smaller divisor
					// than for cards: 123456 / 10000 = 12, and 12 % 10 = 2.
					switch((WeaponType)((weaponId / 10000) % 10))
					{
					case WeaponType.Sword:
						m_PlaceItemObject.transform.localPosition = new Vector3 (5000, -154.2f, 1900);	
						// Sword, Axe, Bow, Rod and the default case set a world rotation; Glove,
						// DoubleSword and Spear set local rotations.
						m_WeaponModel.model.transform.rotation = Quaternion.Euler(300, 0, 15);
						m_WeaponModel.model.transform.localPosition = new Vector3(0, -43, 0);
						break;
					case WeaponType.Glove:
				m_PlaceItemObject.transform.localPosition =new Vector3 (5000, -200, 1800);	

						m_WeaponModel.model.transform.localPosition = new Vector3(-18, 62f, -8f);
						m_WeaponModel.model.transform.localRotation = Quaternion.Euler(288, 246.5f, 128.6f);

						// Glove places a second model under the container; its negative Y scale
						// mirrors it.
						m_WeaponModel.model2.transform.parent = m_PlaceItemObject.transform;
					
						m_WeaponModel.model2.transform.localScale = new Vector3(100, -100, 100);
						m_WeaponModel.model2.transform.localRotation = Quaternion.Euler(309, 246.7f, 122.8f);
						m_WeaponModel.model2.transform.localPosition = new Vector3(-13, 44.1f, 9.2f);


					break;
					case WeaponType.DoubleSword:
						m_PlaceItemObject.transform.localPosition =new Vector3 (4996, -93, 1410);	

						m_WeaponModel.model.transform.localPosition = new Vector3(3, -12f, 0f);
						m_WeaponModel.model.transform.localRotation = Quaternion.Euler(36f, 90f, 270f);
						m_WeaponModel.model.transform.localScale = Vector3.one * 150;
						
						m_WeaponModel.model2.transform.parent = m_PlaceItemObject.transform;
						m_WeaponModel.model2.transform.localPosition = new Vector3(15, 24, 12);
						m_WeaponModel.model2.transform.localRotation = Quaternion.Euler(60f, 90f, 270f);
						m_WeaponModel.model2.transform.localScale = Vector3.one * 150;

					break;
					case WeaponType.Axe:
				m_PlaceItemObject.transform.localPosition = new Vector3 (5000, -200, 2500);	
						m_WeaponModel.model.transform.rotation = Quaternion.Euler(300, 0, 15);
						m_WeaponModel.model.transform.localPosition = new Vector3(0, 30, 0);





					break;
					case WeaponType.Bow:
				m_PlaceItemObject.transform.localPosition =new Vector3 (5000, -200, 2005);

						m_WeaponModel.model.transform.rotation = Quaternion.Euler(300, 0, 15);
						m_WeaponModel.model.transform.localPosition = new Vector3(0, 55, 0);



					break;
					case WeaponType.Spear:
				m_PlaceItemObject.transform.localPosition =new Vector3 (5000, -317.6f, 2200);


						m_WeaponModel.model.transform.rotation = Quaternion.Euler(281, 185, 350);
						m_WeaponModel.model.transform.localPosition = new Vector3(0, 30, 0);





					break;
					case WeaponType.Rod:
				m_PlaceItemObject.transform.localPosition =new Vector3 (5000, -100, 2000);


						m_WeaponModel.model.transform.rotation = Quaternion.Euler(300, 0, 15);
						m_WeaponModel.model.transform.localPosition = new Vector3(0, -26, 0);




					break;
						default:
				m_PlaceItemObject.transform.localPosition = new Vector3 (5000, -300, 2805);	
						m_WeaponModel.model.transform.rotation = Quaternion.Euler(300, 0, 15);
						m_WeaponModel.model.transform.localPosition = new Vector3(0, 0, 0);
					break;
					}
					
					// The UI layer is applied to both models so the preview draws with the panel.
					Util.SetLayerInChildren(m_WeaponModel.model.transform, "WCAT_UI (3D)");
					if(m_WeaponModel.model2 != null)
					{
						Util.SetLayerInChildren(m_WeaponModel.model2.transform, "WCAT_UI (3D)");
					}

				},true);
						
					
					
			}
			else
			{
	            m_PlaceItemObject.SetActive(true);

				switch((WeaponType)((weaponId / 10000) % 10))
				{
				case WeaponType.Sword:
					m_PlaceItemObject.transform.localPosition = new Vector3 (5000, -154.2f, 1900);
					break;
				case WeaponType.Glove:
					m_PlaceItemObject.transform.localPosition = new Vector3 (5000, -200, 1800);
					break;
				case WeaponType.DoubleSword:
					m_PlaceItemObject.transform.localPosition = new Vector3 (4996, -93, 1410);
					break;
				case WeaponType.Axe:
					m_PlaceItemObject.transform.localPosition = new Vector3 (5000, -200, 2500);
					break;
				case WeaponType.Bow:
					m_PlaceItemObject.transform.localPosition = new Vector3 (5000, -200, 2005);
					break;
				case WeaponType.Spear:
					m_PlaceItemObject.transform.localPosition = new Vector3 (5000, -317.6f, 2200);
					break;
				case WeaponType.Rod:
					m_PlaceItemObject.transform.localPosition = new Vector3 (5000, -100, 2000);
					break;
				default:
					m_PlaceItemObject.transform.localPosition = new Vector3 (5000, -300, 2805);
					break;
				}

				// Both weapon models were hidden at the start of Open and are shown again here.
				if(m_WeaponModel != null)
				{
					
					m_WeaponModel.model.gameObject.SetActive(true);
					if(null != m_WeaponModel.model2)
						m_WeaponModel.model2.gameObject.SetActive(true);
				}

			}

			break;
		}
		case VipRewardTemplate.TypeIndex.Building:
		{
			// Buildings are a flat image; the widget stays hidden until the new texture arrives,
			// and Update does not rotate it.
			string modelPath = BuildingModel.BuildingInfo.GetLargeImagePath(info.buildingModelId);
			if(m_LastLoadedmodelPath != modelPath)
			{
				if(m_PlaceItemTexture != null)
				{
					m_PlaceItemTexture.mainTexture = null;
				}
				
				m_LastLoadedmodelPath = modelPath;
				m_PlaceItemTexture.gameObject.SetActive(false);
				ResourceManager.I.LoadAsyncRequest(modelPath, this, asset =>
	            {
					// A null reply leaves the texture widget hidden.
					if (asset == null) return;

					if (m_PlaceItemTexture != null)
					{
						m_PlaceItemTexture.mainTexture = null;
						m_PlaceItemTexture.mainTexture = asset.asset as Texture;
						m_PlaceItemTexture.gameObject.SetActive(true);
					}
				});
			}
			else
			{
				m_PlaceItemTexture.gameObject.SetActive(true);
			}
			break;
		}

		case VipRewardTemplate.TypeIndex.Package:
		{
			// The package model path comes straight from the reward data; the model is
			// instantiated but kept still by UpdateItemRotation.
			string modelPath = info.pModelPath;

			if(m_LastLoadedmodelPath != modelPath)
			{
				if(m_ModelObject != null)
				{
					GameObject.Destroy(m_ModelObject);
					m_ModelObject = null;
				}
				
				m_LastLoadedmodelPath = modelPath;
				ResourceManager.I.LoadAsyncRequest(modelPath, this, asset =>
				                                   {
					Object obj = asset.asset;
					if (obj == null) return;
					
					m_PlaceItemObject.SetActive(true);
					m_ModelObject = GameObject.Instantiate(obj) as GameObject;
					m_ModelObject.gameObject.SetActive(true);
					
					m_ModelObject.transform.parent = m_PlaceItemObject.transform;
					m_ModelObject.transform.localPosition = new Vector3(0, -300, 3200);
					m_ModelObject.transform.localRotation = Quaternion.Euler(16, 160, 340f);
					m_ModelObject.transform.localScale = Vector3.one * 640;
					
					Util.SetLayerInChildren(m_ModelObject.transform, "WCAT_UI (3D)");
					
				});
			}
			else
			{
				m_PlaceItemObject.SetActive(true);
				if(m_ModelObject != null)
				{
					m_ModelObject.gameObject.SetActive(true);
				}
				
			}
			break;
		}

		case VipRewardTemplate.TypeIndex.Gold:
        case VipRewardTemplate.TypeIndex.Crystal:
        case VipRewardTemplate.TypeIndex.Soul:
		{
			// Gold, crystal and soul each map to a fixed image path.
			string modelPath = GetVipRewardPngPath(info.Type);
			if(m_LastLoadedmodelPath != modelPath)
			{
				if(m_PlaceItemTexture != null)
				{
					m_PlaceItemTexture.mainTexture = null;
				}
				m_LastLoadedmodelPath = modelPath;
				ResourceManager.I.LoadAsyncRequest(modelPath, this, asset =>
				   {
						m_PlaceItemTexture.mainTexture = null;
						if (m_PlaceItemTexture != null)
						{
							m_PlaceItemTexture.mainTexture = asset.asset as Texture;
							m_PlaceItemTexture.gameObject.SetActive(true);
						}
				});
			}
			else
			{
				m_PlaceItemTexture.gameObject.SetActive(true);
			}
			break;
		}
		}
	}

	/// <summary>
	/// Returns an empty string for any type without its own image.
	/// </summary>
	public	string	GetVipRewardPngPath(VipRewardTemplate.TypeIndex type)
	{
		switch(type)
		{
		case VipRewardTemplate.TypeIndex.Crystal:		return "TexturesDL/Details/vip_item_crystal.png";
		case VipRewardTemplate.TypeIndex.Soul:			return "TexturesDL/Details/vip_item_soul.png";
		case VipRewardTemplate.TypeIndex.Gold:			return "TexturesDL/Details/vip_item_gold.png";
		}

		return string.Empty;
	}

	/// <summary>
	/// Sends the card fragment id as a string with an empty weapon fragment. On error, a Yes/No
	/// dialog either retries with the same arguments (as often as the user chooses Yes) or closes
	/// the parent detail panel and moves to the fatal scene. On success, the result goes to
	/// onComplete.
	/// </summary>
	private void RequestCardInfo(int cId, System.Action<DebrisModel.Param> onComplete)
	{
		DebrisModelSendParam param = new DebrisModelSendParam();
		param.card_fragment = cId.ToString();
		param.weapon_fragment = string.Empty;

		NetworkManager.I.Request<DebrisModelSendParam, DebrisModel>("ajax/fragment/fragmentpreview", param, ret =>
		{
			if (ret.Error != App.Network.Error.NONE)
			{
				UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, sel =>
				{
					if (sel == Dialog.Result.Yes)
					{
						this.RequestCardInfo(cId, onComplete);
					}
					else
					{
						// Looks for a UI_VipDetail on this panel's direct parent and closes it
						// only if one is found.
						var upper = this.gameObject.transform.parent.gameObject.GetComponent<UI_VipDetail> ();
						if (null != upper) {
							upper.Close ();
						}

						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
				return;
			}

			// Only reached when the request returned no error.
			onComplete(ret.result);	

		}, string.Empty, 0);
	}
}
