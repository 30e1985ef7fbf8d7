/*
 * Shows a god-gacha banner with up to three card previews and a rotating 3D preview of each
 * character in the CHARACTER pool. The preview is rendered through modelCamera into a texture that
 * the information panel shows. Setup must run before the first Update, because Update reads
 * m_GodGachaMaster from its first frame. Update drives a step machine that loads a character,
 * shows it, turns it for ten seconds, plays an exit action and then loads the next one, wrapping
 * at the end of the pool. The button layer is built separately by SetupGachaButton, and its clicks
 * reach OnButton, which passes them on to m_OnButton.
 */
using UnityEngine;
using System.Linq;
using DeviceKit;
using System.Collections.Generic;
using Message;

using GachaAssets = GachaModel.GachaAssets;

public class UI_GachaFragmentCrystal : FeatureBase
{
	public const string UI_PATH = "UI_GachaFragmentCrystal";

	/// <summary>
	/// Load requests assets and moves to Loading, whose async callback sets Start. Start builds the
	/// preview, Open resets the timer, and Idle rotates and cycles. Close waits until the exit
	/// action's callback sets Load again, and it is final when the pool is missing or empty.
	/// </summary>
	enum Step
	{
		Load,
		Loading,
		Start,
		Open,
		Idle,
		Close,
	}
	private Step step = Step.Load;

	[SerializeField] private UI_GachaFragmentInformation information;
	[SerializeField] private GameObject modelRoot;
	[SerializeField] private Camera modelCamera;
	[SerializeField] private UISprite m_SpriteTop;
	[SerializeField] private UISprite m_SpriteBottom;

	public System.Action<UI_GachaFragmentCrystal> m_OnButton;

	protected List<UI_GachaFragmentCardDetail> dailyList = new List<UI_GachaFragmentCardDetail>();
	UI_GachaFragmentButton m_GachaButtonLayer;
	
	public GodGachaMaster m_GodGachaMaster{ get; set; }
	Player player = null;
	private RenderTexture m_RenderTextureChara = null;
	private float timer = 0.0f;
	/// <summary>
	/// Index into the CHARACTER pool's items for the character on show; Setup resets it and it
	/// wraps to 0 after the last one.
	/// </summary>
	private int dispCharaInfoId = 0;

	public int gachaNo;

	public void Setup(GodGachaMaster gm, int num)
	{
		m_GodGachaMaster = gm;
		dispCharaInfoId = 0;
		gachaNo = num;
		
		if(m_GodGachaMaster.pools.Find(o => o.type == GodGachaMaster.GodGachaMasterItemType.CHARACTER_ID) == null)
			return;
		// Only indices 0 to 2 become cards, placed at x -270, -140 and -10 at 0.75 scale. Their
		// depths are 1, 2 and 3, so later cards draw on top.
		foreach(var card in m_GodGachaMaster.pools.Find(o => o.type == GodGachaMaster.GodGachaMasterItemType.CHARACTER_ID).items.Select((v,i)=>new{v,i}))
		{
			if(card.i > 2)
				break;
			var detail = CNFeatureManager.I.AppendUI<UI_GachaFragmentCardDetail>(UI_GachaFragmentCardDetail.UI_PATH, information.groupRoot.transform, null);
			detail.transform.localScale = Vector3.one * 0.75f;
			detail.transform.localPosition = new Vector3(-270 + card.i*130, -15f);
			detail.GetComponent<UITexture>().depth = card.i + 1;
			detail.Setup(card.v.item);
		}
	}

	private void SetupCharaInfo(int id)
	{
		if(m_GodGachaMaster == null) return;
		
		// The 512x512 target is created once and shared by the camera and the panel's view, so
		// later calls only swap the model.
		if(m_RenderTextureChara == null)
		{
			m_RenderTextureChara = new RenderTexture(512, 512, 24, RenderTextureFormat.ARGB32);
			modelCamera.targetTexture = m_RenderTextureChara;
			information.modelView.mainTexture = m_RenderTextureChara;
		}

		if(player != null)
		{
			Destroy(player.gameObject);
			player = null;
		}

		// An index past the pool's end shows the panel without a model, since the old model has
		// already been destroyed.
		if(id >= m_GodGachaMaster.pools.Find(o => o.type == GodGachaMaster.GodGachaMasterItemType.CHARACTER).items.Count)
		{
			information.SetupSimple();
			return;
		}

		var card = m_GodGachaMaster.pools.Find(o => o.type == GodGachaMaster.GodGachaMasterItemType.CHARACTER).items[id].item;
		player = Singleton<CharacterManager>.I.PopGachaPreviewPlayer(card.cId, card.motionType);
		player.dispCamera = modelCamera;
		player.transform.parent = modelRoot.transform;
		player.transform.localScale = Vector3.one * 100f;
		player.transform.localPosition = Vector3.forward;
		player.transform.localRotation = player.TargetRotate = Quaternion.Euler(0, 135f, 0);

		player.HideWeapon();
		information.Setup(card);
		var info = player.PlayActionPath("act_00000009", Character.ActingActionMode.Normal, false);
		info.onCompleteAction = () =>
		{
			// The appear voice plays only for gacha number 0, and only if the model still exists
			// when the action completes.
			if(player != null && gachaNo == 0)
				player.PlayVoice(card.cId, SoundManager.VoiceType.Appear);
		};

		info.ApplyFirstMotion();

		// Places the bottom sprite at the panel's lower edge: with the panel at y 100 and Height
		// 300 it lands at y -200.
		var pos = m_SpriteBottom.transform.localPosition;
		pos.y = information.transform.localPosition.y - information.Height;
		m_SpriteBottom.transform.localPosition = pos;
	}

	private void CloseCharaInfo(System.Action onComplete)
	{
		information.Close( () =>
		{
			if(onComplete != null)
			{
				onComplete();
			}
		});
	}
	
	private void Update()
	{
		switch(step)
		{
		case Step.Load:
			information.Hide();
			if(m_GodGachaMaster.pools.Find(o => o.type == GodGachaMaster.GodGachaMasterItemType.CHARACTER) == null || m_GodGachaMaster.pools.Find(o => o.type == GodGachaMaster.GodGachaMasterItemType.CHARACTER).items.Count < 1)
			{
				step = Step.Close;
				break;
			}
			step = Step.Loading;
			Singleton<CharacterManager>.I.RequestLoadGachaChara(
				m_GodGachaMaster.pools.Find(o => o.type == GodGachaMaster.GodGachaMasterItemType.CHARACTER).items[dispCharaInfoId].item.cId,
				(assets) =>
				{
					step = Step.Start;
				});
			break;
			
		case Step.Loading:
			break;
			
		case Step.Start:
			SetupCharaInfo(dispCharaInfoId);
			// The next character is requested ahead of its turn; the callback is empty because
			// only the request matters here.
			if(dispCharaInfoId < m_GodGachaMaster.pools.Find(o => o.type == GodGachaMaster.GodGachaMasterItemType.CHARACTER).items.Count - 1)
			{
				Singleton<CharacterManager>.I.RequestLoadGachaChara(
					m_GodGachaMaster.pools.Find(o => o.type == GodGachaMaster.GodGachaMasterItemType.CHARACTER).items[dispCharaInfoId + 1].item.cId,
					(assets) =>
					{
					});
			}
			step = Step.Open;
			break;
			
		case Step.Open:
			step = Step.Idle;
			timer = 0f;
			break;
			
		case Step.Idle:
			if(timer > 10f)
			{
				// With a single character Idle never leaves, and the timer keeps growing, so the
				// model keeps turning past 225 degrees.
				if(m_GodGachaMaster.pools.Find(o => o.type == GodGachaMaster.GodGachaMasterItemType.CHARACTER).items.Count > 1)
				{
					step = Step.Close;
					if(null != player)
					{
						var act = player.PlayActionPath("act_00000010", Character.ActingActionMode.Normal, false);
						act.onCompleteAction = () =>
						{
							// Going back to Load after the exit action restarts the cycle for the
							// next index, so with three characters the order is 0, 1, 2, 0.
							step = Step.Load;
							dispCharaInfoId++;
							if(dispCharaInfoId >= m_GodGachaMaster.pools.Find(o => o.type == GodGachaMaster.GodGachaMasterItemType.CHARACTER).items.Count)
								dispCharaInfoId = 0;

							if(player != null)
							{
								Destroy(player.gameObject);
								player = null;
							}
						};
						CloseCharaInfo(() =>
						{
						});
					}
					break;
				}
			}

			if(null != player)
			{
				// Turns from 135 degrees at timer 0 to 225 at timer 10; at timer 5 the target is
				// 180.
				player.TargetRotate = Quaternion.Euler(0f, 135f + timer/10f * 90f, 0f);
			}
			timer += Singleton<TimeManager>.I.DeltaTime3D;
			break;
			
		case Step.Close:
			break;
		}
	}

	public void Close()
	{
		if(player != null)
		{
			Destroy(player.gameObject);
			player = null;
		}
	}

	private void OnButton(GameObject buttonObj)
	{
		// While the tutorial has not enabled character gacha, a locked dialog is shown and
		// m_OnButton is not called.
		if(!Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableGachaChara())
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Common_msg.MENU_WARN_LOCKED), null, false);
			return;
		}

		switch(buttonObj.name)
		{
		}
		
		if(m_OnButton != null)
		{
			m_OnButton(this);
		}
	}
	
	void OnClickModeChange(GameObject buttonObj)
	{
		if(information != null)
			information.ChangeDispMode();
	}

	public void CreateFinger()
	{
		// The finger is parented under the god button of the layer made by SetupGachaButton, so
		// that call must have succeeded first.
		var createObject = Instantiate(Resources.Load("UI/Prefabs/UI_Finger")) as GameObject;
		createObject.transform.parent = m_GachaButtonLayer.m_GodBtn.transform;
		createObject.transform.localScale = Vector3.one;
		createObject.transform.localPosition = Vector3.zero;
	}

	public float Height
	{
		get
		{
			return information.Height;
		}
	}

	public void SetupGachaButton()
	{
		if(!UI_GachaBaseButtons.CNFuncSwitch)
			return;

		// Any exception while building the layer is caught and dropped, which leaves
		// m_GachaButtonLayer unset.
		try
		{
			m_GachaButtonLayer = CNFeatureManager.I.AppendUI<UI_GachaFragmentButton>("UI_GachaFragmentButton", information.buttonRoot.transform, null);
			m_GachaButtonLayer.Setup(m_GodGachaMaster, OnButton);
			m_GachaButtonLayer.gameObject.transform.localPosition = new Vector3(200f, 40f, 0f);
		}
		catch(System.Exception)
		{
		}
	}

	public void DisableBottomSprite()
	{
		m_SpriteBottom.gameObject.SetActive(false);
	}

	public void RefreshGodGachaButton()
	{
		// Reuses the layer built by SetupGachaButton and rebinds it to the current master with the
		// same click handler.
		if(m_GodGachaMaster != null && m_OnButton != null)
		{
			m_GachaButtonLayer.Setup(m_GodGachaMaster, OnButton);
		}
	}
}
