/*
 * Audio message row: a tap plays the message's voice clip through GameCommunication, and
 * StopPlayAudio stops playback; any exception in either is swallowed.
 */
using System;
using UnityEngine;

/// <summary>
/// ゲーム内コミュニケーション：音声メッセージ表示クラス
/// </summary>
public class UI_IMMessageAudio : UI_IMMessage
{

	/// <summary>
	/// 開く
	/// </summary>
	public override void Open(IMMessageBase message, bool onlyShowBubble) 
	{
		base.Open(message, onlyShowBubble);
		
		// Forces the collider on, whatever the base chose.
		SetTouchEnable(true);
	}
	
	public virtual void StopPlayAudio()
	{
		try 
		{
			IMMessageAudio _mes = (IMMessageAudio)message;
			Singleton<GameCommunication>.I.StopAudioMessage ();
		} 
		catch (Exception e) 
		{
		}
	}

	/// <summary>
	/// ボタン処理
	/// </summary>
	protected override void OnButton (GameObject obj)
	{
		try 
		{	// 音声再生
			// A message that is not IMMessageAudio fails this cast and is silently ignored by the
			// catch.
			IMMessageAudio _mes = (IMMessageAudio)message;
			Singleton<GameCommunication>.I.PlayAudioMessage (_mes.gotyeMessage);
		} 
		catch (Exception e) 
		{	// ただの音声再生ボタンなので何もしない
		}
	}
}
