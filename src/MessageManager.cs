using System;
using System.Collections.Generic;
using Message;
using UnityEngine;

/// <summary>
/// The game's texts. Each message id names its text in the message data shipped with the game
/// (Resources/Message/Common_msg and Localize_msg): one line a text, "NAME&lt;tab&gt;text", with \n for a
/// line break inside the text. An id with no text gives an empty string.
/// </summary>
public class MessageManager : Singleton<MessageManager>
{
	private Dictionary<string, string> m_Common;
	private Dictionary<string, string> m_Localize;

	protected override void Awake()
	{
		base.Awake();
		m_Common = Load("Message/Common_msg");
		m_Localize = Load("Message/Localize_msg");
	}

	private static Dictionary<string, string> Load(string path)
	{
		Dictionary<string, string> texts = new Dictionary<string, string>();
		TextAsset asset = Resources.Load(path, typeof(TextAsset)) as TextAsset;
		if (asset == null)
		{
			Debug.LogError("message data not found: " + path);
			return texts;
		}
		foreach (string line in asset.text.Split('\n'))
		{
			int tab = line.IndexOf('\t');
			if (tab <= 0) continue;
			texts[line.Substring(0, tab)] = line.Substring(tab + 1).TrimEnd('\r').Replace("\\n", "\n");
		}
		return texts;
	}

	private static string Find(Dictionary<string, string> texts, string name)
	{
		string text;
		return texts != null && texts.TryGetValue(name, out text) ? text : string.Empty;
	}

	public string GetMessage(Common_msg id)
	{
		return Find(m_Common, id.ToString());
	}

	public string GetLocallizeMessage(Localize_msg id)
	{
		return Find(m_Localize, id.ToString());
	}
}
