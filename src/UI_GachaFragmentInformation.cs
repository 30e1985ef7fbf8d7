/*
 * Drives a gacha result information panel that shows a card's name window, a portrait texture
 * (bastup) and a 3D model view. Setup loads the portrait and starts in 3D mode. Each
 * ChangeDispMode call then switches between 3D and 2D: it rebuilds the portrait's TweenColor,
 * slides the name window, dims whichever view is behind and swaps the draw depths. SetupSimple
 * collapses the panel to the buttons only, and Height reports the height that matches the current
 * mode.
 */
using System;
using UnityEngine;

public class UI_GachaFragmentInformation : MonoBehaviour
{
	[SerializeField]
	private UISprite bg;

	public GameObject buttonRoot;

	public UIPanel panel;

	public UITexture bastup;

	public UITexture modelView;

	public UISprite modelBasePlate;

	public UI_GachaCharaNameWindow nameWindow;

	public GameObject groupRoot;

	[SerializeField]
	private float simpleHeight;

	[SerializeField]
	private float normalHeight;

	private bool isSimple;

	private bool is3D = true;

	public void Setup(GachaMaster.CardAd card)
	{
		this.nameWindow.panel = this.panel;
		this.nameWindow.Setup(card);
		// Loads the Real image when IsXiaoXinPlayer is true for the card's cId, otherwise the Full
		// image.
		this.bastup.mainTexture = (Singleton<ResourceManager>.I.Load(CardModel.Param.GetImagePath((!Singleton<CharacterManager>.I.IsXiaoXinPlayer(card.cId)) ? CardModel.Param.ImageKind.Full : CardModel.Param.ImageKind.Real, card.cId)) as Texture2D);
		this.is3D = true;
		// The start color has alpha 0, so the first display fades the portrait in while dimming it
		// to 0.23 grey; a later toggle starts from opaque white instead.
		this.SetupDisp3D(new Color(1f, 1f, 1f, 0f));
		this.isSimple = false;
		// Setup always returns to the full layout, and isSimple false makes Height report
		// normalHeight.
		this.bg.height = 330;
	}

	public void Hide()
	{
		// Only fades the textures to alpha 0; their GameObjects stay active.
		this.bastup.alpha = 0f;
		this.modelView.alpha = 0f;
		this.nameWindow.Close();
	}

	public void SetupSimple()
	{
		this.nameWindow.Close();
		this.bastup.gameObject.SetActive(false);
		this.modelView.gameObject.SetActive(false);
		this.modelBasePlate.gameObject.SetActive(false);
		this.groupRoot.SetActive(false);
		// Simple mode keeps only the buttons, moved to local y -84, and sets the background height
		// to 220.
		this.buttonRoot.transform.localPosition = new Vector3(0f, -84f, 0f);
		this.isSimple = true;
		this.bg.height = 220;
	}

	public void ChangeDispMode()
	{
		// is3D is true after Setup, so the first call switches to 2D.
		this.is3D = !this.is3D;
		if (this.is3D)
		{
			this.SetupDisp3D(new Color(1f, 1f, 1f, 1f));
		}
		else
		{
			this.SetupDisp2D();
		}
	}

	private void SetupDisp3D(Color startColor)
	{
		// The previous TweenColor is destroyed so that only the new tween drives the portrait's
		// color.
		TweenColor tweenColor = this.bastup.gameObject.GetComponent<TweenColor>();
		if (tweenColor != null)
		{
			UnityEngine.Object.Destroy(tweenColor);
		}
		tweenColor = this.bastup.gameObject.AddComponent<TweenColor>();
		tweenColor.from = startColor;
		tweenColor.to = new Color(0.23f, 0.23f, 0.23f, 1f);
		tweenColor.duration = 0.5f;
		tweenColor.SetStartToCurrentValue();
		tweenColor.PlayForward();
		iTween.MoveTo(this.nameWindow.gameObject, iTween.Hash(new object[]
		{
			"x",
			this.nameWindow.rightX,
			"islocal",
			true,
			"time",
			0.5f
		}));
		this.modelView.color = new Color(1f, 1f, 1f, 1f);
		this.modelBasePlate.color = new Color(1f, 1f, 1f, 1f);
		// Higher depth draws on top, so the model (6) and base plate (5) cover the dimmed portrait
		// (4); SetupDisp2D reverses this order.
		this.bastup.depth = 4;
		this.modelView.depth = 6;
		this.modelBasePlate.depth = 5;
	}

	private void SetupDisp2D()
	{
		TweenColor tweenColor = this.bastup.gameObject.GetComponent<TweenColor>();
		if (tweenColor != null)
		{
			UnityEngine.Object.Destroy(tweenColor);
		}
		tweenColor = this.bastup.gameObject.AddComponent<TweenColor>();
		tweenColor.from = new Color(0.23f, 0.23f, 0.23f, 1f);
		tweenColor.to = new Color(1f, 1f, 1f, 1f);
		tweenColor.duration = 0.5f;
		iTween.MoveTo(this.nameWindow.gameObject, iTween.Hash(new object[]
		{
			"x",
			this.nameWindow.leftX,
			"islocal",
			true,
			"time",
			0.5f
		}));
		this.modelView.color = new Color(0.23f, 0.23f, 0.23f, 1f);
		this.modelBasePlate.color = new Color(0.23f, 0.23f, 0.23f, 1f);
		this.bastup.depth = 6;
		this.modelView.depth = 5;
		this.modelBasePlate.depth = 4;
	}

	public void Close(Action onComplete)
	{
		TweenColor tweenColor = this.bastup.gameObject.GetComponent<TweenColor>();
		if (tweenColor != null)
		{
			UnityEngine.Object.Destroy(tweenColor);
		}
		tweenColor = this.bastup.gameObject.AddComponent<TweenColor>();
		// onComplete is called right after the fade is configured, not when the tween finishes.
		tweenColor.from = new Color(1f, 1f, 1f, 0.5f);
		tweenColor.to = new Color(1f, 1f, 1f, 0f);
		tweenColor.duration = 0.5f;
		if (onComplete != null)
		{
			onComplete();
		}
	}

	public float Height
	{
		get
		{
			return (!this.isSimple) ? this.normalHeight : this.simpleHeight;
		}
	}
}
