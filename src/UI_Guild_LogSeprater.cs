using UnityEngine;

/// <summary>
/// The heading line between the parts of the guild's info page (the announcement, the days of the
/// log).
/// </summary>
public class UI_Guild_LogSeprater : FeatureBase
{
	public const string UI_PATH = "Guild/UI_Guild_LogSeprater";

	[SerializeField] private UILabel m_Label;

	public void Open(string title)
	{
		m_Label.text = title;
	}
}
