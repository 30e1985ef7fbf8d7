using System;
using UnityEngine;

/// <summary>
/// A block of guild text (the announcement, a log line) shown in m_Label. In edit mode its input
/// is on and types into m_Label; MaxLength is the number of lines shown.
/// </summary>
public class UI_Guild_Label : FeatureBase
{
	public const string UI_PATH = "Guild/UI_Guild_Label";

	[SerializeField] public UILabel m_Label;
	[SerializeField] private UIInput m_Input;

	private Action m_OnChange;
	private bool m_Edit;

	public int MaxLength { get; set; }

	public bool Edit
	{
		get { return m_Edit; }
		set
		{
			m_Edit = value;
			m_Input.enabled = value;
			if (value)
			{
				m_Input.value = m_Label.text;
			}
		}
	}

	/// <summary>
	/// Shows text in view mode; onChange runs at each change typed in edit mode.
	/// </summary>
	public void Open(string text, Action onChange)
	{
		m_OnChange = onChange;
		m_Input.label = m_Label;
		if (!m_Input.onChange.Exists(d => d.target == this))
		{
			m_Input.onChange.Add(new EventDelegate(this, "OnInputChange"));
		}
		m_Edit = false;
		m_Input.enabled = false;
		SetText(text);
	}

	public string GetText()
	{
		return m_Edit ? m_Input.value : m_Label.text;
	}

	public void SetText(string text)
	{
		text = text ?? string.Empty;
		if (MaxLength > 0)
		{
			string[] lines = text.Split('\n');
			if (lines.Length > MaxLength)
			{
				text = string.Join("\n", lines, 0, MaxLength);
			}
		}
		m_Label.text = text;
	}

	private void OnInputChange()
	{
		if (m_OnChange != null)
		{
			m_OnChange();
		}
	}
}
