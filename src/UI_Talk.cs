using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// Plays a talk: the XML script Resources/Talk/&lt;name&gt; shown step by step. A &lt;line name="who"&gt;
/// shows its text until the window is tapped; an &lt;event method="M"/&gt; hands on to the talk's
/// owner (SendMessage M) and waits until the owner calls Next: with a cut scene request when it
/// has path (bgm, se: the sound names), with a reward request when it has card (the card as JSON,
/// message), else with the talk itself. After the last step the talk calls back and, when
/// m_AutoDestroy is set, hides.
/// </summary>
public class UI_Talk : MonoBehaviour
{
	public class OpenCutSceneRequest
	{
		public UI_Talk talk;
		public string pathCutScene;
		public SoundManager.BGM bgmIndex;
		public SoundManager.SE seIndex;
	}

	public class OpenRewardCharaRequest
	{
		public UI_Talk talk;
		public CardModel.Param card;
		public string message;
	}

	[SerializeField]
	private UILabel m_LabelName;
	[SerializeField]
	private UILabel m_LabelText;

	public System.Action m_OnComplete;
	public System.Action<bool> m_OnCompleteSkipCheck;
	public bool m_AutoDestroy;

	private GameObject m_Owner;
	private List<XmlElement> m_Steps = new List<XmlElement>();
	private int m_Index;

	public void Open(string fileName, GameObject owner)
	{
		m_Owner = owner;
		m_Steps.Clear();
		TextAsset script = Resources.Load("Talk/" + fileName, typeof(TextAsset)) as TextAsset;
		if (script == null)
		{
			Debug.LogWarning("talk not found: " + fileName);
		}
		else
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(script.text);
			foreach (XmlNode node in doc.DocumentElement.ChildNodes)
			{
				if (node is XmlElement) m_Steps.Add((XmlElement)node);
			}
		}
		m_Index = -1;
		Next();
	}

	/// <summary>Goes on to the next step (the owner calls it when it has done an event).</summary>
	public void Next()
	{
		m_Index++;
		if (m_Index >= m_Steps.Count)
		{
			Finish();
			return;
		}
		XmlElement step = m_Steps[m_Index];
		if (step.Name == "line")
		{
			m_LabelName.text = step.GetAttribute("name");
			m_LabelText.text = step.InnerText.Trim();
			return;
		}
		string method = step.GetAttribute("method");
		if (step.HasAttribute("path"))
		{
			OpenCutSceneRequest request = new OpenCutSceneRequest();
			request.talk = this;
			request.pathCutScene = step.GetAttribute("path");
			if (step.HasAttribute("bgm")) request.bgmIndex = (SoundManager.BGM)System.Enum.Parse(typeof(SoundManager.BGM), step.GetAttribute("bgm"));
			if (step.HasAttribute("se")) request.seIndex = (SoundManager.SE)System.Enum.Parse(typeof(SoundManager.SE), step.GetAttribute("se"));
			m_Owner.SendMessage(method, request);
		}
		else if (step.HasAttribute("card"))
		{
			OpenRewardCharaRequest request = new OpenRewardCharaRequest();
			request.talk = this;
			request.card = JSONSerializer.Deserialize<CardModel.Param>(step.GetAttribute("card"));
			request.message = step.GetAttribute("message");
			m_Owner.SendMessage(method, request);
		}
		else
		{
			m_Owner.SendMessage(method, this);
		}
	}

	// A tap on the window moves past the line shown.
	private void OnClick()
	{
		if (m_Index >= 0 && m_Index < m_Steps.Count && m_Steps[m_Index].Name == "line")
		{
			Next();
		}
	}

	/// <summary>Stops the talk without calling back.</summary>
	public void Close()
	{
		m_Steps.Clear();
		m_Index = -1;
	}

	private void Finish()
	{
		m_Steps.Clear();
		System.Action onComplete = m_OnComplete;
		System.Action<bool> onCompleteSkipCheck = m_OnCompleteSkipCheck;
		m_OnComplete = null;
		m_OnCompleteSkipCheck = null;
		if (m_AutoDestroy)
		{
			gameObject.SetActive(false);
		}
		if (onComplete != null) onComplete();
		// The talk ran to its end: not skipped.
		if (onCompleteSkipCheck != null) onCompleteSkipCheck(false);
	}
}
