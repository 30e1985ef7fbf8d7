/*
 * Shows one chat message as a bubble. OpenMessage picks the audio, text or emotion child for the
 * message type and fills it, and text messages resize the frame through AdjustBubbleSizeWithText.
 * FixedUpdate hides the bubble once its life counter runs out. The stored message is also read by
 * GetMessageOwner, which returns its sender, and by OnButton, which plays it back when it is
 * audio.
 */
using UnityEngine;
using gotye;

public class UI_ChatBubble : MonoBehaviour {

	[SerializeField] UISprite		m_BubbleFrame		= null;
	[SerializeField] GameObject 	m_ChatText			= null;
	[SerializeField] GameObject 	m_ChatSound			= null;
    [SerializeField] GameObject 	m_ChatEmotion		= null;

	[SerializeField] UILabel 		m_ContentLabel 		= null;
	[SerializeField] UILabel 		m_SampleLabel 		= null;
	[SerializeField] UILabel		m_SoundLabel 		= null;
    [SerializeField] protected UITexture		m_texture	= null;

	GotyeMessage 					m_StoreMessage 		= null;
	/// <summary>
	/// Seconds of display time left. FixedUpdate subtracts the step time and deactivates the object
	/// once the value drops below zero, so a value of 5 keeps the bubble up for a little over five
	/// seconds of active time.
	/// </summary>
	float 							m_LimitLife			= 5;
	

	void FixedUpdate()
	{
		if (gameObject.activeSelf) 
		{
			if (m_LimitLife < 0) 
			{
				gameObject.SetActive(false);			        
			} 
			else 
			{
				m_LimitLife -= Time.deltaTime;
			}
		}
	}

	public string GetMessageOwner()
	{
		// Returns the empty string when no message has been opened.
		string userName = string.Empty;
		if (m_StoreMessage != null) 
		{
			userName = m_StoreMessage.sender.Name;
		}		
		return userName;
	}

	void AdjustBubbleSizeWithText(string dispContent)
	{
        m_ContentLabel.text = dispContent;
		// The sample label gets the same text so its measured extent can be compared with the
		// content label's. NGUI drawingDimensions is (left, bottom, right, top), so .z is the
		// right edge and .w the top.
		m_SampleLabel.text = m_ContentLabel.text;
		
		Vector4 relative = m_SampleLabel.drawingDimensions;
		Vector4 absolute = m_ContentLabel.drawingDimensions;
		
		int bubbleSizeW = 0;
		// 24 is taken off each measured size, and the same 24 is the height added for each extra
		// wrapped line.
		int bubbleSizeH = (int)(relative.w - 24);
		
		// When the sample runs past twice the content label's right edge, the text needs two more
		// lines. For example, absolute.z 200 and relative.z 450 give a height of relative.w - 24 +
		// 48 and a width of 176.
		if(absolute.z * 2f < relative.z)	// need wrap line
		{
			bubbleSizeH += 48;
			bubbleSizeW = (int)(absolute.z - 24);
		}
		else if(absolute.z < relative.z)	// need wrap line
		{
			// One extra line is added when the sample is wider than the content label but not
			// twice as wide, and the width is then capped at the content label's edge.
			bubbleSizeH += 24;
			bubbleSizeW = (int)(absolute.z - 24);
		}
		else
		{
			// The text fits on one line, so the width follows the sample's own extent.
			bubbleSizeW = (int)(relative.z - 24);
		}
		// Saved here and written back after AdjustWidget, which can move the widget's transform,
		// so the frame stays where it was.
		Vector3 frameLocalPosition = m_BubbleFrame.gameObject.transform.localPosition;
        
		// Negative sizes are clamped to 0 before they are passed.
		NGUIMath.AdjustWidget(m_BubbleFrame, 0, 0, bubbleSizeH <= 0 ? 0 : bubbleSizeH, bubbleSizeW <= 0 ? 0 : bubbleSizeW);
		m_BubbleFrame.gameObject.transform.localPosition = frameLocalPosition;
	}
	
	public void OpenMessage(GotyeMessage message)
	{
		// A null message leaves every child as it was.
		m_StoreMessage = message;
		if (m_StoreMessage != null) 
		{
			// All three children are hidden first so that only the branch matching the type is
			// shown.
			m_ChatText.gameObject.SetActive(false);
            m_ChatEmotion.gameObject.SetActive(false);
			m_ChatSound.gameObject.SetActive(false);
			
			if (m_StoreMessage.type == GotyeMessageType.Audio) 
			{
				m_ChatSound.gameObject.SetActive(true);
				
				// Duration is in milliseconds and is shown as whole seconds, truncated: 2500 gives
				// 2", and anything under one second shows 1" rather than 0".
				if (m_StoreMessage.media.Duration < 1000)
				{
					m_SoundLabel.text = string.Format("1\"");
				}
				else 
				{
					m_SoundLabel.text = string.Format("{0}\"", (int)(m_StoreMessage.media.Duration / 1000));
				}
			}
            else if (m_StoreMessage.type == GotyeMessageType.Text)
			{
				m_ChatSound.gameObject.SetActive(false);
				
				// If the factory returns null, no child is shown.
				IMMessageBase messageBase = IMMessageFactory.CreateMessageWithGotyeMessage(message);
				if (messageBase == null) 
				{
					return;
				}

				if (messageBase.Type == IMMessageType.Text) 
				{
					m_ChatText.gameObject.SetActive(true);
					AdjustBubbleSizeWithText(messageBase.getContent());
				}
                else if (messageBase.Type == IMMessageType.Emotion) 
				{
                    m_ChatEmotion.gameObject.SetActive(true);
                    // The content is used as the resource path, and the texture is shown only when
                    // the load callback runs.
                    Singleton<ResourceManager>.I.LoadAsyncRequest (messageBase.getContent (), this, (asset) => {
                        m_texture.mainTexture = asset.asset as Texture2D;
                        m_texture.gameObject.SetActive (true);
                    }, true, false, true);
				}
            }
		}
	}
	
	void OnButton()
	{
		// Only audio messages react to a press.
		if (m_StoreMessage != null && m_StoreMessage.type == GotyeMessageType.Audio) 
		{
			Singleton<GameCommunication>.I.PlayAudioMessage(m_StoreMessage);
			
		}
	}
}
