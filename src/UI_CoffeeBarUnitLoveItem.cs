/*
 * Shows one coffee bar slot with a unit card's love value and hearts, and animates the love gain
 * from the card's before values to its after values. SetupCard reads m_CanUse, so SetupVip must
 * run first for a VIP lock to take effect; a locked slot falls back to SetupNobody. PlayAnim
 * starts a coroutine that launches an iTween value tween named "love". When a tween ends,
 * OnCompleteLoveEffect either raises the heart level and starts the next segment, or plays a
 * closing tween that sets m_IsComplete. Setting m_IsComplete releases the coroutine, which then
 * calls onComplete.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

public class UI_CoffeeBarUnitLoveItem : UI_UnitListItem
{
	[SerializeField] private UISprite m_SpriteBG;
	[SerializeField] public UITexture m_TextureCara;
	[SerializeField] private UILabel m_LoveLabel;
	[SerializeField] private UISlider m_LoveSlider;
	[SerializeField] private List<UISprite> m_SpriteHeartIcons;
	[SerializeField] private GameObject m_HeartIconsObject;
	[SerializeField] private UILabel m_LockLabel;
	[SerializeField] private UISprite m_LockIcon;

	private bool m_IsComplete = false;
	private bool m_IsExclusive = false;
	private bool m_hasLevelUp = false;

	public bool m_CanUse = true; // bool型
	public CardModel.Param m_Card;
	public QuestCompleteModel.UserCard m_UserCard;

	private float m_NowLove;
	private int m_NowLoveLevel;

	private int m_CountSE = 0;

	/// <summary>
	/// VIPレベルによるセットアップ
	/// </summary>
	/// <param name="lv"></param>
	public void SetupVip(int lv)
	{
		// The slot is usable when the player's VIP level is at least lv; for example, lv 3 with
		// vipLevel 2 gives false and shows the lock.
		m_CanUse = Singleton<GlobalDataManager>.I.m_Player.status.vipLevel >= lv;
		//objlock
		m_LockIcon.gameObject.SetActive(!m_CanUse);
		m_LockLabel.gameObject.SetActive(!m_CanUse);
		// The required level lv fills the message's format placeholder.
		m_LockLabel.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CAFE_LOCK_TITLE), lv);
	}

	// 誰も応援していない時
	public void SetupNobody()
	{
		// カードnull
		this.m_Card = null;
		// With both cleared, IsSetCard returns false.
		this.m_UserCard = null;

		// 背景暗くする
		m_SpriteBG.spriteName = "coffee_card_bg_off";
		// 愛Bar
		m_LoveSlider.gameObject.SetActive(false);
		// 愛表示
		m_LoveLabel.gameObject.SetActive(false);
		// 絵変える
		m_TextureCara.gameObject.SetActive(false);
		// 応援！？
		m_HeartIconsObject.gameObject.SetActive(false);
		// VIPレベルで解放される枠の表示
		m_LockIcon.gameObject.SetActive(!m_CanUse);
		m_LockLabel.gameObject.SetActive(!m_CanUse);
	}

	// カード情報をセットアップ
	public void SetupCard(UnitModel.Param unit, QuestCompleteModel.UserCard uc, Texture2D tex, ParamShowType paramShowType)
	{

		//vipレでるが使えない崩しは
		if (!m_CanUse)
		{
			// A locked slot is shown empty, whatever card was passed.
			SetupNobody();
			return;
		}

		// カード情報セット
		this.m_Card = unit.Card;
		this.m_UserCard = uc;

		// 絵変える
		m_TextureCara.mainTexture = tex;
		m_TextureCara.color = Color.white;

		// 愛Bar
		m_LoveSlider.gameObject.SetActive(true);
		// 愛表示
		m_LoveLabel.gameObject.SetActive(true);
		// 絵変える
		m_TextureCara.gameObject.SetActive(true);
		// 応援！？
		m_HeartIconsObject.gameObject.SetActive(true);
		//LVで解放される格
		m_LockIcon.gameObject.SetActive(false);
		m_LockLabel.gameObject.SetActive(false);

		// CheckExclusive runs after the slider and label are turned on, so it can hide them again
		// for exclusive cards.
		Open(unit, paramShowType);

		CheckExclusive(m_Card);

		// The item first shows the before values; PlayAnim moves it to the after values.
		WriteLove(m_UserCard.before.love, m_UserCard.before.loveLevel);

		SetSpriteBG();

		SetLevelIcon(m_UserCard.before.loveLevel);

		m_LoveSlider.value = GetSliderValue(m_UserCard.before.loveLevel, m_UserCard.before.love);
	}

	/// <summary>
	/// カード情報をセットできているかどうか
	/// </summary>
	public bool IsSetCard()
	{
		return m_Card != null && m_UserCard != null;
	}

	/// <summary>
	/// LOVE増える演出
	/// </summary>
	public void PlayAnim(Action onComplete)
	{
		StartCoroutine(PlayAnim_Impl(onComplete));
	}

	private IEnumerator PlayAnim_Impl(Action onComplete)
	{
		// Exclusive cards have no love bar, so they skip the count-up and only wait one frame.
		if (!m_IsExclusive)//通常愛載せられる子
		{
			m_IsComplete = false;

			m_NowLoveLevel = m_UserCard.before.loveLevel;
			m_NowLove = m_UserCard.before.love;

			// 経験値加算アニメーション開始
			StartLoveEffect(m_NowLove, Mathf.Min(m_UserCard.after.love, GetLoveMax(m_NowLoveLevel)));

			// The first segment is capped at the current level's loveNext so it stops at a level
			// boundary. This loop then polls each frame until the closing tween in
			// OnCompleteLoveEffect sets m_IsComplete.
			while (!m_IsComplete)
			{
				yield return new WaitForEndOfFrame();
			}
		}
		else//degase専とか
		{
			yield return new WaitForEndOfFrame();
		}

		if (onComplete != null)
		{
			onComplete();
		}
	}


	private void CheckExclusive(CardModel.Param card)
	{
		// Only an excludeFlag of 1 marks a card as exclusive.
		m_IsExclusive = card.excludeFlag == 1;
		if (m_IsExclusive) // （専用やおしゃれ都度）
		{
			// 愛Bar
			m_LoveSlider.gameObject.SetActive(false);
			// 愛表示
			m_LoveLabel.gameObject.SetActive(false);
		}
		else
		{
			// 愛Bar
			m_LoveSlider.gameObject.SetActive(true);
			// 愛表示
			m_LoveLabel.gameObject.SetActive(true);
		}
	}

	private int GetLoveMax(int level)
	{
		var values = m_UserCard.loveInfos.Where(i => i.loveLevel == level);
		// If no loveInfos entry matches, the cap is int.MaxValue, so segments run straight to
		// after.love. If several entries match, the first is used.
		return values.Count() > 0 ? values.FirstOrDefault().loveNext : int.MaxValue;
	}

	private int GetLoveMin(int level)
	{
		var values = m_UserCard.loveInfos.Where(i => i.loveLevel == level);
		// If no entry matches, the level's lower bound is 0.
		return values.Count() > 0 ? values.FirstOrDefault().lovePrev : 0;
	}

	private float GetSliderValue(int level, float love)
	{
		// Level 5 and above counts as maxed, so the bar is full. Otherwise, with lovePrev 100,
		// loveNext 300 and love 200, the value is (200-100)/(300-100) = 0.5.
		if (level >= 5) return 1.0f;
		var max = GetLoveMax(level);
		var min = GetLoveMin(level);
		return ((float)(love - min)) / ((float)(max - min));
	}

	private void WriteLove(int currentLove, int minLove, int maxLove)
	{
		// The label shows progress within the level; the same numbers give "100/200".
		m_LoveLabel.text = string.Format("{0}/{1}", currentLove - minLove, maxLove - minLove);
	}

	private void WriteLove(int currentLove, int level)
	{
		if (level >= 5)
		{
			m_LoveLabel.text = "MAX";
		}
		else
		{
			WriteLove(currentLove, GetLoveMin(level), GetLoveMax(level));
		}
	}

	// 背景スプライトを設定
	private void SetSpriteBG()
	{
		string name = "coffee_card_bg_on";
		if (string.IsNullOrEmpty(name))
		{
			name = "coffee_card_bg_off";
		}
		m_SpriteBG.spriteName = name;
	}

	// ハートLv設定
	private void SetLevelIcon(int level, bool animFlag = false)
	{
		// 現在レベル分は表示
		int i = 0;
		// Shows the first `level` hearts, capped at the number of heart sprites.
		for (; i < level && i < m_SpriteHeartIcons.Count; i++)
		{
			// With animFlag set, only hearts that were hidden get a punch, applied to their
			// parent.
			if (animFlag && !m_SpriteHeartIcons[i].gameObject.activeInHierarchy)
			{
				m_SpriteHeartIcons[i].gameObject.SetActive(true);
				iTween.PunchScale(m_SpriteHeartIcons[i].transform.parent.gameObject, iTween.Hash(
						"amount", Vector3.one * 1.5f,
						"time", 0.75f,
						"easetype", iTween.EaseType.easeInSine
						)
				);
			}
			else
			{
				m_SpriteHeartIcons[i].gameObject.SetActive(true);
			}
		}

		// 残りのハートは非表示
		for (; i < m_SpriteHeartIcons.Count; i++)
		{
			m_SpriteHeartIcons[i].gameObject.SetActive(false);
		}
	}



	public void Skip()
	{
		// Only tweens named "love" from StartLoveEffect are targeted; the unnamed closing tween is
		// not.
		iTween.StopAndCompleteByName(gameObject, "love");
	}

	private void StartLoveEffect(float start, float end)
	{
		var addLove = end - start;
		var loveDelta = (m_UserCard.after.love - m_UserCard.before.love);
		// The whole gain takes 0.5 s, split across segments by their share. With before 100 and
		// after 500, a 100→300 segment lasts 0.5×200/400 = 0.25 s. Durations never go below 0.01
		// s.
		var moveTime = loveDelta > 0 ? 0.5f * addLove / loveDelta : 0;
		var onUpdate = new Action<float>(OnUpdateLoveEffect);
		var onComplete = new Action(OnCompleteLoveEffect);
		iTween.ValueTo(gameObject, iTween.Hash(
						"name", "love",
						"from", start,
						"to", end,
						"time", Mathf.Max(moveTime, 0.01f),
						"onupdate", onUpdate,
						"oncomplete", onComplete
					));
	}
	private void OnUpdateLoveEffect(float val)
	{
		m_NowLove = val;

		m_LoveSlider.value = GetSliderValue(m_NowLoveLevel, m_NowLove);
		WriteLove((int)m_NowLove, m_NowLoveLevel);

		m_CountSE++;
		// The count sound plays on every fourth update; the counter is never reset between plays.
		if (m_CountSE % 4 == 0)
		{
			// カウントSEを鳴らす
			Singleton<SoundManager>.I.Play(SoundManager.SE.count, false);
		}
	}
	private void OnCompleteLoveEffect()
	{
		// While levels remain, each finished segment raises the level by one, then continues from
		// the current love up to the next cap or after.love.
		if (m_NowLoveLevel < m_UserCard.after.loveLevel) // ハートレベル上昇
		{
			m_NowLoveLevel++;

			// ハート設定
			SetLevelIcon(m_NowLoveLevel, true);
			StartLoveEffect(m_NowLove, Mathf.Min(m_UserCard.after.love, GetLoveMax(m_NowLoveLevel)));
			// On reaching the final level, an effect is attached to this item at its local origin
			// with unit scale.
			if (m_NowLoveLevel == m_UserCard.after.loveLevel)
			{
				Singleton<SoundManager>.I.Play(SoundManager.SE.count, false);
				Transform trans = transform;

				EffectController obj = Singleton<EffectManager>.I.Create(286, trans);

				if (obj != null)
				{
					obj.Parent = trans;
					obj.LocalPosition = Vector3.zero;
					obj.LocalScale = Vector3.one;
				}
			}
		}
		else
		{
			// Writes the exact after values, because tween updates are truncated to int.
			WriteLove(m_UserCard.after.love, m_UserCard.after.loveLevel);
			float moveTime = 0;
			// The label punches only when love grew; otherwise the closing tween has zero length.
			if (m_UserCard.before.love < m_UserCard.after.love)
			{
				moveTime = 0.75f;
				iTween.PunchScale(m_LoveLabel.gameObject, iTween.Hash(
					"amount", Vector3.one * 1.5f,
					"time", 0.75f,
					"easetype", iTween.EaseType.easeInSine
					)
				);
			}
			// This tween only delays setting m_IsComplete until the punch finishes.
			iTween.ValueTo(this.gameObject, iTween.Hash(
							"from", 0.0f,
							"to", 1.0f,
							"time", moveTime,
							"onupdate", string.Empty,
							"oncomplete", new Action(() => { m_IsComplete = true; })
							));
		}
	}
}
