/*
 * Fills the character detail panel for one card and switches it between two views. In 3D the model
 * view is on top and the bust-up is dimmed; in 2D the bust-up is bright and on top while the model
 * and plate are dimmed. Each switch replaces the bust-up's TweenColor, slides the name window to
 * its rightX or leftX over half a second, and swaps draw depths.
 */
using UnityEngine;

public class UI_GachaCharaInformation : MonoBehaviour {

	[SerializeField]
	private UISprite bg;

    public GameObject button;
    public UIPanel	panel;
	public UITexture				bastup;
	public UITexture				modelView;
	public UISprite					modelBasePlate;
	public UI_GachaCharaNameWindow	nameWindow;
	public UI_GachaCharaParameterWindow	parameter;
	public UI_GachaCharaSkillWindow	skill;

	// シンプルかどうか
	private	bool	isSimple = false;

	/// <summary>
	/// Setup resets this to true, so each new card starts in the 3D view; ChangeDispMode flips it.
	/// </summary>
	private bool	is3D = true;

	//-------------------------------------------

	// キャラクター情報のセット
	public void Setup (GachaMaster.CardAd card) {
		nameWindow.panel = panel;
		nameWindow.Setup (card);
		parameter.Setup (card);
		skill.Setup (card);


		// The bust-up image kind depends on CharacterManager's IsXiaoXinPlayer for the card id;
		// the card id also forms the image path.
		bastup.mainTexture = Singleton<ResourceManager>.I.Load(CardModel.Param.GetImagePath(Singleton<CharacterManager>.I.IsXiaoXinPlayer(card.cId) ? CardModel.Param.ImageKind.CrystalSprite_kan1 : CardModel.Param.ImageKind.CrystalSprite_male1, card.cId)) as Texture2D;

		is3D = true;
		// Starting from transparent white makes the bust-up fade in to the dimmed grey.
		SetupDisp3D(new Color(1,1,1,0));

		isSimple = false;
	}

	public void Hide(){
		// Sets alphas to 0 instead of deactivating, so Setup's tween and colour settings bring
		// both back.
		bastup.alpha = 0;
		modelView.alpha=0;
		nameWindow.Close();
	}

	public void SetupSimple(){
		
		nameWindow.Close();
		parameter.Close();
		skill.Close();

		bastup.gameObject.SetActive(false);
		modelView.gameObject.SetActive(false);
		modelBasePlate.gameObject.SetActive(false);

		// With the images hidden, the button moves up and the background narrows to 220.
		button.transform.localPosition = new Vector3(0, -84, 0);
		
		isSimple=true;

		bg.width = 220;
	}

	// 表示モードの変更
	public void ChangeDispMode()
	{
		is3D = !is3D;
		
		if(is3D) {
			SetupDisp3D(new Color(1,1,1,1));
		}
		else {
			SetupDisp2D();
		}
	}
	
	private void SetupDisp3D(Color startColor) {
		// キャラクター情報
		TweenColor t = bastup.gameObject.GetComponent<TweenColor>();
		// Any existing TweenColor is destroyed first, so only the new tween drives the colour.
		if (t != null) {Destroy(t);}
		t = bastup.gameObject.AddComponent<TweenColor>();
		t.from = startColor;
		t.to = new Color(0.23f,0.23f,0.23f,1);
		t.duration = 0.5f;
		t.SetStartToCurrentValue();
		t.PlayForward();


		iTween.MoveTo(nameWindow.gameObject,iTween.Hash("x",nameWindow.rightX,"islocal",true,"time",0.5f));

		modelView.color = new Color(1,1,1,1);
		modelBasePlate.color = new Color(1,1,1,1);


		// The model view (6) draws over the base plate (5), which draws over the bust-up (4);
		// SetupDisp2D reverses this order.
		bastup.depth = 4;
		modelView.depth = 6;
		modelBasePlate.depth = 5;
	}
	private void SetupDisp2D() {
		// キャラクター情報
		TweenColor t = bastup.gameObject.GetComponent<TweenColor>();
		if (t != null) {Destroy(t);}
		t = bastup.gameObject.AddComponent<TweenColor>();
		t.from = new Color(0.23f,0.23f,0.23f,1);
		t.to = new Color(1,1,1,1);
		t.duration = 0.5f;
		
		iTween.MoveTo(nameWindow.gameObject,iTween.Hash("x",nameWindow.leftX,"islocal",true, "time",0.5f));

		modelView.color = new Color(0.23f,0.23f,0.23f,1);
		modelBasePlate.color = new Color(0.23f,0.23f,0.23f,1);


		bastup.depth = 6;
		modelView.depth = 5;
		modelBasePlate.depth = 4;
	}

	public void Close (System.Action onComplete) {

		// キャラクター情報
		TweenColor t = bastup.gameObject.GetComponent<TweenColor>();
		// The bust-up fades out over 0.5 s, but onComplete is called at once rather than when the
		// tween ends.
		if (t != null) {Destroy(t);}
		t = bastup.gameObject.AddComponent<TweenColor>();
		t.from = new Color(1,1,1,0.5f);
		t.to = new Color(1,1,1,0);
		t.duration = 0.5f;

		if (onComplete != null) {
			onComplete();
		}
	}
}
