using UnityEngine;
using System.Collections;

/// <summary>
/// 街を歩く住人 (と散歩中の自キャラ). タップで挨拶し, 会話イベントがあれば会話する.
/// </summary>
public class TownCharacter : Player
{
	public CardModel.Param Card { get; set; }	// 住人のカード
	public int GreetFlag { get; set; }			// 今日もう挨拶したか (1: した)
	public int Index { get; set; }				// 出現順の番号
	public bool IsPlayLoveup { get; private set; }	// 親密度アップ演出中

	const float loveupTime = 1.0f;

	/// <summary>
	/// タップされた: まだ挨拶していなければ挨拶 (親密度アップ), していれば会話イベント.
	/// </summary>
	public void OnSelectPlayer()
	{
		// Without a card there is nothing to greet or talk with.
		if (Card == null)
		{
			return;
		}
		if (GreetFlag == 0)
		{
			// The flag is set before the request, so a second tap goes to talk instead of greeting
			// twice.
			GreetFlag = 1;
			StartCoroutine(PlayLoveup());
			Singleton<TownManager>.I.RequestGreet(this);
		}
		else
		{
			TalkEvent();
		}
	}

	IEnumerator PlayLoveup()
	{
		IsPlayLoveup = true;
		// IsPlayLoveup stays true for loveupTime (1 s).
		yield return new WaitForSeconds(loveupTime);
		IsPlayLoveup = false;
	}

	/// <summary>
	/// 頭の上のイベントアイコン.
	/// </summary>
	public void ShowEventIcon(bool show)
	{
		transform.Find("EventIcon").gameObject.SetActive(show);
	}

	/// <summary>
	/// 始まっている会話イベント (状態 1) のうち最初のものを再生し, 終わったらサーバーに伝える.
	/// </summary>
	public void TalkEvent()
	{
		string talk = null;
		// The first slot with status 1, in the order checked, is played; if none has one, nothing
		// opens.
		if (Card.talkEventName0Status == 1) talk = Card.talkEventName0;
		else if (Card.talkEventName1Status == 1) talk = Card.talkEventName1;
		else if (Card.talkEventName2Status == 1) talk = Card.talkEventName2;
		else if (Card.talkEventName3Status == 1) talk = Card.talkEventName3;
		else if (Card.talkEventName4Status == 1) talk = Card.talkEventName4;
		else if (Card.talkEventName6Status == 1) talk = Card.talkEventName6;
		else if (Card.talkEventName7Status == 1) talk = Card.talkEventName7;
		if (string.IsNullOrEmpty(talk))
		{
			return;
		}
		// RequestTalkEnd runs on TownManager, so it keeps running even if this character is
		// disabled or destroyed.
		Singleton<UIManager>.I.CommonUI.OpenTalk(talk, gameObject, () => {
			Singleton<TownManager>.I.StartCoroutine(Singleton<TownManager>.I.RequestTalkEnd(this));
		});
	}
}
