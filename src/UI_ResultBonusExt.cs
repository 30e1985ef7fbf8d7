/*
 * Runs the result-screen bonus-card pick. Open stores the quest result, shows every card with
 * OnChooseBonusCard as its callback, and slides the hint and Next button in after 0.3 s. Choosing
 * a card fades the others, fills the chosen one from the result's rewards, plays a success or
 * failure jingle and lifts the mask over the Next button. Next masks the button again, slides the
 * hint out and hides the bonus root. Only then does it call the completion callback given to Open.
 */
using UnityEngine;
using System.Collections;
using System;

public class UI_ResultBonusExt : FeatureBase
{
	public const string UI_PATH = "Point/UI_ResultBonusExt";
	
	[SerializeField]
	private GameObject		m_BonusRoot;
	[SerializeField]
	private UILabel			m_BonusHint;
	[SerializeField]
	private Transform		m_HintContainer;
	[SerializeField]
	private UI_ResultBonusCard[]	m_BonusCards;
	[SerializeField]
	private GameObject		m_BonusEffect;
	[SerializeField]
	private Transform		m_ButtonNext;
	[SerializeField]
	private GameObject		m_ButtonDisableMask;
	
	private Action		m_OnComplete;
	private QuestCompleteModel.Param m_Result;
		
	public UI_ResultBonusExt()
	{
	}
	
	public void Open(QuestCompleteModel.Param result, Action onComplete)
	{
		m_Result = result;
		m_OnComplete = onComplete;
		m_HintContainer.gameObject.SetActive(false);
		m_ButtonNext.gameObject.SetActive(false);
		m_BonusEffect.SetActive(false);
		// The mask keeps Next unusable until a card is chosen.
		m_ButtonDisableMask.SetActive(true);
		foreach(UI_ResultBonusCard card in m_BonusCards)
		{
			card.gameObject.SetActive(true);
			card.Open(OnChooseBonusCard);
		}
		//Rockが2.5Dなのでカード消えないあるため待たなくてよい
		TweenOpen(0.3f);
	}
	
	public void TweenOpen(float delay)
	{
		m_HintContainer.gameObject.SetActive(true);
		m_ButtonNext.gameObject.SetActive(true);
		// The hint starts 960 units to the right of its resting place and slides back while the
		// Next button grows from scale zero; onFinish sets both exact end values.
		Vector3 fromPos = m_HintContainer.localPosition + Vector3.right * 960f;
		Vector3 toPos = m_HintContainer.localPosition;
		Vector3 toScale = Vector3.one;
		Vector3 fromScale = Vector3.zero;
		m_HintContainer.localPosition = fromPos;
		Action<float> onUpdate = (factor) => {
			m_HintContainer.localPosition = Vector3.Lerp(fromPos, toPos, factor);
			m_ButtonNext.localScale = Vector3.Lerp(fromScale, toScale, factor);
		};
		Action onFinish = () => {
			m_HintContainer.localPosition = toPos;
			m_ButtonNext.localScale = toScale;
		};
		iTween.ValueTo(this.gameObject,
				iTween.Hash("from", 0.0f, "to", 1.0f, "time", 0.5f, "delay", delay, "onupdate", onUpdate, "oncomplete", onFinish));
	}
	
	public void TweenClose(Action onTweenFinish)
	{
		Vector3 fromPos = m_HintContainer.localPosition;
		// Moves 960 units left. After hiding, onFinish puts position and scale back, so a later
		// TweenOpen starts from the original layout.
		Vector3 toPos = m_HintContainer.localPosition + Vector3.left * 960f;
		Vector3 fromScale = Vector3.one;
		Vector3 toScale = Vector3.zero;
		Action<float> onUpdate = (factor) => {
			m_HintContainer.localPosition = Vector3.Lerp(fromPos, toPos, factor);
			m_ButtonNext.localScale = Vector3.Lerp(fromScale, toScale, factor);
		};
		Action onFinish = () => {
			m_HintContainer.gameObject.SetActive(false);
			m_ButtonNext.gameObject.SetActive(false);
			m_HintContainer.localPosition = fromPos;
			m_ButtonNext.localScale = fromScale;
			m_BonusRoot.SetActive(false);
			if (onTweenFinish != null)
			{
				onTweenFinish();	
			}
		};
		iTween.ValueTo(this.gameObject,
				iTween.Hash("from", 0.0f, "to", 1.0f, "time", 0.5f, "onupdate", onUpdate, "oncomplete", onFinish));
	}
	
	private void OnChooseBonusCard(UI_ResultBonusCard card)
	{
		foreach(UI_ResultBonusCard cardRef in m_BonusCards)
		{
			if (cardRef != card)
			{
				cardRef.CardFade();
				continue;
			}
			// Only the first bonus card's description is used, even if the list holds more; an
			// empty list leaves the card text unchanged.
			if (m_Result.retRewards.bonusCards.Count > 0)
			{
				//本当は配列になるけど、Rockはカードは１枚しか出ないため、とりあえず１枚の配列
				//改めて設計可能
				cardRef.SetCardInfo(m_Result.retRewards.bonusCards[0].description);
			}
			if (m_Result.retRewards.CardEnable)
			{
				cardRef.ShowCardEnableEffect();
			}
		}
		if (m_Result.retRewards.CardEnable)
		{
			SoundManager.I.Play(SoundManager.JINGLE.Result_itemget, false);
		}
		else
		{
			SoundManager.I.Play(SoundManager.JINGLE.Missionfaild, false);
		}
		m_BonusHint.text = m_Result.retRewards.cardEnableText;
		if (m_Result.retRewards.CardEnable)
		{
			m_BonusEffect.SetActive(true);
		}
		//カードオープン後ボタン有効化
		m_ButtonDisableMask.SetActive(false);
	}
	
	//Base override
    public override void AppendFeature(Transform parent, Hashtable ht = null)
    {
		transform.localPosition = Vector3.zero;
		transform.localScale = Vector3.one;
    }
	
	public void OnButton(GameObject gObj)
	{
		switch (gObj.name)
		{
		case "Button Result Next":
			GoNext();
			break;
		}
	}

	public void GoNext()
	{
		// Masking the button again blocks repeat presses while the close tween runs.
		m_ButtonDisableMask.SetActive(true);
		TweenClose(
			() => {
				if (m_OnComplete != null)
				{
					m_OnComplete();	
				}
			});
	}
}
