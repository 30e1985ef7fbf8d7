using UnityEngine;

/// <summary>
/// The framed background behind the quest, helper and event lists: it grows to its height as the
/// list slides in, shows the location picture in its place or the plain common look, and opens
/// its link when tapped.
/// </summary>
public class UI_CommonBG : MonoBehaviour
{
	[SerializeField]
	private UIWidget	m_Frame			= null;
	[SerializeField]
	private UIWidget	m_LocationImg	= null;
	[SerializeField]
	private GameObject	m_CommonLook	= null;

	public string LinkUrl = string.Empty;

	public float Height
	{
		get { return m_Frame.height; }
		set { m_Frame.height = (int)value; }
	}

	public float HeightLocationImg
	{
		get { return m_LocationImg.height; }
		set { m_LocationImg.height = (int)value; }
	}

	public void Init()
	{
		Height = 0;
	}

	public void SetCommonBGMode(bool isCommon)
	{
		m_CommonLook.SetActive(isCommon);
		m_LocationImg.gameObject.SetActive(!isCommon);
	}

	private void OnClick()
	{
		if (!string.IsNullOrEmpty(LinkUrl))
			Application.OpenURL(LinkUrl);
	}
}
