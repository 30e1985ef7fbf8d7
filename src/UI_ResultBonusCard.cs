/*
 * Drives one face-down bonus card. Open resets it to its back face, scales it in from zero after a
 * 0.5 s delay and stores the choose callback. A click on the back sprite reports the choice and
 * then flips the card. The owner then calls CardFade on the cards not chosen, and SetCardInfo and
 * ShowCardEnableEffect on the chosen one.
 */
using UnityEngine;
using System;

public class UI_ResultBonusCard : MonoBehaviour {

	[SerializeField]
	private UILabel		m_BonusLabelInfo;
	[SerializeField]
	private UISprite	m_BonusSpriteInfo;
	[SerializeField]
	private GameObject	m_CardBgLight;
	[SerializeField]
	private UISprite	m_CardBgBack;
	[SerializeField]
	private UITweener	m_BackBgTween;
	[SerializeField]
	private UISprite	m_CardBgShow;
	[SerializeField]
	private BoxCollider	m_ChooseCollider;
		
	private Action<UI_ResultBonusCard>	m_OnChoose;
	
	public void Open(Action<UI_ResultBonusCard> onChoose, Action openComplete = null)
	{
		m_OnChoose = onChoose;
		CardClose();
		Action onFinish = ()=>{
			gameObject.transform.localScale = Vector3.one;
			if (openComplete != null)
			{
				openComplete();	
			}
		};
		iTween.ScaleFrom(gameObject, iTween.Hash("x", 0.0f, "y", 0.0f, "time", 0.5f, "delay", 0.5f, "oncomplete", onFinish));
	}
	
	public void OnButton(GameObject gObj)
	{
		if ("Sprite Card Back".Equals(gObj.name))
		{
			OnClick();
		}
	}
		
	private void OnClick()
	{
		// The owner is told first, so text it sets through SetCardInfo is in place before the flip
		// reveals the label; m_OnChoose is set only by Open, which must run first.
		m_OnChoose(this);
		CardOpen(null);
	}
	
	private void CardOpen(Action onComplete)
	{
		// Disabling the collider first stops a second click from running the choice again.
		m_ChooseCollider.enabled = false;
		Action onFinish = ()=>{
			m_BonusSpriteInfo.gameObject.SetActive(true);
			m_BonusLabelInfo.gameObject.SetActive(true);
			if (onComplete != null)
			{
				onComplete();	
			}
		};
		// One 0.3 s value tween flips the card in two halves. Up to factor 0.5 the back narrows in
		// x toward 0.03; after that the front widens back to full size. At factor 0.25 the back's
		// x scale is 0.515, and at 0.75 the front's x scale is also 0.515.
		Action<float> onUpdate = (factor) => {
			float turnPoint = 0.5f;
			if (factor <= turnPoint)
			{
				m_CardBgBack.transform.localScale = Vector3.Lerp(Vector3.one, new Vector3(0.03f, 1.0f, 1.0f), factor / turnPoint);
			}
			else
			{
				m_CardBgBack.gameObject.SetActive(false);
				m_CardBgBack.transform.localScale = Vector3.one;
				m_CardBgShow.gameObject.SetActive(true);
				m_CardBgShow.transform.localScale = Vector3.Lerp(new Vector3(0.03f, 1.0f, 1.0f), Vector3.one, (factor - turnPoint) / turnPoint);
			}
		};
		iTween.ValueTo(gameObject, 
				iTween.Hash("from", 0.0f, "to", 1.0f, "time", 0.3f, "onupdate", onUpdate, "oncomplete", onFinish));
	}
	
	private void CardClose()
	{
		m_CardBgBack.gameObject.SetActive(true);
		m_BackBgTween.enabled = true;
		m_CardBgShow.gameObject.SetActive(false);
		m_CardBgLight.SetActive(false);
		m_BonusSpriteInfo.gameObject.SetActive(false);
		m_BonusLabelInfo.gameObject.SetActive(false);
	}
	
	public void CardFade()
	{
		m_CardBgBack.alpha = 0.5f;		
		m_ChooseCollider.enabled = false;
		m_BackBgTween.enabled = false;
	}
	
	public void SetCardInfo(string cardDesc)
	{
		// Null or empty text leaves the label as it was.
		if (string.IsNullOrEmpty(cardDesc))
		{
			return;
		}
		//String converter
		m_BonusLabelInfo.text = cardDesc.Replace("<BR>", "\n");
	}
	
	private void EnableBonusLight()
	{
		m_CardBgLight.SetActive(true);
		iTween.RotateBy(m_CardBgLight, iTween.Hash(
			"z", 1.0f, 
			"time", 10.0f,
			"looptype", iTween.LoopType.loop,
			"easetype", iTween.EaseType.linear));
		iTween.ScaleTo(m_CardBgLight, iTween.Hash(
			"x", 1.2f, 
			"y", 1.2f, 
			"time", 1.0f,
			"looptype", iTween.LoopType.pingPong,
			"easetype", iTween.EaseType.linear));
	}
	
	public void ShowCardEnableEffect()
	{
		EnableBonusLight();
		UITweener tween = TweenScale.Begin(m_CardBgShow.gameObject, 1.5f, Vector3.one * 0.8f);
		tween.style = UITweener.Style.PingPong;
		tween.method = UITweener.Method.EaseInOut;
	}
}
