/*
 * Holds TownManager's state enums and three coroutines that send a citizen's unit-card id to the
 * server to end a talk event, greet the citizen, or awaken them. Each call locks the UI with
 * InRegulateUI, yields on WaitForRequest, sets the wait flag, sends the request, and unlocks the
 * UI in the callback. On success the returned card replaces the matching stock card, the matching
 * unit in every deck, and the TownCharacter's own card, and the wait flag is then cleared. On
 * error a Yes/No dialog clears the flag, and then either restarts the same coroutine or switches
 * to the fatal out-game scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Message;

public partial class TownManager : Singleton<TownManager>
{
	public enum ActionMode {
		None = 0,
		InAjitoMove,
		InBathMove,
		Max
	}
	public enum BuildingModelSize {
		Size1x1 = 0,		// データ仕様にあわせて頭文字を大文字にしている
		Size2x2,
		Size3x2,
		Size3x3,
		Size4x3,
		Size4x4,
		Max
	}
	private enum ColorIndex {
		Building = 0,
		Sky,
		Ship,
		Field,
		Character,
		Max
	}
	public enum InHouseMoveParam {
		None = 0,
		Town = 1,
		Max
	}
	public enum NextScene {
		OutGame = 0,
		Odekake,
		ResetSaveData,
		Max
	}
	public enum PlayingMode {
		MyHome = 0,
		Odekake,
		Max
	}

	public enum StateID {
		Setup = 0,
		Idle,
		Walking,
		ActionMove,
		Cleanup,
		InTheBath,
		AppearEvent,
		ExploreMove,
		ExploreAppear,

		Max
	}

	/// <summary>
	/// Ends chara's talk event. The refreshed card then decides whether the event icon comes back
	/// and whether AwakeEvent fires.
	/// </summary>
	public IEnumerator RequestTalkEnd(TownCharacter chara) 
	{
		InRegulateUI();
		yield return StartCoroutine(WaitForRequest());
		TownCitizenGreetModel.RequestTalkEventEnd request = new TownCitizenGreetModel.RequestTalkEventEnd();
		request.ucId = chara.Card.ucId;
		SetWaitRequest(true);
		NetworkManager.I.Request<TownCitizenGreetModel.RequestTalkEventEnd, TownCitizenGreetModel>(TownCitizenGreetModel.RequestTalkEventEnd.path, request, delegate(TownCitizenGreetModel ret) {
			OutRegulateUI();
			if(ret.Error == App.Network.Error.NONE) {
				chara.ShowEventIcon(false);
				// FindIndex gives -1 when the card is not in stock, so the replacement is skipped
				// instead of indexing out of range.
				int charaIndex = Singleton<GlobalDataManager>.I.m_Player.stockCards.FindIndex((o) => o.UcId == chara.Card.UcId);
				if(charaIndex != -1) {
					Singleton<GlobalDataManager>.I.m_Player.stockCards[charaIndex] = ret.result.card;
				}
				// One card can sit in several decks, and in each deck only the first unit with the
				// card is updated.
				foreach(var deck in Singleton<GlobalDataManager>.I.m_Player.decks) {
					charaIndex = deck.units.FindIndex((o) => o.Card.UcId == chara.Card.UcId);
					if(charaIndex != -1) {
						deck.units[charaIndex].Card = ret.result.card;
					}
				}
				chara.Card = ret.result.card;
				// && binds tighter than ||, so the love check pairs only with event 5 still at
				// status 0. For example, love 100 with loveMax 100 and status 5 at 0 shows the
				// icon.
				if(chara.Card.talkEventName0Status == 1
					|| chara.Card.talkEventName1Status == 1
					|| chara.Card.talkEventName2Status == 1
					|| chara.Card.talkEventName3Status == 1
					|| chara.Card.talkEventName4Status == 1
					|| chara.Card.loveMax <= chara.Card.love && chara.Card.talkEventName5Status == 0
					|| chara.Card.talkEventName6Status == 1
					|| chara.Card.talkEventName7Status == 1
				) {
					chara.ShowEventIcon(true);
				}

				// Awakening fires when events 0 to 4 all have status 2 and love has reached
				// loveMax. Otherwise it fires at evolveStep 1 when event 6 is 2 and event 7 is
				// still 1.
				if(chara.Card.talkEventName0Status == 2
					&& chara.Card.talkEventName1Status == 2
					&& chara.Card.talkEventName2Status == 2
					&& chara.Card.talkEventName3Status == 2
					&& chara.Card.talkEventName4Status == 2
					&& chara.Card.loveMax <= chara.Card.love
				) {
					AwakeEvent(chara);
				}
				else if(chara.Card.evolveStep == 1 && chara.Card.talkEventName6Status == 2 && chara.Card.talkEventName7Status == 1) {
					AwakeEvent(chara);
				}
				SetWaitRequest(false);
			}
			else {
				// The wait flag stays set while the dialog is open. Choosing Yes starts this
				// coroutine again, which locks the UI and resends the same card id.
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, delegate(Dialog.Result sel)
				{
					SetWaitRequest(false);
					if(sel == Dialog.Result.Yes) {
						StartCoroutine(RequestTalkEnd(chara));
					}
					else {
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
			}
		});
	}


	/// <summary>
	/// Greets chara. On success it updates every copy of the card, unlocks the returned
	/// achievements, runs onComplete, and only then clears the wait flag. A retry after an error
	/// passes on the same onComplete.
	/// </summary>
	private IEnumerator RequestCharaGreet(TownCharacter chara, Action onComplete) 
	{
		InRegulateUI();
		yield return StartCoroutine(WaitForRequest());
		TownCitizenGreetModel.RequestGreet request = new TownCitizenGreetModel.RequestGreet();
		request.ucId = chara.Card.ucId;
		SetWaitRequest(true);
		NetworkManager.I.Request<TownCitizenGreetModel.RequestGreet, TownCitizenGreetModel>(TownCitizenGreetModel.RequestGreet.path, request, delegate(TownCitizenGreetModel ret)
		{
			OutRegulateUI();
			if(ret.Error == App.Network.Error.NONE) {
				int charaIndex = Singleton<GlobalDataManager>.I.m_Player.stockCards.FindIndex((o) => o.UcId == chara.Card.UcId);
				if(charaIndex != -1) {
					Singleton<GlobalDataManager>.I.m_Player.stockCards[charaIndex] = ret.result.card;
				}
				foreach(var deck in Singleton<GlobalDataManager>.I.m_Player.decks) {
					charaIndex = deck.units.FindIndex((o) => o.Card.UcId == chara.Card.UcId);
					if(charaIndex != -1) {
						deck.units[charaIndex].Card = ret.result.card;
					}
				}
				chara.Card = ret.result.card;

				NetworkNative.unlockAchievements(ret.result.achievements);

				if(onComplete != null) {
					onComplete();
				}

				SetWaitRequest(false);
			}
			else {
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, delegate(Dialog.Result sel)
				{
					SetWaitRequest(false);
					if(sel == Dialog.Result.Yes) {
						StartCoroutine(RequestCharaGreet(chara, onComplete));
					}
					else {
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
			}
		});
	}


	/// <summary>
	/// Awakens chara. Along with the card copies, it updates the town's walking card and the
	/// player's item stock from the reply.
	/// </summary>
	private IEnumerator RequestAwake(TownCharacter chara, Action onComplete)
	{
		InRegulateUI();
		yield return StartCoroutine(WaitForRequest());
		TownCitizenAwakeModel.RequestAwake request = new TownCitizenAwakeModel.RequestAwake();
		request.ucId = chara.Card.ucId;
		SetWaitRequest(true);
		NetworkManager.I.Request<TownCitizenAwakeModel.RequestAwake, TownCitizenAwakeModel>(TownCitizenAwakeModel.RequestAwake.path, request, delegate(TownCitizenAwakeModel awakeRet)
		{
			OutRegulateUI();
			if(awakeRet.Error == App.Network.Error.NONE) {
				// Drops the cached skill tree for this card id, so the cache keeps no tree for the
				// card as it was before awakening.
				Singleton<GlobalDataManager>.I.skillTreeListModelCache.Remove(request.ucId);
				int charaIndex = Singleton<GlobalDataManager>.I.m_Player.stockCards.FindIndex(o => o.UcId == chara.Card.UcId);
				if(charaIndex != -1) {
					Singleton<GlobalDataManager>.I.m_Player.stockCards[charaIndex] = awakeRet.result.card;
				}
				foreach(var deck in Singleton<GlobalDataManager>.I.m_Player.decks) {
					charaIndex = deck.units.FindIndex((opp => {return opp.Card.UcId == chara.Card.UcId;}));
					if(charaIndex != -1) {
						deck.units[charaIndex].Card = awakeRet.result.card;
					}
				}
				// The match uses the returned walkCard's id rather than chara's card, and the
				// entry is replaced in place only when it is found.
				charaIndex = Singleton<TownManager>.I.Data.walkCardArr.FindIndex((o) => o.UcId == awakeRet.result.walkCard.UcId);
				if(charaIndex != -1) {
					Singleton<TownManager>.I.Data.walkCardArr[charaIndex] = awakeRet.result.walkCard;
				}
				
				// The returned item list replaces the player's entire stock list rather than being
				// merged into it.
				Singleton<GlobalDataManager>.I.m_Player.stockItems = awakeRet.result.items;
				chara.Card = awakeRet.result.card;
				if(onComplete != null) {
					onComplete();
				}
				SetWaitRequest(false);
			}
			else {
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, awakeRet.Error, delegate(Dialog.Result sel)
				{
					SetWaitRequest(false);
					if(sel == Dialog.Result.Yes) {
						StartCoroutine(RequestAwake(chara, onComplete));
					}
					else {
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
			}
		});
	}
}
