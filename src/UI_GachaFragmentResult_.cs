/*
 * Partial class behind a gacha result screen that holds rotating item objects and reports the
 * player's choice. Open forces a garbage collection and starts the OpenImp coroutine. Update spins
 * every entry in m_Items, OpenDialogItems turns m_GodGachaResult.items into one OK dialog, and
 * DestroyItems, called from OnDestroy, removes the item objects. RequestDeckCardDetail fetches
 * card details for a unit, and RequestDeckCardDetailCoroutine makes that request awaitable. The
 * back and gacha buttons both end in m_OnComplete, passing false and true respectively.
 */
using App;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class UI_GachaFragmentResult : FeatureBase
{
	[Serializable]
	public class CharaInfo
	{
		public GameObject obj;

		public List<UISprite> rarity;

		public UISprite weaponSprite;

		public UILabel nickName;

		public UILabel name;

		public UILabel hp;

		public UILabel sp;

		public UILabel hit;

		public UILabel atk;

		public UILabel def;

		public UILabel agi;

		public UILabel leaderSkill;

		public UILabel attackSkill;
	}

	/// <summary>
	/// One displayed item; Update spins obj around Y by rotY, which keeps accumulating.
	/// </summary>
	private class GetItem
	{
		public int id;

		public string path;

		public int num;

		public GameObject obj;

		public float rotY;
	}

	public const string UI_PATH = "UI_GachaFragmentResult";

	[SerializeField]
	public UIButton m_ButtonBack;

	[SerializeField]
	private UIPanel characterPanel;

	[SerializeField]
	private List<UI_GachaFragmentResult.CharaInfo> charaPanelList;

	[SerializeField]
	private GameObject itemRoot;

	[SerializeField]
	private GameObject item1Root;

	[SerializeField]
	private UILabel item1Label;

	[SerializeField]
	private GameObject item2Root;

	[SerializeField]
	private GameObject item3Root;

	[SerializeField]
	private UILabel itemDescLabel;

	[SerializeField]
	private UILabel m_LabelCrystalNum;

	[SerializeField]
	private Camera camera3D;

	protected UI_GachaAgainButton m_GachaAgainButton;

	private GodGachaExeModel.Param m_GodGachaResult;

	private Action<bool> m_OnComplete;

	private bool popRainbowRune;

	private UI_SimpleTalk m_SimpleTalk;

	private GameObject m_Finger;

	[SerializeField]
	private GameObject[] item2Roots = new GameObject[2];

	[SerializeField]
	private UILabel[] item2Labels = new UILabel[2];

	[SerializeField]
	private GameObject[] item3Roots = new GameObject[3];

	[SerializeField]
	private UILabel[] item3Labels = new UILabel[3];

	private List<Player> charaList = new List<Player>();

	private List<UI_GachaFragmentResult.GetItem> m_Items = new List<UI_GachaFragmentResult.GetItem>();

	/// <summary>
	/// Eight entries: 640 for indices 0 through 6 and 425 for index 7.
	/// </summary>
	private static float[] CharaScaleTable = new float[]
	{
		640f,
		640f,
		640f,
		640f,
		640f,
		640f,
		640f,
		425f
	};

	public UI_Gacha Owner { get; set; }

	private void OnDestroy()
	{
		this.DestroyItems();
		Util.GCCollect();
	}

	public void Open(GodGachaExeModel.Param param, Action<bool> onComplete)
	{
		Util.GCCollect();
		base.StartCoroutine(this.OpenImp(param, onComplete));
	}

	private void Update()
	{
		foreach (UI_GachaFragmentResult.GetItem item in this.m_Items)
		{
			// Turns 45 degrees per unit of DeltaTime3D, so a DeltaTime3D of 0.5 adds 22.5 degrees;
			// rotY advances even when obj is null.
			item.rotY += 45f * Singleton<TimeManager>.I.DeltaTime3D;
			if (!(item.obj == null))
			{
				item.obj.transform.localRotation = Quaternion.Euler(0f, item.rotY, 0f);
			}
		}
	}

	private void OpenDialogItems(Action<Dialog.Result> onComplete)
	{
		// With no cards, only the item panel stays visible.
		if (this.m_GodGachaResult.cards.Count <= 0)
		{
			this.characterPanel.gameObject.SetActive(false);
		}
		this.itemRoot.SetActive(true);
		// Fragment results list each item's num, name and needCount, and the dialog text is every
		// formatted line joined in items order.
		if (this.m_GodGachaResult.IsFragment())
		{
			string message = string.Empty;
			using (List<GodGachaExeModel.Param.GachaExeItem>.Enumerator enumerator = this.m_GodGachaResult.items.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					GodGachaExeModel.Param.GachaExeItem item = enumerator.Current;
					message += string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GOD_GACHA_FRAGMENT_DIALOG), item.num, item.name, item.needCount);
				}
			}
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Color.white, message, onComplete);
		}
		else if (this.m_Items.Count > 0 && this.m_Items.Count <= 3)
		{
			// Otherwise a dialog opens only when 1 to 3 items are held, and its text still comes
			// from m_GodGachaResult.items, formatted with name and text.
			string message = string.Empty;
			using (List<GodGachaExeModel.Param.GachaExeItem>.Enumerator enumerator = this.m_GodGachaResult.items.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					GodGachaExeModel.Param.GachaExeItem item = enumerator.Current;
					message += string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GACHA_GET_ITEM), item.name, item.text);
				}
			}
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message, onComplete, false);
		}
		else if (onComplete != null)
		{
			// With no items or more than 3, and no fragment result, no dialog opens and onComplete
			// gets Result.None directly.
			onComplete(Dialog.Result.None);
		}
	}

	private IEnumerator RequestDeckCardDetailCoroutine(UnitModel.Param unit)
	{
		// Polls the callback flag once per frame so a coroutine can wait on the callback-based
		// request, including any retries it makes.
		bool isRequest = true;
		this.RequestDeckCardDetail(unit, delegate
		{
			isRequest = false;
		});
		while (isRequest)
		{
			yield return new WaitForEndOfFrame();
		}
		yield break;
	}

	private void RequestDeckCardDetail(UnitModel.Param unit, Action onComplete)
	{
		DeckUserCardDetailSendParam sendParam = new DeckUserCardDetailSendParam();
		sendParam.ucId = unit.Card.ucId;
		Singleton<NetworkManager>.I.Request<DeckUserCardDetailSendParam, DeckUserCardDetailModel>(DeckUserCardDetailModel.URL, sendParam, delegate (DeckUserCardDetailModel ret)
		{
			if (ret.Error != App.Network.Error.NONE)
			{
				// On error the user chooses: Yes repeats the request with the same unit and
				// callback, and anything else goes to the Fatal scene without calling onComplete.
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, delegate (Dialog.Result sel)
				{
					if (sel == Dialog.Result.Yes)
					{
						this.RequestDeckCardDetail(unit, onComplete);
					}
					else
					{
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
				return;
			}
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			// Merges the fetched detail into the unit's card through the card type's + operator.
			unit.Card += ret.result.cardDetail;
			if (onComplete != null)
			{
				onComplete();
			}
		}, string.Empty, 0);
	}

	public void RefreshCrystalNum()
	{
		this.m_LabelCrystalNum.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GACHA_HOLD_CRYSTAL), Singleton<GlobalDataManager>.I.m_Player.status.crystal);
	}

	private void DestroyItems()
	{
		foreach (UI_GachaFragmentResult.GetItem item in this.m_Items)
		{
			if (item.obj != null)
			{
				UnityEngine.Object.Destroy(item.obj);
				item.obj = null;
			}
		}
		// Once the objects are destroyed and the list is emptied, Update has nothing left to
		// rotate.
		this.m_Items.Clear();
	}

	public void OpenDialogDescriptRaibowRune(Action onComplete)
	{
		// hasFirstRainbow is cleared only when popRainbowRune is set, the result is not a fragment
		// and the flag is still true. onComplete runs in every case, so it must be non-null.
		if (this.popRainbowRune && !this.m_GodGachaResult.IsFragment() && Singleton<GlobalDataManager>.I.m_CommonSaveData.hasFirstRainbow)
		{
			Singleton<GlobalDataManager>.I.m_CommonSaveData.hasFirstRainbow = false;
			onComplete();
		}
		else
		{
			onComplete();
		}
	}

	private void OnButtonBack()
	{
		if (this.m_OnComplete != null)
		{
			this.m_OnComplete(false);
		}
	}

	private void OnButtonGacha()
	{
		if (this.m_OnComplete != null)
		{
			this.m_OnComplete(true);
		}
	}

	/// <summary>
	/// Signature for button messages; the GameObject argument is ignored.
	/// </summary>
	public void OnButtonGachaDelegate(GameObject obj)
	{
		this.OnButtonGacha();
	}
}
