/*
 * Shows a tutorial as a title card followed by pages of body text, each with an optional image.
 * Open chains three iTween value tweens named "in", "wait" and "out" that fade the title
 * background in, hold it, then fade it out. The last tween switches m_State to Body and calls
 * OpenPage(0). Each page reveals its text one character at a time through the "body" tween and
 * loads its image through RequestImage, which skips a path it just requested. OnButton uses
 * m_State and whichever named tween is running to either finish the current animation or advance a
 * page; moving past the last page runs the completion callback.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

public class UI_Tutorial : MonoBehaviour
{
	public enum State
	{
		Title,
		Body,
	}

	[System.Serializable]
	public class OpenInfo
	{
		public string		   m_Title		= string.Empty;
		public List<PageInfo>  m_PageInfos	= new List<PageInfo>();
	}

	[System.Serializable]
	public class PageInfo
	{
		public string	m_Image			= string.Empty;
		public string	m_Body			= string.Empty;
		/// <summary>
		/// By default the body window sits 460 units below its parent's origin unless a page sets
		/// its own position.
		/// </summary>
		public Vector2	m_WindowPos		= new Vector2( 0.0f, -460.0f );
	}

	[SerializeField]
	private UISprite  m_SpriteTitleBG;

	[SerializeField]
	private UILabel   m_LabelTitle;

	[SerializeField]
	private UISprite  m_SpriteBodyBG;

	[SerializeField]
	private UILabel   m_LabelBody;

	[SerializeField]
	private UISprite  m_SpriteBodyNext;

	[SerializeField]
	private UITexture m_TextureImage;

	public  OpenInfo  m_OpenInfo;
	
	private Action	  m_OnComplete;
	/// <summary>
	/// Path of the most recent image request, so RequestImage can skip reloading when consecutive
	/// pages share an image; it is updated even for an empty file name.
	/// </summary>
	private string	  m_LastPath		= string.Empty;

	private State	  m_State;
	private int		  m_Page;

	/// <summary>
	/// Text of the current page; the body tween's update closure reads this field, so OpenPage
	/// assigns it before the tween starts.
	/// </summary>
	private string	  m_Body;
	/// <summary>
	/// Passed to the tween as "speed" rather than "time", so a longer body takes proportionally
	/// longer to reveal.
	/// </summary>
	public	float	  m_TestBodySpeed	= 20.0f;

	public void Open( OpenInfo openInfo, Action onComplete )
	{
		m_OpenInfo   = openInfo;
		m_OnComplete = onComplete;
		
		// Changes only the alpha of the title background and keeps its RGB; drives both the
		// fade-in (0 to 1) and the fade-out (1 to 0).
		Action<float> OnTitleUpdate = ( v ) =>
		{
			Color col = m_SpriteTitleBG.color;
			col.a = v;
			m_SpriteTitleBG.color = col;
		};
		
		Action OnTitleOutComplete = () =>
		{
			// Forces full transparency in case the fade stopped short, then hands control to the
			// first page.
			OnTitleUpdate( 0.0f );
		
			// Bodyに移行.
			m_State = State.Body;
			OpenPage( 0 );
		};
		
		Action OnTitleWaitComplete = () =>
		{
			iTween.ValueTo(
				base.gameObject,
				iTween.Hash(
					"name",		"out",
					"from",		1,
					"to",		0,
					"time",		0.75f,
					"onupdate", OnTitleUpdate,
					"oncomplete", OnTitleOutComplete
					));
		};
		
		Action OnTitleInComplete = () =>
		{
			OnTitleUpdate( 1.0f );
		
			// 待機させる.
			iTween.ValueTo(
				base.gameObject,
				iTween.Hash(
					"name",		"wait",
					"from",		0,
					"to",		1,
					"time",		5.0f,
					"onupdate", "dummy",
					"oncomplete", OnTitleWaitComplete
					));
		};
		
		m_LabelTitle.text = openInfo.m_Title;
		// Starts fully transparent so the fade-in does not flash the previous alpha.
		OnTitleUpdate( 0.0f );
		
		iTween.ValueTo(
			base.gameObject,
			iTween.Hash(
				"name",		"in",
				"from",		0,
				"to",		1,
				"time",		0.75f,
				"onupdate", OnTitleUpdate,
				"oncomplete", OnTitleInComplete
				));

		// The body window and image stay hidden during the title; OpenPage turns the window back
		// on.
		m_SpriteBodyBG.gameObject.SetActive( false );
		m_TextureImage.gameObject.SetActive( false );

		if( openInfo.m_PageInfos.Count > 0 )
		{
			// 最初の画像を読み込んでおく.
			RequestImage( openInfo.m_PageInfos[ 0 ].m_Image );
		}

		// 最初はTitleから.
		m_State = State.Title;
	}
	
	public void OpenPage( int page )
	{
		m_Page = page;

		// An index at or past the page count ends the tutorial; with an empty page list,
		// onComplete runs as soon as the title fades out.
		if( m_Page < m_OpenInfo.m_PageInfos.Count )
		{
			PageInfo pageInfo = m_OpenInfo.m_PageInfos[ m_Page ];

			m_SpriteBodyBG.gameObject.SetActive( true );
			m_SpriteBodyBG.transform.localPosition = pageInfo.m_WindowPos;

			m_Body = pageInfo.m_Body;

			Action<float> OnBodyUpdate = ( v ) =>
			{
				// The tween value is truncated to a character count, e.g. 7.8 shows the first 7
				// characters.
				int length = (int)v;
				if( length > m_LabelBody.text.Length
				&&  ( length % Mathf.Max( 1, 3 ) ) == 0 )
				{
					// SE.
				}
				
				m_LabelBody.text = m_Body.Substring( 0, length );
				// The next-page marker appears only once the whole body is visible.
				m_SpriteBodyNext.gameObject.SetActive( length >= m_Body.Length );
			};
			
			Action OnBodyComplete = () =>
			{
				// Guarantees the full text is shown when the tween ends or is force-completed from
				// OnButton.
				OnBodyUpdate( m_Body.Length );
			};
			
			OnBodyUpdate( 0.0f );
			
			// Stops the previous page's reveal so two tweens never write the label at the same
			// time.
			iTween.StopByName( base.gameObject, "body" );
			
			iTween.ValueTo(
				base.gameObject,
				iTween.Hash(
					"name",		"body",
					"from",		0,
					"to",		m_Body.Length,
					"speed",	m_TestBodySpeed,
					"onupdate", OnBodyUpdate,
					"oncomplete", OnBodyComplete
					));
				
			m_TextureImage.gameObject.SetActive( !string.IsNullOrEmpty( pageInfo.m_Image ) );

			// When the path changes, RequestImage hides the texture again until the load callback
			// shows it; when the path is the same, the image stays visible.
			RequestImage( pageInfo.m_Image );
		}
		else
		{
			// 全て表示し切ったので終了.
			if( m_OnComplete != null )
			{
				m_OnComplete();
			}
		}
	}
	
	public  void   RequestImage( string fileName )
	{
		string imagePath = string.Format(
			"Tutorial/{0}.png"
			, fileName
			);

		if( m_LastPath == imagePath )
		{
			return;
		}

		m_LastPath = imagePath;

		// Clears the old texture so a stale image is never shown while the new one loads.
		m_TextureImage.mainTexture = null;
		m_TextureImage.gameObject.SetActive( false );
		
		if( string.IsNullOrEmpty( fileName ) )
		{
			return;
		}

		Singleton<ResourceManager>.I.LoadAsyncRequest(
			imagePath,
			this,
			( asset ) =>
			{
				// The component can be destroyed before the asynchronous load returns, so the
				// callback checks the texture first.
				if( m_TextureImage != null )
				{
					m_TextureImage.mainTexture = asset.asset as Texture2D;
						
					// 読み込み完了.
					m_TextureImage.gameObject.SetActive( true );
				}
			},
			true, false, true
			);
	}
	
	public void OnButton( GameObject buttonObj )
	{
		switch( buttonObj.name )
		{
			case "BG Collider":
				break;
		}

		switch( m_State )
		{
			case State.Title:
				// StopAndComplete fires the phase's oncomplete, so one tap skips only the current
				// phase: finishing "in" starts "wait", and finishing "out" opens page 0.
				if( iTween.IsRunningByName( base.gameObject, "in" ) )
				{
					// 演出を完了させる.
					iTween.StopAndCompleteByName( base.gameObject, "in" );
				}
				else
				if( iTween.IsRunningByName( base.gameObject, "wait" ) )
				{
					// 演出を完了させる.
					iTween.StopAndCompleteByName( base.gameObject, "wait" );
				}
				else
				if( iTween.IsRunningByName( base.gameObject, "out" ) )
				{
					// 演出を完了させる.
					iTween.StopAndCompleteByName( base.gameObject, "out" );
				}
				break;
				
			case State.Body:
				// The first tap finishes the text reveal and the second tap turns the page.
				if( iTween.IsRunningByName( base.gameObject, "body" ) )
				{
					// 演出を完了して表示し切る.
					iTween.StopAndCompleteByName( base.gameObject, "body" );
				}
				else
				{
					// 次のページへ.
					OpenPage( m_Page + 1 );
				}
				break;
		}
	}
}
