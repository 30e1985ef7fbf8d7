using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 簡易会話: a talk window that shows its pages one after another, each with a character's face
/// and a body text. A tap on the window goes to the next page; after the last page the window
/// calls the caller's completion.
/// </summary>
public class UI_SimpleTalk : MonoBehaviour
{
	public class OpenInfo
	{
		/// <summary>
		/// The colour laid over the screen behind the window (clear: nothing is laid over).
		/// </summary>
		public Color m_ColorBG = new Color(0f, 0f, 0f, 0f);
		public List<PageInfo> m_PageInfos = new List<PageInfo>();
	}

	public class PageInfo
	{
		public string m_Body = string.Empty;
		/// <summary>
		/// Where the window stands on the screen; a negative y puts it in the upper half.
		/// </summary>
		public Vector3 m_WindowPos = new Vector3(0f, -250f, 0f);
		/// <summary>
		/// Called when the page is shown.
		/// </summary>
		public Action m_OnStart;
		public string m_IconPath = string.Empty;
		public string m_IconMaskPath = string.Empty;

		public void SetCharacter(int cardId)
		{
			m_IconPath = CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Icon, cardId);
			m_IconMaskPath = CardModel.Param.GetIconMaskPath(cardId);
		}

		public void SetCharacter(CardModel.Param.NPCIndex npc)
		{
			m_IconPath = CardModel.Param.GetNPCTalkIconPath(npc);
			m_IconMaskPath = CardModel.Param.GetNPCTalkIconMaskPath(npc);
		}
	}

	[SerializeField] private UISprite m_SpriteBG;
	[SerializeField] private GameObject m_Window;
	[SerializeField] private UILabel m_LabelBody;
	[SerializeField] private UI_FaceIcon m_FaceIcon;

	private OpenInfo m_OpenInfo;
	private Action m_OnComplete;
	private int m_PageIndex;

	public void Open(OpenInfo info, Action onComplete)
	{
		m_OpenInfo = info;
		m_OnComplete = onComplete;
		m_PageIndex = 0;
		gameObject.SetActive(true);
		m_SpriteBG.color = info.m_ColorBG;
		ShowPage();
	}

	/// <summary>
	/// タップで次のページへ
	/// </summary>
	private void OnClick()
	{
		if (m_OpenInfo == null)
		{
			return;
		}
		m_PageIndex++;
		ShowPage();
	}

	private void ShowPage()
	{
		if (m_PageIndex >= m_OpenInfo.m_PageInfos.Count)
		{
			// The info is dropped first, so a completion that opens the talk again starts anew.
			m_OpenInfo = null;
			Action onComplete = m_OnComplete;
			m_OnComplete = null;
			if (onComplete != null)
			{
				onComplete();
			}
			return;
		}

		PageInfo page = m_OpenInfo.m_PageInfos[m_PageIndex];
		m_Window.transform.localPosition = page.m_WindowPos;
		m_LabelBody.text = page.m_Body;
		LoadFace(page);
		if (page.m_OnStart != null)
		{
			page.m_OnStart();
		}
	}

	private void LoadFace(PageInfo page)
	{
		if (string.IsNullOrEmpty(page.m_IconPath))
		{
			return;
		}
		var paths = new List<string>() { page.m_IconPath, page.m_IconMaskPath };
		Singleton<ResourceManager>.I.LoadAsyncRequest(paths, this, (AssetsModel assets) =>
		{
			AssetModel face, mask;
			if (m_FaceIcon == null
				|| !assets.results.TryGetValue(page.m_IconPath, out face)
				|| !assets.results.TryGetValue(page.m_IconMaskPath, out mask))
			{
				return;
			}
			m_FaceIcon.Setup(face.asset as Texture2D, mask.asset as Texture2D);
		});
	}

	private void OnDestroy()
	{
		if (Singleton<ResourceManager>.IsValid())
		{
			Singleton<ResourceManager>.I.Unload(this);
		}
	}
}
