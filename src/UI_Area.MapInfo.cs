/*
 * Nested serializable holders for the area screen, each pairing Inspector-set objects with the
 * iTween transitions that move them. MapInfo blurs the 3D map view in or out by tweening one value
 * between 0 and 1. That value drives both the camera's BlurEffect spread and the overlay texture's
 * alpha, and MapInfo also manages the render texture that camera draws into. EventSelectInfo and
 * LocationInfo slide a title, a staggered list of items and buttons between offset and rest
 * positions, then call the caller's onComplete from a chosen list tween. LocationInfo also grows
 * or shrinks a shared background before or after its list moves, and ChapterTitleInfo only holds
 * timing and easing values.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using JsonFx;
using UnityEng = UnityEngine;

public partial class UI_Area : UIController
{
	/// <summary>
	/// Scene references and tuning for the map view. The blur animations rely on
	/// m_3DCameraRenderTexture carrying both a BlurEffect and a Camera component.
	/// </summary>
	[System.Serializable]
	public class MapInfo
	{
		public GameObject m_Buttons;
		public UIButton m_ButtonWorld;
		public UI_EventBanner m_rechargeBanner;
		public UIButton m_ButtonEventExit;
		[UnityEngine.SerializeField]
		public float m_EaseTimeBlurIn = 0.3f;
		[UnityEngine.SerializeField]
		public iTween.EaseType m_EaseTypeBlurIn = iTween.EaseType.linear;
		[UnityEngine.SerializeField]
		public float m_EaseTimeBlurOut = 0.2f;
		[UnityEngine.SerializeField]
		public iTween.EaseType m_EaseTypeBlurOut = iTween.EaseType.linear;

		/// <summary>
		/// Looked up with Shader.Find in both forward animations. Unity returns null there if the
		/// shader is not part of the build.
		/// </summary>
		private string mBlurShaderName = "Hidden/BlurEffectConeTap";

		public UIButton	m_ButtonCoop;
		public UIButton	m_ButtonExplore;
		public GameObject m_ButtonTownMission;
		public UILabel	m_LabelExploreBadge;
		public GameObject	m_ExploreBadgeObj;
		public UI_EventBanner m_EventBanner;
		public QuestListModel.Param.Banner m_Banner;
		public UIPanel	m_3DRoot;
		public Camera	m_3DCamera;
		public Camera	m_3DCameraRenderTexture;
		public Camera	m_2DCamera;
		public UITexture m_BG;
		public GameObject	m_scrollView;
		public UITexture	m_Map;
		public UITexture	m_Holizon;
		public RenderTexture	m_BlurRtRes;
		public UITexture	m_BlurRT;
		public UITexture	m_BlurBack;
		public List<MapEvent> m_Events = new List<MapEvent>();
		public GameObject	m_CharacterAdjust;
		public iTweenPath	m_TweenPath;
		public Player		m_Character;
		public Collider	m_FrontalCollider;
		public float	m_PinchThreshold = 1.0f;

		public float	m_CharaSlantDefault = -66f;
		public float	m_CharaSlantSpecify = -45f;
		public Vector3 m_TestCharaPosAdjust = new Vector3(40f, -40f, 0f);
		/// <summary>
		/// Area whose character uses the steeper slant. With area 7 current, m_CharaSlant yields
		/// -45; any other area yields -66.
		/// </summary>
		public int	m_SpecifyAreaID = 7;
		private int	m_XmasAreaID = 1000031;
		/// <summary>
		/// Reads the current area from the global data manager on every access, so the result
		/// follows area changes without being cached.
		/// </summary>
		public bool IsSpecifyArea { get { return GlobalDataManager.I.m_CurrentArea.areaId == m_SpecifyAreaID; } }
		public bool IsXmasArea { get { return GlobalDataManager.I.m_CurrentArea.areaId == m_XmasAreaID; } }
		public float m_CharaSlant { get { return IsSpecifyArea ? m_CharaSlantSpecify : m_CharaSlantDefault; } }


		public class MapEvent
		{
			public int m_LocationNo;
			public MapEvent()
			{
			}
			public MapEvent(int locationNo)
			{
				m_LocationNo = locationNo;
			}
		}
		/// <summary>
		/// Detaches the background, map and horizon textures from their UITextures so they no
		/// longer draw or hold a reference here.
		/// </summary>
		public void ResetTexture()
		{
			m_BG.mainTexture = null;
			m_Map.mainTexture = null;
			m_Holizon.mainTexture = null;
		}
		/// <summary>
		/// Reverses AnimateToForWard by tweening from 1 to 0. Blur spread and overlay alpha fall
		/// together over m_EaseTimeBlurOut. When the tween ends, the blur component is disabled,
		/// the overlay is hidden and the 2D camera comes back before onComplete runs. onComplete
		/// must be non-null, because it is invoked without a check.
		/// </summary>
		public void AnimateFromForWard(Action onComplete)
		{
			float delayTime = m_EaseTimeBlurOut;
			BlurEffect blur3d =  m_3DCameraRenderTexture.gameObject.GetComponent<BlurEffect>();
			m_3DCameraRenderTexture.gameObject.SetActive(true);
			// The static blurred backdrop shown at the end of AnimateToForWard is hidden again, so
			// the live blurred render texture is what fades out.
			m_BlurBack.gameObject.SetActive(false);
			blur3d.blurShader = Shader.Find(mBlurShaderName);
			blur3d.blurSpread = 1f;
			blur3d.iterations = 3;
			m_BlurRT.alpha = 1f;

			Action<float> onUpdate =
				(val) => {
					blur3d.blurSpread = val;
					m_BlurRT.alpha = val;
				};
				
			Action onFinishBGBlur =
				() => {
					blur3d.enabled = false;
					m_BlurRT.gameObject.SetActive(false);
					m_2DCamera.gameObject.SetActive(true);
					onComplete.Invoke();
				};
				
				// The tween targets the blur camera's GameObject, so it lives on that object and
				// needs it active, which the lines above ensure.
				iTween.ValueTo( blur3d.gameObject,
					iTween.Hash(
						"from",	1,
						"to",		0,
						"time",	delayTime,
						"easeType",	m_EaseTypeBlurOut,
						"oncomplete",onFinishBGBlur,
						"onupdate",	onUpdate));
		}

		/// <summary>
		/// Fades the blurred 3D view in over m_EaseTimeBlurIn, tweening blur spread and overlay
		/// alpha from 0 to 1 together. The 2D camera is switched off for the duration. When the
		/// tween finishes, the live render camera is switched off and m_BlurBack takes its place
		/// before onComplete is invoked.
		/// </summary>
		public void AnimateToForWard(Action onComplete)
		{	
			//3Dロード中のRT表示をBG
			if(GAME_GLOBAL.IsHD()) {
				// On HD only, the camera and the overlay share a RenderTexture loaded from
				// Resources. If the load fails, both keep whatever target they already had, such
				// as one made by CreateBlurRtTexture.
				string fp = "Common/Textures/";
				fp += "AreaBG";
				RenderTexture bgTex = Resources.Load<RenderTexture>(fp);
				if(bgTex != null) {
					m_3DCameraRenderTexture.targetTexture = bgTex;
					m_BlurRT.mainTexture = bgTex;
				}
			}
			float delayTime = m_EaseTimeBlurIn;			
			BlurEffect blur3d =  m_3DCameraRenderTexture.gameObject.GetComponent<BlurEffect>();
			m_3DCameraRenderTexture.gameObject.SetActive(true);
			// Enabled here because AnimateFromForWard disables it on finish, so a second forward
			// transition needs it switched back on.
			blur3d.enabled = true;
			m_BlurRT.gameObject.SetActive(true);
			m_BlurBack.gameObject.SetActive(false);
			m_2DCamera.gameObject.SetActive(false);

			blur3d.blurShader = Shader.Find(mBlurShaderName);
			blur3d.blurSpread = 0f;
			blur3d.iterations = 3;

			// Starting at alpha 0 and spread 0 keeps the first frame identical to the unblurred
			// view before the tween ramps both up.
			m_BlurRT.alpha = 0f;

			Action<float> onUpdate =
				(val) => {
					blur3d.blurSpread = val;
					m_BlurRT.alpha = val;
				};
				
			Action onFinishBGBlur =
				() => {
					m_3DCameraRenderTexture.gameObject.SetActive(false);
					m_BlurBack.gameObject.SetActive(true);
					onComplete.Invoke();
				};
				
				iTween.ValueTo( blur3d.gameObject,
					iTween.Hash(
						"from",	0,
						"to",		1,
						"time",	delayTime,
						"easeType",	m_EaseTypeBlurIn,
						"oncomplete",onFinishBGBlur,
						"onupdate",	onUpdate));
		}

		public void AnimateFromBackWard(Action onComplete)
		{
		}
		public void AnimateToBackWard(Action onComplete)
		{
		}
		/// <summary>
		/// Gives the render camera a fresh 1024x1024 ARGB32 target with a 24-bit depth buffer and
		/// shows it on m_BlurRT. The previous texture is destroyed first, so repeated calls do not
		/// pile up render textures.
		/// </summary>
		public void CreateBlurRtTexture()
		{
			DestroyBlurRtTexture();
			m_BlurRtRes = new RenderTexture(1024,1024,24,RenderTextureFormat.ARGB32);
			Camera activeCamera = m_3DCameraRenderTexture.gameObject.GetComponent<Camera>();		
			activeCamera.targetTexture = m_BlurRtRes;
			m_BlurRT.mainTexture = m_BlurRtRes;
		}
		/// <summary>
		/// Destroys the owned render texture if any. It then clears the camera's target, which in
		/// Unity makes the camera render to the screen again, and clears the overlay's texture. It
		/// is safe to call when nothing was created.
		/// </summary>
		public void DestroyBlurRtTexture()
		{
			Camera activeCamera = m_3DCameraRenderTexture.gameObject.GetComponent<Camera>();	
			if(m_BlurRtRes != null)
			{
				UnityEngine.GameObject.Destroy(m_BlurRtRes);
			}
			m_BlurRtRes = null;
			activeCamera.targetTexture = null;	
			m_BlurRT.mainTexture = null;
		}
	}
	/// <summary>
	/// Layout and tween settings for the event location list. The *Pos fields are rest positions
	/// that the animations return to or offset from.
	/// </summary>
	[System.Serializable]
	public class EventSelectInfo
	{
		public UIPanel			m_EventLocationList;

		public UILabel			m_LabelNotFound;

		public iTween.EaseType		m_EaseTypeImageOut;
		public iTween.EaseType		m_EaseTypeBGOut;
		public iTween.EaseType		m_EaseTypeListItemOut;
		public iTween.EaseType		m_EaseTypeTitleOut;
		public iTween.EaseType		m_EaseTypeButtonOut;

		public iTween.EaseType		m_EaseTypeImageIn;
		public iTween.EaseType		m_EaseTypeBGIn;
		public iTween.EaseType		m_EaseTypeListItemIn;
		public iTween.EaseType		m_EaseTypeTitleIn;
		public iTween.EaseType		m_EaseTypeButtonIn;

		public float 				m_EaseTimeImageOut;
		public float 				m_EaseTimeBGOut;
		public float 				m_EaseTimeListItemOut;
		public float 				m_EaseTimeTitleOut;
		public float 				m_EaseTimeButtonOut;

		public float 				m_EaseTimeImageIn;
		public float 				m_EaseTimeBGIn;
		public float 				m_EaseTimeListItemIn;
		public float 				m_EaseTimeTitleIn;
		public float 				m_EaseTimeButtonIn;

		public float 				m_DelayTimeListItem;
		public float 				m_EaseTitleLeft;
		public float 				m_EaseListItemRight;
		public float 				m_EaseListItemLeft;
		public float 				m_EaseButtonDown;
		public float 				m_EaseBGDown;

		
		public GameObject		m_LocationName;
		public GameObject		m_WindowImageBG;
		public GameObject		m_WindowImage;
		public GameObject		m_WindowList;
		public GameObject		m_BtnBack;

		public UISprite			m_ColliderBG;		
		public GameObject		CommonBG;
		public int				CommonBGHeight;
		
		public Vector3			m_BtnBackPos;
		public Vector3			m_BtnDetailPos;
		public Vector3			m_WindowListPos;
		
		public List<UITexture>	m_TextureAdvertiseBG = new List<UITexture>();
		public List<BoxCollider> m_ColliderAdvertiseBG = new List<BoxCollider>();

		public UIPanel			m_QuestList;
		public List<UI_EventLocationListItem>		m_EventLocationListItems = new List<UI_EventLocationListItem>();
		public List<UI_QuestListItem>		m_QuestListItems = new List<UI_QuestListItem>();
		public int				m_ShowParamIndex = 0;
		/// <summary>
		/// Only this many leading list items are offset for the slide-in, and the completion
		/// callback is tied to the item at index min(count, this) - 1.
		/// </summary>
		public int 				EventLocationListItemTweenCount = 5;
		
		public string NewsUrl = string.Empty ;

		public UISprite			m_SpriteNameBG;
		public UILabel			m_LabelName;

		/// <summary>
		/// Shrinks both duration and stagger delay of the slide-out. For example, an item-out time
		/// of 0.5 becomes 0.2 seconds and a per-item delay of 0.1 becomes 0.04.
		/// </summary>
		private float timescale = 0.4f;

		/// <summary>
		/// Places the back button below its rest position, the title left of where it is now, and
		/// the first few list items to the right. It then tweens all of them home to x 0 or
		/// m_BtnBackPos. List items start m_DelayTimeListItem apart, so item 3 with a 0.1 delay
		/// starts at 0.3 seconds.
		/// </summary>
		public void AnimateFromBackWard(Action onComplete)
		{
			m_BtnBack.transform.localPosition = m_BtnBackPos + Vector3.down * m_EaseButtonDown;
			// The offset is relative to the current position rather than a stored rest value, so
			// the title is expected to be at x 0 when this runs.
			m_LocationName.transform.localPosition = m_LocationName.transform.localPosition + Vector3.left * m_EaseTitleLeft;
			foreach (var item in m_EventLocationListItems.Select((v, i) => new { v, i }))
			{
				if (item.i < EventLocationListItemTweenCount)
				{
					item.v.transform.localPosition = item.v.transform.localPosition + Vector3.right * m_EaseListItemRight;
				}
			}

			iTween.MoveTo(m_LocationName,
			              iTween.Hash("x", 0,
			                          "islocal", true,
			                          "time", m_EaseTimeTitleIn,
			                          "easetype", m_EaseTypeTitleIn));
			// Halts tweens still running on the back button and the items so they cannot keep
			// moving after the caller continues.
			var lastOnComplete = new Action(() =>
			                                {
				iTween.Stop(m_BtnBack.gameObject);
				foreach (var item in m_EventLocationListItems)
				{
					iTween.Stop(item.gameObject);
				}
				onComplete();
			});
			var defaultOnComplete = new Action(() =>
			                                   {
			});
			// An empty list starts no item tweens, so completion is reported right away.
			if (m_EventLocationListItems.Count < 1)
			{
				lastOnComplete();
			}
			else
			{
				// Capped index of the item whose tween ends the sequence. With 3 items it is 2;
				// with 8 items and a tween count of 5 it is 4, and that item and every later one
				// receive lastOnComplete.
				var epmtyIndex = m_EventLocationListItems.Count >= EventLocationListItemTweenCount ? EventLocationListItemTweenCount - 1 : m_EventLocationListItems.Count - 1;
				foreach (var item in m_EventLocationListItems.Select((v, i) => new { v, i }))
				{
					iTween.MoveTo(item.v.gameObject,
					              iTween.Hash("x", 0,
					            		  "islocal", true,
					            		  "time", m_EaseTimeListItemIn,
					            		  "delay", m_DelayTimeListItem * item.i,
					            		  "easetype", m_EaseTypeListItemIn,
					            		  "oncomplete", item.i >= epmtyIndex ? lastOnComplete : defaultOnComplete));
				}
			}
			iTween.MoveTo(m_BtnBack.gameObject,
			              iTween.Hash("position", m_BtnBackPos,
			            		  "islocal", true,
			            		  "time", m_EaseTimeButtonIn));
		}

		/// <summary>
		/// No exit animation here; the caller continues at once.
		/// </summary>
		public void AnimateToBackward(Action onComplete)
		{
			onComplete();
		}

		/// <summary>
		/// Slides every list item left by m_EaseListItemLeft from its current x and drops the back
		/// button below its rest position. Both use timescale-shortened times, so this exit runs
		/// faster than the entry.
		/// </summary>
		public void AnimateToForward(Action onComplete)
		{
			var listItemLeft = Vector3.left * m_EaseListItemLeft;

			var lastOnComplete = new Action(() =>
			                                {
				iTween.Stop(m_BtnBack.gameObject);
				foreach (var item in m_EventLocationListItems)
				{
					iTween.Stop(item.gameObject);
				}
				onComplete();
			});
			var defaultOnComplete = new Action(() =>
			                                   {
			});
			// Same capped index as the slide-in. With an empty list no item tween is started, so
			// lastOnComplete is called at once.
			var emptyIndex = m_EventLocationListItems.Count >= EventLocationListItemTweenCount ? EventLocationListItemTweenCount - 1 : m_EventLocationListItems.Count - 1;
			if (m_EventLocationListItems.Count == 0) lastOnComplete();
			foreach (var item in m_EventLocationListItems.Select((v, i) => new { v, i }))
			{
				var targetPosX = item.v.gameObject.transform.localPosition.x + listItemLeft.x;
				iTween.MoveTo(item.v.gameObject,
				              iTween.Hash("x", targetPosX,
				            		  "islocal", true,
				            		  "time", m_EaseTimeListItemOut * timescale,
				            		  "delay", m_DelayTimeListItem * item.i * timescale,
				            		  "easetype", m_EaseTypeListItemOut,
				            		  "oncomplete", item.i >= emptyIndex ? lastOnComplete : defaultOnComplete));
			}
			iTween.MoveTo(m_BtnBack.gameObject,
			              iTween.Hash("position", m_BtnBackPos + Vector3.down * m_EaseButtonDown,
			            		  "islocal", true,
			            		  "time", m_EaseTimeButtonOut * timescale,
			            		  "easetype", m_EaseTypeButtonOut));
		}

		public void AnimateFromForward(Action onComplete)
		{
			onComplete();
		}

		/// <summary>
		/// Captures rest positions for the back button and list window. Call it while the layout is
		/// undisturbed, because the animations treat these values as home.
		/// </summary>
		public void SetupDefaultPos()
		{
			m_BtnBackPos = m_BtnBack.transform.localPosition;
			m_WindowListPos = m_WindowList.transform.localPosition;
		}

		/// <summary>
		/// Sizes the name plate from the label width plus 150, clamped to 450–600. A 200-wide label
		/// gives 450, a 400-wide label gives 550 and a 500-wide label gives 600.
		/// </summary>
		public void SetLocationName(string locationName)
		{
			m_LabelName.text = locationName;
			var length = 150 + m_LabelName.width;
			var width = Mathf.Clamp(length, 450, 600);
			m_SpriteNameBG.width = width;
		}
	}

	[Serializable]
	public partial class LocationInfo
	{
		/// <summary>
		/// Quest data for the location panel. The quest list animations move m_QuestListItems, not
		/// these entries.
		/// </summary>
		public List<QuestModel.Param>	               m_Quests = new List<QuestModel.Param>();
		public GameObject	LocationPrefabObject{ get; set; }

		public iTween.EaseType		m_EaseTypeImageOut;
		public iTween.EaseType		m_EaseTypeBGOut;
		public iTween.EaseType		m_EaseTypeListItemOut;
		public iTween.EaseType		m_EaseTypeTitleOut;
		public iTween.EaseType		m_EaseTypeButtonOut;

		public iTween.EaseType		m_EaseTypeImageIn;
		public iTween.EaseType		m_EaseTypeBGIn;
		public iTween.EaseType		m_EaseTypeListItemIn;
		public iTween.EaseType		m_EaseTypeTitleIn;
		public iTween.EaseType		m_EaseTypeButtonIn;

		public float 				m_EaseTimeImageOut;
		public float 				m_EaseTimeBGOut;
		public float 				m_EaseTimeListItemOut;
		public float 				m_EaseTimeTitleOut;
		public float 				m_EaseTimeButtonOut;

		public float 				m_EaseTimeImageIn;
		public float 				m_EaseTimeBGIn;
		public float 				m_EaseTimeListItemIn;
		public float 				m_EaseTimeTitleIn;
		public float 				m_EaseTimeButtonIn;

		public float 				m_DelayTimeListItem;
		public float 				m_EaseTitleLeft;
		public float 				m_EaseListItemRight;
		public float 				m_EaseListItemLeft;
		public float 				m_EaseButtonDown;
		public float 				m_EaseBGDown;

		
		public GameObject		m_LocationName;
		public GameObject		m_WindowImageBG;
		public GameObject		m_WindowImage;
		public GameObject		m_WindowList;
		public GameObject		m_BtnBack;
		public GameObject		m_BtnDetail;
		public GameObject		m_ObjWarnNoQuest;

		public UISprite			m_ColliderBG;		
		public GameObject		m_BtnMultibattle;	//マルチバトル
		public HelperViewInfo		nextHelperViewInfo;

		public GameObject		CommonBG;
		public int				CommonBGHeight;
		
		public Vector3			m_BtnBackPos;
		public Vector3			m_BtnDetailPos;
		public Vector3			m_WindowListPos;
		
		public UIPanel			m_QuestList;
		public List<UI_QuestListItem>		m_QuestListItems = new List<UI_QuestListItem>();
		public int				m_ShowParamIndex = 0;
		public int				QuestListItemTweenCount = 5;
		public UISprite			m_SpriteNameBG;
		public UILabel			m_LabelName;

		public UITexture		m_TextureImage;
		/// <summary>
		/// When true, AnimateToBackward skips every tween and only hides the no-quest warning
		/// before completing.
		/// </summary>
		private bool			m_isShorcutAnimationBackward = true;

		public RenderTexture		m_RenderTexture;
		public Shader			m_RenderShader;

		private float timescale = 0.4f;

		/// <summary>
		/// Offsets the list window, buttons, title and quest items and makes the collider backdrop
		/// fully transparent. It can also fade the location image in. It then grows the shared
		/// background from 0 to CommonBGHeight, and only when that tween completes does cFadeIn
		/// slide the title, items and buttons into place.
		/// </summary>
		public void AnimateFromBackWard(Action onComplete, bool locationImageFade = true)
		{
			m_WindowList.transform.localPosition = m_WindowListPos + Vector3.down * m_EaseBGDown;
			m_BtnBack.transform.localPosition = m_BtnBackPos + Vector3.down * m_EaseButtonDown;
			m_BtnDetail.transform.localPosition = m_BtnDetailPos + Vector3.down * m_EaseButtonDown;
			m_LocationName.transform.localPosition = m_LocationName.transform.localPosition + Vector3.left * m_EaseTitleLeft;
			foreach (var item in m_QuestListItems)
			{
				item.transform.localPosition = item.transform.localPosition + Vector3.right * m_EaseListItemRight;
			}

			// Transparent black leaves the collider sprite invisible while it still covers the
			// area it blocks.
			m_ColliderBG.color = new Color( 0f, 0f, 0f, 0f );
			
			if(locationImageFade) {
			
			m_TextureImage.alpha = 0f;								
			var cTextureImage = new Action<float>( (value) =>
				{
					m_TextureImage.alpha = value;
				} );
			iTween.ValueTo( m_TextureImage.gameObject,iTween.Hash( 
				"from", 0f,
				"to", 1f,
				"time", m_EaseTimeImageIn,
				"onupdate", cTextureImage,
				"easetype", m_EaseTypeImageIn ) );
			}
			// Deferred until the background growth ends, so list content never appears over a
			// background that is still expanding.
			var cFadeIn = new Action(
				() => {
					iTween.MoveTo(m_LocationName,
					              iTween.Hash("x", 0,
					                          "islocal", true,
					                          "time", m_EaseTimeTitleIn,
					                          "easetype", m_EaseTypeTitleIn));
					var lastOnComplete = new Action(() =>
						{
							onComplete();
				    	});
					var defaultOnComplete = new Action(() =>
						{
				    	});
					// With no quests, the warning object is shown if assigned and the caller is
					// notified immediately, since no item tween exists to do so.
					if (m_QuestListItems.Count < 1)
					{
						if(m_ObjWarnNoQuest != null) {
							m_ObjWarnNoQuest.SetActive( true );
						}
						lastOnComplete();
					}
					else
					{
						// Same capped index rule as the event list. For example, 2 quests give
						// index 1 and 9 quests give index 4.
						var epmtyIndex = m_QuestListItems.Count >= QuestListItemTweenCount ? QuestListItemTweenCount - 1 : m_QuestListItems.Count - 1;
						foreach (var item in m_QuestListItems.Select((v, i) => new { v, i }))
						{
							iTween.MoveTo(item.v.gameObject,
							              iTween.Hash("x", 0,
							            		  "islocal", true,
							            		  "time", m_EaseTimeListItemIn,
							            		  "delay", m_DelayTimeListItem * item.i,
							            		  "easetype", m_EaseTypeListItemIn,
							            		  "oncomplete", item.i >= epmtyIndex ? lastOnComplete : defaultOnComplete));
						}
					}
					iTween.MoveTo(m_BtnBack.gameObject,
					              iTween.Hash("position", m_BtnBackPos,
					            		  "islocal", true,
					            		  "time", m_EaseTimeButtonIn));
					// The detail button uses the background-in duration rather than the button-in
					// one.
					iTween.MoveTo(m_BtnDetail.gameObject,
					              iTween.Hash("position", m_BtnDetailPos,
					            		  "islocal", true,
					            		  "time", m_EaseTimeBGIn));
				});


			// HeightLocationImg is set before the tween begins so the background component has its
			// target height while Height is animated.
			var bg = CommonBG.GetComponent<UI_CommonBG>();
			bg.HeightLocationImg = CommonBGHeight;
			Action<float> commonBG =
				( val ) => {
				bg.Height = val;
			};
				
			
			iTween.ValueTo( CommonBG.gameObject, iTween.Hash(
				"from",	(float)0,
				"to",		CommonBGHeight,
				"time",	m_EaseTimeBGIn,
				"onupdate",	commonBG,
				"oncomplete",	cFadeIn,
				"easetype",	m_EaseTypeBGIn) );
		}
		/// <summary>
		/// Unless the shortcut flag is set, the title and quest items slide out first, with items
		/// moving right by m_EaseListItemRight. When the last item's tween ends, the image fades
		/// from 1 to 0 and the background shrinks to 0, and onComplete runs only after the shrink
		/// finishes.
		/// </summary>
		public void AnimateToBackward(Action onComplete)
		{
			if(m_isShorcutAnimationBackward == true) {
				if(m_ObjWarnNoQuest != null) {
					m_ObjWarnNoQuest.SetActive( false );
				}
				onComplete();
				return;
			}
            iTween.MoveTo(m_LocationName,
                iTween.Hash("x", -m_EaseTitleLeft,
                    "islocal", true,
                    "time", m_EaseTimeTitleOut,
                    "easetype", m_EaseTypeTitleOut));

			var listItemLeft = Vector3.right * m_EaseListItemRight;
			var lastOnComplete = new Action(() =>
			                                {
				// Alpha is forced to 1 so the fade-out below always starts from a fully visible
				// image, even if the fade-in never finished.
				m_TextureImage.alpha = 1f;
				if(m_ObjWarnNoQuest != null) {
					m_ObjWarnNoQuest.SetActive( false );
				}
				var onFinishCommon = new Action(() =>
				    onComplete()
				);
				
				Action<float> onUpdate =
					(value) => {
						m_TextureImage.alpha = value;
					};
				iTween.ValueTo(m_TextureImage.gameObject,
					iTween.Hash("from", 1f,
						"to", 0f,
						"time", m_EaseTimeImageOut,
						"onupdate", onUpdate,
						"easetype", m_EaseTypeImageOut));
						
				var bg = CommonBG.GetComponent<UI_CommonBG>();
				bg.HeightLocationImg = CommonBGHeight;
				Action<float> commonBG =
					( val ) => {
					bg.Height = val;
				};
				iTween.ValueTo(CommonBG.gameObject,
					iTween.Hash("from", CommonBGHeight,
						"to", 0,
						"time", m_EaseTimeBGOut,
						"onupdate", commonBG,
						"oncomplete", onFinishCommon,
						"easetype", m_EaseTypeBGOut));
						
			});
			// With no items there is no last tween to trigger the exit, so it is run directly
			// here.
			if ( m_QuestListItems.Count == 0 ) lastOnComplete();
			var defaultOnComplete = new Action(() =>
			                                   {
			});
			
			foreach (var item in m_QuestListItems.Select((v, i) => new { v, i }))
			{
				var targetPosX = item.v.gameObject.transform.localPosition.x + listItemLeft.x;
				iTween.MoveTo(item.v.gameObject,
				              iTween.Hash("x", targetPosX,
				            		  "islocal", true,
				            		  "time", m_EaseTimeListItemOut,
				            		  "delay", m_DelayTimeListItem * item.i,
				            		  "easetype", m_EaseTypeListItemOut,
				            		  "oncomplete", item.i >= m_QuestListItems.Count - 1 ? lastOnComplete : defaultOnComplete));
			}
			iTween.MoveTo(m_BtnBack.gameObject,
			              iTween.Hash("position", m_BtnBackPos + Vector3.down * m_EaseButtonDown,
			            		  "islocal", true,
			            		  "time", m_EaseTimeButtonOut));
			iTween.MoveTo(m_BtnDetail.gameObject,
			              iTween.Hash("position", m_BtnDetailPos + Vector3.down * m_EaseButtonDown,
			            		  "islocal", true,
			            		  "time", m_EaseTimeButtonOut));
		}
	}
	public partial class ChapterTitleInfo
	{
		/// <summary>
		/// Timing and easing defaults for the chapter title. They are serialized, so Inspector
		/// values override them.
		/// </summary>
		[UnityEngine.SerializeField]
		public float m_EaseTimeTitleIn = 0.5f;
		[UnityEngine.SerializeField]
		public iTween.EaseType m_EaseTypeTitleIn = iTween.EaseType.linear;
		[UnityEngine.SerializeField]
		public float m_KeepTime = 1.2f;
		[UnityEngine.SerializeField]
		public float m_EaseTimeTitleOut = 0.8f;
		[UnityEngine.SerializeField]
		public iTween.EaseType m_EaseTypeTitleOut = iTween.EaseType.linear;
		[UnityEngine.SerializeField]
		public float m_EaseTimeBGOut = 0.8f;
		[UnityEngine.SerializeField]
		public iTween.EaseType m_EaseTypeBGOut = iTween.EaseType.linear;
	}
}
