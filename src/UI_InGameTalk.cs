/*
 * Runs the co-op voice chat controls: the sound and ban toggle, push-to-talk and the mic status
 * display. Awake registers UpdateTalkMessage as the GameCommunication callback. That callback
 * queues incoming room audio from other players while sound is enabled, and FixedUpdate plays one
 * queued message per step. OnPressTalk starts recording and raises the InGameManager pause flag.
 * FixedUpdate turns the mic green and starts the bar flashing once sending begins, and calls
 * OnReleaseTalk when the send completes; OnReleaseTalk clears the flag. OnDestroy unregisters the
 * callback.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UI_InGameTalk : MonoBehaviour 
{
	[SerializeField] 
	private UIButton m_ButtonSound;
	
	[SerializeField] 
	private UIButton m_ButtonBan;
	
	[SerializeField] 
	private UIButton m_ButtonTalk;
	
	[SerializeField] 
	private GameObject m_TopLeftAnchor;
	
	[SerializeField] 
	private GameObject m_TopRightAnchor;
	
	[SerializeField] 
	private GameObject m_BottomLeftAnchor;
	
	[SerializeField] 
	private GameObject m_BottomRightAnchor;
	
	[SerializeField] 
	private GameObject m_TopMicInfo;
	
	[SerializeField] 
	private GameObject m_TalkSprite;
	
	[SerializeField] 
	private UISprite m_MicSprite;
	
	[SerializeField] 
	private GameObject m_MicHoldLabel;
	
	[SerializeField]
	private List<UISprite> m_MicBarList;
	
	/// <summary>
	/// Blocks repeated OnPressTalk calls until the release or the completed send clears it.
	/// </summary>
	private bool m_PressedTalk = false;
	private bool m_EnableSound = true;
	/// <summary>
	/// Current side of the sound and talk buttons; the position methods compare against these and
	/// skip moves that change nothing.
	/// </summary>
	private bool m_IsSoundLeft = true;
	private bool m_IsTalkLeft = true;
	private bool m_IsTalkButtonMoved = false;
	/// <summary>
	/// Countdown for the mic-unavailable notice. OnPressTalk sets it to m_TimeLimit (3 s), and
	/// FixedUpdate hides the notice once it drops below zero.
	/// </summary>
	private float m_TimeCounter = 0.0f;
	private float m_TimeLimit = 3.0f;
	/// <summary>
	/// Phase of the mic bar flash: FlashTalkBarList advances basicAlpha by deltaAlpha on each call.
	/// </summary>
	private float basicAlpha = 0.4f;
	private float deltaAlpha = 0.2f;
		
	private void Awake()
	{
		if (Singleton<GameCommunication>.IsValid())
		{
			// Exceptions from the chat setup are swallowed, so the sound buttons below are still
			// initialised.
			try
			{
				Singleton<GameCommunication>.I.updateMessageInfo = this.UpdateTalkMessage;
				Singleton<GameCommunication>.I.GetCooperateRoom();
				Singleton<GameCommunication>.I.ClearCoopMessageList();
				Singleton<GameCommunication>.I.DisableCoopChat();
			}
			catch (Exception)
			{
			}
		}
		// The sound and ban buttons are mutually exclusive and follow the saved ingameSound
		// setting.
		m_EnableSound = Singleton<GlobalDataManager>.I.m_Config.ingameSound;
		m_ButtonSound.gameObject.SetActive(m_EnableSound);
		m_ButtonBan.gameObject.SetActive(!m_EnableSound);
		m_ButtonTalk.gameObject.SetActive(true);
	}
	
	public void OnDestroy()
	{
		try
		{
			Singleton<GameCommunication>.I.updateMessageInfo = null;
			Singleton<GameCommunication>.I.ClearCoopMessageList();
			Singleton<GameCommunication>.I.ResetCoopChatEnable();
		}
		catch (Exception)
		{
		}
	}
	
	public void UpdateTalkMessage(gotye.GotyeMessage message)
	{
		// With sound off, incoming messages are dropped rather than queued, so they will not play
		// if sound is turned back on.
		if (!m_EnableSound)
		{
			return;
		}
		// Accepts only audio sent to the co-op room, matching both the room object and its id, and
		// from a sender whose name differs from the local user.
		if (
			Singleton<GameCommunication>.IsValid() && 
			Singleton<CoopManager>.IsValid() && 
			Singleton<CoopManager>.I.IsCoop &&
			message != null &&
			message.type == gotye.GotyeMessageType.Audio && 
			message.receiverType == gotye.GotyeChatTargetType.Room && 
			message.receiver.Equals(Singleton<GameCommunication>.I.CooprateRoom) && 
			Singleton<GameCommunication>.I.CooperateRoomID == message.receiver.ID &&
			!message.sender.Name.Equals(Singleton<GameCommunication>.I.GetUserName())
		)
		{
			Singleton<GameCommunication>.I.AddCoopMessageIntoList(message);
		}
	}
	
	public void ResetButtonPosition(bool listenRight, bool talkRight)
	{
		// Both arguments mean "on the right", so they are inverted into the "left" flag that the
		// position methods take.
		UpdateListenButtonPosition(!listenRight);
		UpdateTalkButtonPosition(!talkRight);
	}
	
	public void SetTalkButtonMove(bool isButtonMoved)
	{
		// Trace: with the button on the left and moved false, calling with true flips m_IsTalkLeft
		// to false. UpdateTalkButtonPosition(true) then sees a mismatch, re-lays the button on the
		// left at the moved offset and sets the flag back to true. The net effect is the same side
		// with the new offset.
		if (m_IsTalkButtonMoved == isButtonMoved)
		{
			return;
		}
		m_IsTalkButtonMoved = isButtonMoved;
		m_IsTalkLeft = !m_IsTalkLeft;
		UpdateTalkButtonPosition(!m_IsTalkLeft);
	}

	private void UpdateTalkButtonPosition(bool beLeft)
	{
		if (m_IsTalkLeft == beLeft)
		{
			return;
		}
		// Offsets mirror each other: positive x from the left anchor and negative x from the
		// right, at (±232, 400) when moved and (±100, 200) otherwise.
		if (beLeft)
		{
			m_ButtonTalk.gameObject.transform.parent = m_BottomLeftAnchor.gameObject.transform;
			if (this.m_IsTalkButtonMoved)
			{
				m_ButtonTalk.gameObject.transform.localPosition = new Vector3(232f, 400f, 0f);
			}
			else
			{
				m_ButtonTalk.gameObject.transform.localPosition = new Vector3(100f, 200f, 0f);
			}
		}
		else
		{
			m_ButtonTalk.gameObject.transform.parent = m_BottomRightAnchor.gameObject.transform;
			if (this.m_IsTalkButtonMoved)
			{
				m_ButtonTalk.gameObject.transform.localPosition = new Vector3(-232f, 400f, 0f);
			}
			else
			{
				m_ButtonTalk.gameObject.transform.localPosition = new Vector3(-100f, 200f, 0f);
			}
		}
		m_IsTalkLeft = beLeft;
	}

	private void UpdateListenButtonPosition(bool beLeft)
	{
		if (m_IsSoundLeft == beLeft)
		{
			return;
		}
		// Sound and ban share one spot, so whichever is active appears in the same place.
		if (beLeft)
		{
			m_ButtonSound.gameObject.transform.parent = m_TopLeftAnchor.gameObject.transform;
			m_ButtonSound.gameObject.transform.localPosition = new Vector3(50f, -170f, 0f);
			m_ButtonBan.gameObject.transform.parent = m_TopLeftAnchor.gameObject.transform;
			m_ButtonBan.gameObject.transform.localPosition = new Vector3(50f, -170f, 0f);
		}
		else
		{
			m_ButtonSound.gameObject.transform.parent = m_TopRightAnchor.gameObject.transform;
			m_ButtonSound.gameObject.transform.localPosition = new Vector3(-50f, -170f, 0f);
			m_ButtonBan.gameObject.transform.parent = m_TopRightAnchor.gameObject.transform;
			m_ButtonBan.gameObject.transform.localPosition = new Vector3(-50f, -170f, 0f);
		}
		m_IsSoundLeft = beLeft;
	}

	private void OnButton( GameObject buttonObj )
	{
		switch(buttonObj.name)
		{
			case "ButtonSound":
			{
				SwitchSoundState();
				break;
			}
			default:
			{
				break;
			}
		}
	}
	
	public void SwitchSoundState()
	{
		m_EnableSound = !m_EnableSound;
		Singleton<GlobalDataManager>.I.m_Config.ingameSound = m_EnableSound;
		m_ButtonSound.gameObject.SetActive(m_EnableSound);	
		m_ButtonBan.gameObject.SetActive(!m_EnableSound);	
	}

    /// <summary>
    /// flashes micbar by changing alpha of mic icons
    /// </summary>
    public void FlashTalkBarList()
    {
        // Bar i gets alpha basicAlpha + deltaAlpha*i, minus 1 if that exceeds 1. With four bars
        // and basicAlpha 0.4, the first call gives 0.4, 0.6, 0.8, 1.0. Shifting by 0.2 on each
        // call makes the bright spot appear to travel along the bars.
        int index = 0;
        foreach (UISprite micIcon in m_MicBarList)
        {
            float alpha = basicAlpha+deltaAlpha*index;
            micIcon.alpha = (alpha>1.0f)? alpha-1.0f : alpha;
            index++;
        }
      
        basicAlpha += deltaAlpha;
        if (basicAlpha > 1.0f)
        {
            basicAlpha = 0.4f;
        }
    }
	
	private void FixedUpdate()
	{
		// The countdown only runs while the notice is visible.
		if (m_TopMicInfo.activeSelf)
		{
			if (m_TimeCounter < 0.0f)
			{
				m_TopMicInfo.SetActive(false);
			}
			else
			{
				m_TimeCounter -= Time.deltaTime;
			}
		}
		
		if (Singleton<GameCommunication>.IsValid())
		{
			// The colour check makes this a one-time transition per recording. CancelInvoke runs
			// before InvokeRepeating so the 0.2 s flash is never scheduled twice.
			if (Singleton<GameCommunication>.I.GetAudioMessageSending() && m_MicSprite.color != Color.green)
			{
                m_MicSprite.color = Color.green;
				m_MicHoldLabel.SetActive(false);
                foreach (UISprite micbar in m_MicBarList)
                {
                    micbar.gameObject.SetActive(true);
                }
                basicAlpha = 0.4f;
                CancelInvoke("FlashTalkBarList");
                InvokeRepeating("FlashTalkBarList", 0f, 0.2f);
			}
			// After a completed send, the UI resets as if the button were released, and the audio
			// state is cleared so the same send is not handled again.
			if (Singleton<GameCommunication>.I.GetAudioMessageSent())
			{
				OnReleaseTalk();
				Singleton<GameCommunication>.I.ResetAudioState();
				m_ButtonTalk.gameObject.SetActive(false);
				m_ButtonTalk.gameObject.SetActive(true);	// Avoid UICamera event executed again.
				m_PressedTalk = false;
			}
		}
		// Plays at most one queued message per FixedUpdate, and only while audio playback is
		// enabled.
		if (Singleton<GameCommunication>.IsValid() && Singleton<GameCommunication>.I.GetAudioPlayingEnabled() && Singleton<GameCommunication>.I.HasUnPlayCoopMessage())
		{
			gotye.GotyeMessage message = Singleton<GameCommunication>.I.PopNeedPlayCoopMessage();
			Singleton<GameCommunication>.I.PlayAudioMessage(message);
		}
	}
	
	public void OnPressTalk()
	{
		if (m_PressedTalk)
		{
			return;
		}
		if (Singleton<GameCommunication>.IsValid())
		{
			// When the mic is unavailable, the notice shows for m_TimeLimit seconds and no
			// recording starts.
			if (!Singleton<GameCommunication>.I.GetMicEnable())
			{
				m_TopMicInfo.SetActive(true);
				m_TimeCounter = m_TimeLimit;
				return;
			}
		}
		else
		{
			return;
		}
		// Set before recording starts, so a second press cannot restart it.
		m_PressedTalk = true;
		gotye.GotyeRoom curRoom = Singleton<GameCommunication>.I.GetCooperateRoom();
		if (curRoom != null)
		{
			Singleton<GameCommunication>.I.StartAudioMessageRecord(curRoom);
		}
		m_TalkSprite.SetActive(true);
        m_MicSprite.color = new Color(1.0f,0.28627452f,0.28627452f, 1.0f);	// Avoid RGB gaps
		m_MicHoldLabel.SetActive(true);
        foreach (UISprite micbar in m_MicBarList)
        {
            micbar.gameObject.SetActive(false);
        }
		// Raised while talk is held; OnReleaseTalk lowers it.
		if (Singleton<InGameManager>.IsValid())
		{
			Singleton<InGameManager>.I.IsDuringPause = true;
		}
	}
	
	public void OnReleaseTalk()
	{
		// Cleared first, so the next press works even if the send throws.
		m_PressedTalk = false;
		try
		{
			Singleton<GameCommunication>.I.SendAudioMessage();
		}
		catch (Exception)
		{
		}
		if (Singleton<InGameManager>.IsValid())
		{
			Singleton<InGameManager>.I.IsDuringPause = false;
		}
		
		Singleton<SoundManager>.I.ReopenVolumeAfterChat();
		
		m_TalkSprite.SetActive(false);
        // Stops the flashing started in FixedUpdate.
        CancelInvoke("FlashTalkBarList");

    }


}
