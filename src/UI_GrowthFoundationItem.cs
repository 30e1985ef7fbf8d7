/*
 * Draws one reward row. Open stores the reward and a claim callback, shows the level sprite and
 * the gold amount in two four-digit sprite sets, picks the three- or four-digit layout, and sets
 * the buttons and dimming from the reward's status. Pressing the get button hands the row to the
 * callback once. ReceiveEffect then swaps to the done button, plays a jingle and runs the caller's
 * continuation.
 */
using System.Collections.Generic;
using UnityEngine;

public class UI_GrowthFoundationItem : FeatureBase
{
	public const string UI_PATH = "UI_GrowthFoundationItem";

	[SerializeField]
	private UISprite		condition	= null;

	[SerializeField]
	private UIButton		getButton	= null;

	[SerializeField]
	private UIButton		doneButton	= null;

	[SerializeField]
	private List<UISprite>	costNumber		= null;

	[SerializeField]
	private List<UISprite>	doneCostNumber	= null;

	[SerializeField]
	private GameObject		infoFourNum	= null;

	[SerializeField]
	private GameObject		infoThreeNum= null;

	/// <summary>
	/// 獲得受け取りを押したときの挙動
	/// </summary>
	private System.Action<UI_GrowthFoundationItem> mOnClickReceive;
	/// <summary>
	/// Reward last passed to Open. The owning panel matches rows to new list data by its grade.
	/// </summary>
	public GrowthFoundationListModel.FoundationReward Reward
	{
		get;
		private set;
	}

	/// <summary>
	/// Creates a row under parent and fills it. The panel calls this for each reward that has no
	/// row yet.
	/// </summary>
	public static void OpenGrowthFoundationItem(GrowthFoundationListModel.FoundationReward reward, System.Action<UI_GrowthFoundationItem> onClickReceive, GameObject parent)
	{
		UI_GrowthFoundationItem item = CNFeatureManager.I.AppendUI<UI_GrowthFoundationItem>(UI_PATH, parent.transform, null);
		item.Open(reward, onClickReceive);
	}

    //　数値を表示スプライトにあてがう
    private void SetCostNumberDisplay(int setvalue, ref List<UISprite> numlist)
    {
        // Uses the same digit scheme with four sprites, starting from the thousands digit. For
        // example, 500 gives 0,5,0,0 with the first sprite hidden. It needs exactly four sprites;
        // with any other count nothing changes.
        int denominator = 1000;     //最大4桁　上位の桁がゼロなら非表示
        int buff_value  = setvalue;

        if (numlist != null && numlist.Count == 4)
        {
            int listnum = 0;
            bool isValFlg = false;
            while (denominator >= 1)
            {
                int scalePower = (buff_value/denominator)%10;
                if (scalePower > 0)
                {
                    isValFlg = true;
                }
                numlist[listnum].gameObject.SetActive(isValFlg);
                numlist[listnum].spriteName = "txt_" + scalePower.ToString();
                ++listnum;
                denominator/=10;
            }
        }
    }

	public void Open(GrowthFoundationListModel.FoundationReward reward, System.Action<UI_GrowthFoundationItem> onClickReceive)
	{
		Reward = reward;
		mOnClickReceive = onClickReceive;

        condition.spriteName = "level" + Reward.level.ToString();

        SetCostNumberDisplay(Reward.gold, ref costNumber);
        SetCostNumberDisplay(Reward.gold, ref doneCostNumber);
        // Gold under 1000 shows the three-digit layout, so 999 uses three digits and 1000 uses
        // four.
        if (Reward.gold <1000)
        {
            //  3桁数字
            infoFourNum.SetActive(false);infoThreeNum.SetActive(true);
        }else
        {
            //  4桁数字
            infoFourNum.SetActive(true);infoThreeNum.SetActive(false);
        }

		// Out-of-period and unreached rows look the same: the get button shows, but its collider
		// is off and the row is dimmed to half alpha. Only unreceived rows can be clicked.
		// Received rows show the done button, and an unknown status hides both buttons.
		switch((GrowthFoundationStatus)Reward.status)
		{
		// 期間外
		case GrowthFoundationStatus.GROWTH_FOUNDATION_STATUS_UNABLED : {
			// 獲得ボタン
			getButton.gameObject.SetActive(true);
			getButton.GetComponent<Collider>().enabled = false;
			getButton.UpdateColor(false, true);

			// 文字系
			SetChildrenSpriteAlpha(0.5f);

			// DONEボタン非表示
			doneButton.gameObject.SetActive(false);
		}break;

		// 未達成
		case GrowthFoundationStatus.GROWTH_FOUNDATION_STATUS_UNREACHED : {
			// 獲得ボタン
			getButton.gameObject.SetActive(true);
			getButton.GetComponent<Collider>().enabled = false;
			getButton.UpdateColor(false, true);

			// 文字系
			SetChildrenSpriteAlpha(0.5f);

			// DONEボタン非表示
			doneButton.gameObject.SetActive(false);
		}break;

		// 未獲得
		case GrowthFoundationStatus.GROWTH_FOUNDATION_STATUS_UNRECEIVED : {
			// 獲得ボタン
			getButton.gameObject.SetActive(true);
			getButton.GetComponent<Collider>().enabled = true;
			doneButton.gameObject.SetActive(false);
			getButton.UpdateColor(true, true);

			// 文字系
			SetChildrenSpriteAlpha(1.0f);
		}break;

		// 獲得済
		case GrowthFoundationStatus.GROWTH_FOUNDATION_STATUS_RECEIVED : {
			getButton.gameObject.SetActive(false);
			doneButton.gameObject.SetActive(true);

			// 文字系
			SetChildrenSpriteAlpha(1.0f);
		}break;

		// ありえないが、ステータス表示不明なら・・・
		default : {
			getButton.gameObject.SetActive(false);
			doneButton.gameObject.SetActive(false);

			// 文字系
			SetChildrenSpriteAlpha(1.0f);
		}break;
		}
	}

	/// <summary>
	/// Continuation stored by ReceiveEffect and run by onCompleteScaleTo.
	/// </summary>
	private System.Action m_onEffectComplete = null;
	/// <summary>
	/// Switches the row to its claimed look, starts the jingle and runs OnComplete right away.
	/// </summary>
	public void ReceiveEffect(System.Action OnComplete)
	{
		m_onEffectComplete = OnComplete;

		getButton.gameObject.SetActive(false);
		doneButton.gameObject.SetActive(true);

		onCompleteScaleTo ();
	}

	/// <summary>
	/// Dims every child sprite, then resets the condition sprite and the sprites on the get
	/// button's own object to full alpha. The order matters, because the first loop also reaches
	/// those sprites.
	/// </summary>
	private void SetChildrenSpriteAlpha(float alphaval)
	{
		foreach(UISprite sprite_obj in this.gameObject.GetComponentsInChildren<UISprite>())
		{
			sprite_obj.alpha = alphaval;
		}

		condition.alpha = 1.0f;//条件達成：ステータスのサインはアルファ効果対象外
        foreach(UISprite sprite_obj in getButton.gameObject.GetComponents<UISprite>())
        {
            sprite_obj.alpha = 1.0f;
        }
	}
		

	private void onCompleteScaleTo()
	{
		Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Result_itemget, false);

		m_onEffectComplete();
	}

	private void OnButton(GameObject buttonObj)
	{
		switch(buttonObj.name)
		{
		// 獲得ボタン
		case "Button Get"		:
			// Clearing the callback makes further presses do nothing until Open sets it again, so
			// each Open allows one claim request.
			if (mOnClickReceive != null) { mOnClickReceive(this); }
			mOnClickReceive = null;
		break;
		}
	}
}
