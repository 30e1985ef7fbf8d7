/*
 * Plays a timed reveal of an automatic quest's rewards on top of an existing UI_Result.
 * AppendFeature wires this object to the result screen, adds a retry button beside the Next button
 * and keeps this object hidden until Open. Open sets up the result and shows rewards at step 0,
 * then waits for the result screen's own opening. After that, a small state machine driven from
 * Update tweens a progress bar over SWEEP_TIMES seconds and advances the shown rewards in
 * m_StepTotal steps. The end state hides the bar, enables both buttons and shows the full rewards,
 * each step being drawn from the partial copy GenerateGradualReward builds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class UI_SweepResult : FeatureBase
{
	public const string UI_PATH = "UI_Sweep_Result";

	/// <summary>
	/// Length, in seconds, of the progress bar tween.
	/// </summary>
	public const float SWEEP_TIMES = 3.0f;

	[SerializeField]
	UISlider m_ProgressBar;

	[SerializeField]
	GameObject m_SweepResultHint;

	UI_Result m_ResultUI;
	UISprite m_btnPlayerNext_BG;
	UISprite m_btnPlayerNext_FG;
	
	QuestCompleteModel.Param m_QuestResult;
	QuestCompleteModel.Param m_QuestResultBefore;
	UI_Area m_Area;
	UI_SweepQuest m_SweepQuest;
	UI_QuestListItem m_QuestItem;

	StateContext<UI_SweepResult> m_StateController = new StateContext<UI_SweepResult>();
	/// <summary>
	/// Rewards are revealed in thirds. m_StepCurr holds the step last drawn.
	/// </summary>
	int m_StepTotal = 3;
	int m_StepCurr = 1;

	List<QuestCompleteModel.UserCard.Info> userCardsAfter = new List<QuestCompleteModel.UserCard.Info>();
	QuestCompleteModel.Drop cacheDrop = new QuestCompleteModel.Drop();

	void Update()
	{
		m_StateController.Update();
	}


	// 初期化.
	public override void AppendFeature(Transform parent, Hashtable ht)
	{
		if (ht != null && ht.ContainsKey("ResultUI"))
		{
			m_ResultUI = ht["ResultUI"] as UI_Result;
		}
		if (m_ResultUI != null)
		{
			m_btnPlayerNext_BG = m_ResultUI.ButtonPlayerNext.tweenTarget.GetComponent<UISprite>();
			m_btnPlayerNext_FG = m_btnPlayerNext_BG.transform.FindChild("Sprite (txt_yes)").GetComponent<UISprite>();
			// Marks the result screen as a sweep result and hands it the retry button created
			// here.
			m_ResultUI.m_SweepFlag = 1;

			UI_SweepRetry retry = CNFeatureManager.I.AppendUI<UI_SweepRetry>("UI_SweepRetry",
			                                                                m_ResultUI.ButtonPlayerNext.transform.parent,
			                                                                CNFeatureManager.I.Hash(new object[] { "ResultUI", m_ResultUI }));
			m_ResultUI.m_ButtonRetrySweep = retry.BtnRetry;
		}

		if (ht != null && ht.ContainsKey("UI_Area"))
		{
			m_Area = ht["UI_Area"] as UI_Area;
		}
		if (ht != null && ht.ContainsKey("UI_SweepQuest"))
		{
			m_SweepQuest = ht["UI_SweepQuest"] as UI_SweepQuest;
		}
		if (ht != null && ht.ContainsKey("UI_QuestListItem"))
		{
			m_QuestItem = ht["UI_QuestListItem"] as UI_QuestListItem;
		}

		gameObject.SetActive(false);
	}

	// お掃除クエスト結果表示.
	public void Open(QuestCompleteModel ret, System.Action<bool> onComplete)
	{
		
		m_QuestResult = ret.result;
		m_QuestResultBefore = null;
		// The progress bar shows over the result while the rewards step in.
		gameObject.SetActive(true);

		if (m_ResultUI != null)
		{
			// Setup's callback draws step 0 and runs OpenImp on the result screen's coroutine
			// runner.
			m_ResultUI.Setup(m_QuestResult, () => {

				GenerateGradualReward(0);
				m_ResultUI.StepSweepReward(m_QuestResultBefore);
				
				m_ResultUI.StartCoroutine(OpenImp(onComplete));
			});
		}
	}

	
	IEnumerator OpenImp(System.Action<bool> onComplete)
	{
		//動きが出終わるまで待つ
		yield return m_ResultUI.StartCoroutine(m_ResultUI.OpenImp(onComplete));

		//ステートを開始
		m_StateController.SetState(new SweepStateStart(this));

		// Both buttons stay disabled, with greyed sprites, until SweepStateEnd starts.
		m_ResultUI.ButtonPlayerNext.isEnabled = false;
		if (m_ResultUI.m_ButtonRetrySweep != null)
		{
			m_ResultUI.m_ButtonRetrySweep.isEnabled = false;
		}
		m_btnPlayerNext_BG.spriteName = "btn_common2_disable";
		m_btnPlayerNext_FG.spriteName = "txt_ok_disable";
	}

	void StepSweepReward(int step)
	{
		// Steps above m_StepTotal are ignored.
		if (step > m_StepTotal)
		{
			return;
		}
		m_StepCurr = step;

		GenerateGradualReward(m_StepCurr);
		m_ResultUI.StepSweepReward(m_QuestResultBefore);
	}


	class SweepStateBase : StateBase<UI_SweepResult>
	{
		protected UI_SweepResult m_sweepResultUI;

		public SweepStateBase(UI_SweepResult ui) : base(ui) { m_sweepResultUI = ui; }
	}

	class SweepStateStart : SweepStateBase
	{
		public SweepStateStart(UI_SweepResult ui) : base(ui) { }

		public override void Start()
		{
			System.Action<float> valueTo = (float v) =>
			{
				m_sweepResultUI.m_ProgressBar.value = v;

				//報酬確定表示の更新
				int old = m_sweepResultUI.m_StepCurr;
				// Example: v 0.1 gives 0, which differs from the initial 1 and draws step 0. v
				// 0.34 draws step 1, v 0.67 draws step 2 and v 1.0 draws step 3.
				int val = Mathf.FloorToInt(v * m_sweepResultUI.m_StepTotal);
				if(val != old)
				{
					m_sweepResultUI.StepSweepReward(val);
				}
			};

			System.Action onComplete = () =>
			{
				//完了ステートに遷移
				m_sweepResultUI.m_StateController.SetState(new SweepStateEnd(m_sweepResultUI));				
			};

			//三秒かけてなめらかに報酬確定表示を進める
			iTween.ValueTo(m_sweepResultUI.gameObject,
			               iTween.Hash("from", 0.0f,
			                           "to", 1.0f,
			                           "time", SWEEP_TIMES,
			                           "onupdate", valueTo,
			                           "oncomplete", onComplete));
		}
	}

	class SweepStateEnd : SweepStateBase
	{
		public SweepStateEnd(UI_SweepResult ui) : base(ui) { }

		public override void Start()
		{
			base.Start();
			
			//プログレスバーを非表示
			m_sweepResultUI.m_ProgressBar.gameObject.SetActive(false);
			
			//お掃除完了ヒントを表示
			m_sweepResultUI.m_SweepResultHint.SetActive(true);
			
			//やめときますボタンを有効化
			m_sweepResultUI.m_ResultUI.ButtonPlayerNext.isEnabled = true;
			if (m_sweepResultUI.m_ResultUI.m_ButtonRetrySweep != null)
			{
				m_sweepResultUI.m_ResultUI.m_ButtonRetrySweep.isEnabled = true;
			}
			m_sweepResultUI.m_btnPlayerNext_BG.spriteName = "btn_common_yes";
			m_sweepResultUI.m_btnPlayerNext_FG.spriteName = "btn_text_ok";

			m_sweepResultUI.OnSweepComplete();
		}
	}
	

	void OnSweepComplete()
	{
		// Draws the final step even if the tween's last update already drew it.
		StepSweepReward(m_StepTotal);
		m_ResultUI.OnSweepFinished();
	}

	void GenerateGradualReward(int step)
	{
		// 獲得リソースを徐々に表示するために修正した値を作る.
		if (m_QuestResultBefore == null)
		{
			// On the first call only, the copy gets a JSON-cloned userStatus but shares userCards
			// and retRewards with m_QuestResult. That is why the card after values are saved in
			// userCardsAfter and the drop lists are copied into cacheDrop before the steps
			// overwrite them.
			m_QuestResultBefore = new QuestCompleteModel.Param();
			m_QuestResultBefore.userStatus = ObjectClone<QuestCompleteModel.UserStatus>(m_QuestResult.userStatus);
			m_QuestResultBefore.userCards = m_QuestResult.userCards;
			m_QuestResultBefore.retRewards = m_QuestResult.retRewards;
			m_QuestResultBefore.openBuildList = m_QuestResult.openBuildList;
			m_QuestResultBefore.boostType = m_QuestResult.boostType;
			m_QuestResultBefore.boostFlag = m_QuestResult.boostFlag;
			m_QuestResultBefore.ballotFlag = m_QuestResult.ballotFlag;
			m_QuestResultBefore.followNum = m_QuestResult.followNum;
			m_QuestResult.achievements = m_QuestResult.achievements;

			// フェイクのステータス初期化.
			m_QuestResultBefore.userStatus.after = ObjectClone(m_QuestResultBefore.userStatus.before);
			for (int idx = 0 ; idx < m_QuestResultBefore.userCards.Count ; ++idx)
			{
				userCardsAfter.Add(m_QuestResultBefore.userCards[idx].after);
				m_QuestResultBefore.userCards[idx].after = m_QuestResultBefore.userCards[idx].before;
			}

			QuestCompleteModel.ResultReward retRewards = m_QuestResult.retRewards;
			cacheDrop.getItems = ListClone(retRewards.drops.getItems);
			cacheDrop.getCards = ListClone(retRewards.drops.getCards);
			cacheDrop.getWeapons = ListClone(retRewards.drops.getWeapons);
			cacheDrop.getOrnaments = ListClone(retRewards.drops.getOrnaments);
		}

		// 取得予約リソースを徐々に表示.
		if (step >= m_StepTotal)
		{
			// At the last step the real result is shown: card after values come back and the drops
			// return to the full copies.
			m_QuestResultBefore = m_QuestResult;
			for (int idx = 0 ; idx < m_QuestResultBefore.userCards.Count; ++idx)
			{
				m_QuestResultBefore.userCards[idx].after = userCardsAfter[idx];
			}
			m_QuestResultBefore.retRewards.drops = cacheDrop;
		}
		else
		{
			QuestCompleteModel.UserStatus userStatus = m_QuestResult.userStatus;
			// Example: with gold 100 before and 400 after, step 1 shows 100 + floor(300 × 1 / 3) =
			// 200. Exp and level stay at their before values until the last step.
			int gold = Mathf.FloorToInt((float)(userStatus.after.gold - userStatus.before.gold) * step / m_StepTotal);
			int soul = Mathf.FloorToInt((float)(userStatus.after.soul - userStatus.before.soul) * step / m_StepTotal);
			int exp = 0;
			
			m_QuestResultBefore.userStatus.after.gold = userStatus.before.gold + gold;
			m_QuestResultBefore.userStatus.after.soul = userStatus.before.soul + soul;
			m_QuestResultBefore.userStatus.after.exp = userStatus.before.exp + exp;
			//Lv表示は変化させない
			m_QuestResultBefore.userStatus.after.level = m_QuestResultBefore.userStatus.before.level;
			
			QuestCompleteModel.ResultReward retRewards = m_QuestResultBefore.retRewards;
			// These drops are the shared m_QuestResult.retRewards.drops, so each step overwrites
			// them with a prefix of the cached lists.
			QuestCompleteModel.Drop stepDrops = retRewards.drops;
			
			stepDrops.getItems = LerpDropList(cacheDrop.getItems, step);
			stepDrops.getCards = LerpDropList(cacheDrop.getCards, step);
			stepDrops.getWeapons = LerpDropList(cacheDrop.getWeapons, step);
			stepDrops.getOrnaments = LerpDropList(cacheDrop.getOrnaments, step);
		}
	}
	
	List<T> LerpDropList<T>(List<T> srcList, int factor)
	{
		if (srcList == null)
		{
			return srcList;
		}
		// Keeps the first floor(count × factor / m_StepTotal) entries; for example, 5 items at
		// step 2 keep 3. A null list passes through unchanged.
		return srcList.GetRange(0, Mathf.FloorToInt(srcList.Count * ((float)factor / m_StepTotal)));
	}

	// 検証実装
	public T ObjectClone<T>(T obj) where T : new()
	{
		// Makes a deep copy by a JSON round trip, so only what the serializer writes survives the
		// copy.
		var encoded = JSONSerializer.Serialize<T>(obj);
		return JSONSerializer.Deserialize<T>(encoded);
	}
	public List<T> ListClone<T>(List<T> list)
	{
		if (list == null || list.Count <= 0)
		{
			return list;
		}
		// Makes a shallow copy. A null or empty list is returned as the same instance.
		return list.GetRange(0, list.Count);
	}
}
