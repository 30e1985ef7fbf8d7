/*
 * Shows one card's affection gain on the result screen. SetupCard must run before Open: it stores
 * the card and its before and after data and displays the before state. For cards that are not
 * exclusive, Open starts a coroutine that animates the gauge level by level through chained iTween
 * value tweens, updating the slider, label and hearts, and calls onComplete once m_IsComplete is
 * set. Exclusive cards skip the animation after one frame, and SetupNobody turns the slot into an
 * empty placeholder.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

/// <summary>
/// -概要- <br>
/// リザルトでのカード好感度アイテム <br>
///
/// </summary>
public class UI_ResultLoveListItem : MonoBehaviour
{
	[SerializeField]
	private UISprite m_SpriteBG;

	/// <summary>
	/// テクスチャ
	/// </summary>
	[SerializeField]
	public UITexture m_TextureCara;

	/// <summary>
	/// 好感度値
	/// </summary>
	[SerializeField]
	private UILabel m_LabelLove;

	/// <summary>
	/// 好感度ゲージ
	/// </summary>
	[SerializeField]
	private UISlider m_SliderLove;

	/// <summary>
	/// ハートアイコン
	/// </summary>
	[SerializeField]
	private List<UISprite> m_SpriteHeartIcons;

	[SerializeField]
	private GameObject m_HeartIconsObject;

	/// <summary>
	/// 処理完了フラグ
	/// </summary>
	private bool m_IsComplete = false;

	/// <summary>
	/// CheckExclusive sets this from card.excludeFlag == 1. Exclusive cards hide the gauge and
	/// label and skip the animation.
	/// </summary>
	private bool m_IsExclusive = false;

	/// <summary>
	/// ユニット情報
	/// </summary>
	public UnitModel.Param m_Unit = null;

	/// <summary>
	/// カード情報
	/// </summary>
	public CardModel.Param m_Card = null;

	/// <summary>
	/// ユーザーカード情報
	/// </summary>
	public QuestCompleteModel.UserCard m_UserCard = null;

	/// <summary>
	/// This value and m_NowLoveLevel hold the animated state that the tween callbacks share between
	/// steps.
	/// </summary>
	private float m_NowLove = 0.0f;

	private int m_NowLoveLevel = 0;

	/// <summary>
	/// Counts tween updates, so the counting sound plays on every fourth one.
	/// </summary>
	private int m_CountSE = 0;

	bool m_hasLevelUp = false;

	/// <summary>
	/// カード無し表示にする
	/// </summary>
	public void SetupNobody()
	{
		m_Card = null;
		m_UserCard = null;

		// 背景スプライトを変更
		m_SpriteBG.spriteName = "bg_chara";

		//好感度バーと好感度数値を非表示にする
		m_SliderLove.gameObject.SetActive(false);
		m_LabelLove.gameObject.SetActive(false);
		m_TextureCara.gameObject.SetActive(false);
		m_HeartIconsObject.gameObject.SetActive(false);
	}

	/// <summary>
	/// カード情報のセットアップを行う
	/// </summary>
	public void SetupCard(CardModel.Param card, QuestCompleteModel.UserCard uc, Texture2D tex, bool isRetinueCard = false)
	{
		if (isRetinueCard)
		{
			bool _isHD = GAME_GLOBAL.IsHD();
			// The flag sprite is loaded from the HD or SD card atlas, chosen by GAME_GLOBAL.IsHD,
			// and placed at a fixed offset.
			GameObject atlasObj = Resources.Load("UI/" + (_isHD ? "HD" : "SD") + "atlas/Card_Atlas") as GameObject;
			UISprite flag = NGUITools.AddSprite(gameObject, atlasObj.GetComponent<UIAtlas>(), "valet_icon_flag");
			flag.transform.localPosition = new Vector3(57f, -46f, 0f);
			flag.depth = 15;
			flag.width = 36;
			flag.height = 34;
		}

		m_Card = card;
		m_UserCard = uc;

		// カードテクスチャを変更
		m_TextureCara.mainTexture = tex;
		m_TextureCara.color = Color.white;

		CheckExclusive(card);

		// The before values are shown first, and Open animates from them toward the after values.
		WriteLove(m_UserCard.before.love, m_UserCard.before.loveLevel);

		SetSpriteBG();

		SetLevelIcon(m_UserCard.before.loveLevel, false);

		// 好感度バーを設定
		m_SliderLove.value = GetSliderValue(m_UserCard.before.loveLevel, m_UserCard.before.love);
	}

	public bool IsSetCard()
	{
		return m_Card != null && m_UserCard != null;
	}

	/// <summary>
	/// 開く
	/// </summary>
	public void Open(System.Action onComplete)
	{
		// SetupCard must have run first, because Open_Impl reads m_UserCard.
		StartCoroutine(Open_Impl(onComplete));
	}

	/// <summary>
	/// 開く
	/// </summary>
	private IEnumerator Open_Impl(System.Action onComplete)
	{
		// 友好的な家臣だったら
		if (!m_IsExclusive)
		{
			m_IsComplete = false;
			// The first tween is capped at the current level's maximum. OnCompleteLoveEffect then
			// raises the level and continues until the after level is reached.
			m_NowLoveLevel = m_UserCard.before.loveLevel;
			m_NowLove = m_UserCard.before.love;

			// 好感度加算演出開始
			StartLoveEffect(m_NowLove, Mathf.Min(m_UserCard.after.love, GetLoveMax(m_NowLoveLevel)));

			// Polls once per frame until the final tween in OnCompleteLoveEffect sets
			// m_IsComplete.
			while (!m_IsComplete)
			{
				yield return new WaitForEndOfFrame();
			}

			if (onComplete != null)
			{
				onComplete();
			}
		}
		else
		{
			// 1F待ち
			yield return new WaitForEndOfFrame();

			if (onComplete != null)
			{
				onComplete();
			}
		}
	}

	private void CheckExclusive(CardModel.Param card)
	{
		// 排他的な家来か
		m_IsExclusive = (card.excludeFlag == 1);
		// 家来が排他的なら
		if (m_IsExclusive)
		{
			m_SliderLove.gameObject.SetActive(false);
			m_LabelLove.gameObject.SetActive(false);
		}
		else
		{
			m_SliderLove.gameObject.SetActive(true);
			m_LabelLove.gameObject.SetActive(true);
		}
	}

	private int GetLoveMax(int level)
	{
		// Uses loveNext from the first entry for the level. With no entry it returns int.MaxValue,
		// so the Mathf.Min callers cap at after.love instead.
		IEnumerable<QuestCompleteModel.LoveInfo> list = from i in m_UserCard.loveInfos where (i.loveLevel == level) select i;
		if (list.Count() <= 0)
		{
			return int.MaxValue;
		}
		return list.FirstOrDefault().loveNext;
	}

	private int GetLoveMin(int level)
	{
		IEnumerable<QuestCompleteModel.LoveInfo> list = from i in m_UserCard.loveInfos where (i.loveLevel == level) select i;
		// Uses lovePrev from the first matching entry, or 0 when the level has no entry.
		if (list.Count() <= 0)
		{
			return 0;
		}
		return list.FirstOrDefault().lovePrev;
	}

	private float GetSliderValue(int level, float love)
	{
		// Level 5 and above are shown as a full gauge.
		if (level >= 5)
		{
			return 1.0f;
		}
		int tMax = GetLoveMax(level);
		int tMin = GetLoveMin(level);
		// Gives progress within the level. For example, min 100, max 300 and love 200 give 100 /
		// 200 = 0.5.
		return ((love - tMin) / (tMax - tMin));
	}

	private void WriteLove(int currentLove, int minLove, int maxLove)
	{
		// Shows progress relative to the level's start. For example, love 250 with min 100 and max
		// 300 shows "150/200".
		m_LabelLove.text = string.Format("{0}/{1}", currentLove - minLove, maxLove - minLove);
	}

	private void WriteLove(int currentLove, int level)
	{
		if (level >= 5)
		{
			m_LabelLove.text = "MAX";
		}
		else
		{
			WriteLove(currentLove, GetLoveMin(level), GetLoveMax(level));
		}
	}


	private void SetSpriteBG()
	{
		// カード毎の背景を返す(決まってなかったらデフォルトを返す
		string spriteName = m_Card.GetResultBGSpriteName();
		// Cards without their own background fall back to the default sprite.
		if (string.IsNullOrEmpty(spriteName))
		{
			spriteName = "bg_chara";
		}

		// 背景スプライトを変更
		m_SpriteBG.spriteName = spriteName;

	}

	private void SetLevelIcon(int level, bool animFlag = false)
	{
		int count = 0;

		// The first loop shows hearts up to the level, limited by the number of icons, and the
		// second loop hides the rest. With animFlag, only hearts that were hidden before get the
		// punch-scale on their parent.
		for (; count < level && count < m_SpriteHeartIcons.Count; count++)
		{
			if (animFlag && !m_SpriteHeartIcons[count].gameObject.activeInHierarchy)
			{
				m_SpriteHeartIcons[count].gameObject.SetActive(true);

				var to = Vector3.one * 1.5f;
				// 拡大
				iTween.PunchScale(m_SpriteHeartIcons[count].transform.parent.gameObject, iTween.Hash(
					"amount", to,
					"time", 0.75f,
					"easetype", iTween.EaseType.easeInSine
				));
			}
			else
			{
				m_SpriteHeartIcons[count].gameObject.SetActive(true);
			}
		}

		for (; count < m_SpriteHeartIcons.Count; count++)
		{
			m_SpriteHeartIcons[count].gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// アニメーションスキップ
	/// </summary>
	public void Skip()
	{
		// Only the tween named "love" is targeted; the final wait tween in OnCompleteLoveEffect
		// has no name.
		iTween.StopAndCompleteByName(gameObject, "love");
	}

	/// <summary>
	/// 好感度開始
	/// </summary>
	private void StartLoveEffect(float start, float end)
	{
		// ゲージ増加量
		float gap = end - start;
		// 増加分
		float def = m_UserCard.after.love - m_UserCard.before.love;
		// 演出時間をいい感じに（※得た好感度が増加するゲージの半分を最初に増やす）
		float time = (def > 0.0f) ? (0.5f * gap / def) : 0.0f;

		// ゲージ増加中
		Action<float> updateEffectAction = OnUpdateLoveEffect;

		// ゲージ増加終了
		Action doneAction = OnCompleteLoveEffect;

		// アニメーション
		iTween.ValueTo(gameObject, iTween.Hash(
			"name", "love",
			"from", start,
			"to", end,
			"time", Mathf.Max(time, 0.01f),
			"onupdate", updateEffectAction,
			"oncomplete", doneAction
		));
	}

	/// <summary>
	/// 好感度増加演出
	/// </summary>
	private void OnUpdateLoveEffect(float val)
	{
		// Receives each interpolated value. Each segment lasts half its share of the total gain,
		// at least 0.01 s. For example, a gain of 200 split 100/100 across a level boundary runs
		// 0.25 s per segment, 0.5 s in all.
		m_NowLove = val;
		m_SliderLove.value = GetSliderValue(m_NowLoveLevel, m_NowLove);
		WriteLove((int)m_NowLove, m_NowLoveLevel);

		// 4回に一度SE 相談した結果
		m_CountSE++;
		// Plays the counting sound on every fourth update.
		if (m_CountSE % 4 == 0)
		{
			Singleton<SoundManager>.I.Play(SoundManager.SE.count, false, 0.0f);
		}
	}

	/// <summary>
	/// 好感度増加演出終了
	/// </summary>
	private void OnCompleteLoveEffect()
	{
		// 足りない好感度がある
		if (m_NowLoveLevel < m_UserCard.after.loveLevel)
		{
			// 次のゲージの設定
			m_NowLoveLevel++;

			// ハートを表示する
			SetLevelIcon(m_NowLoveLevel, true);

			// ゲージ増加開始
			StartLoveEffect(m_NowLove, Mathf.Min(m_UserCard.after.love, GetLoveMax(m_NowLoveLevel)));

			// この演出で求めていた好感度レベルになったらエフェクト出す
			if (m_NowLoveLevel == m_UserCard.after.loveLevel)
			{
				// Reached when the level just entered equals the after level. It plays the sound
				// and spawns the love effect, attached to this item at its origin.
				Singleton<SoundManager>.I.Play(SoundManager.SE.count, false, 0.0f);

				Transform root = transform;
				EffectController effectController = Singleton<EffectManager>.I.Create(EffectManager.Effect.Love, root);
				if (effectController != null)
				{
					effectController.Parent = root;
					effectController.LocalPosition = Vector3.zero;
					effectController.LocalScale = Vector3.one;
				}
			}
		}
		else
		{
			// With no levels left, the label and slider are set straight to the exact after
			// values.
			WriteLove(m_UserCard.after.love, m_UserCard.after.loveLevel);

			// 最終好感度値を反映
			m_SliderLove.value = GetSliderValue(m_UserCard.after.loveLevel, m_UserCard.after.love);

			// The duration stays 0 when no love was gained, so m_IsComplete is set almost at once.
			// Otherwise it waits the 0.75 s of the punch-scale.
			var time = 0.0f;

			// 変化あれば演出付ける
			if (m_UserCard.before.love < m_UserCard.after.love)
			{
				time = 0.75f;
				// 拡大
				iTween.PunchScale(m_LabelLove.gameObject, iTween.Hash(
					"amount", Vector3.one * 1.5f,
					"time", 0.75f,
					"easetype", iTween.EaseType.easeInSine
				));
			}

			Action doneAction = () =>
			{
				m_IsComplete = true;
			};
			// An empty "" onupdate is passed, and this tween is unnamed, so Skip does not affect
			// it.
			iTween.ValueTo(gameObject, iTween.Hash("from", 0.0f, "to", 1.0f, "time", time, "onupdate", "", "oncomplete", doneAction));
		}
	}
}
