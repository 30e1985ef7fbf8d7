using System;
using UnityEngine;

/// <summary>
/// An event mission's banner in the portal's mission list: its name, term and banner image; a tap
/// hands its location on.
/// </summary>
public class UI_PortalEventLocationListItem : UI_PortalLocationListItemBase
{
	[SerializeField]
	private UILabel m_LabelName;

	[SerializeField]
	private UILabel m_LabelDate;

	[SerializeField]
	private UITexture m_TextureHeader;

	private LocationEventModel.Param m_EventLocation;
	private Action<LocationEventModel.Param> m_OnButton;

	public void Open(LocationEventModel.Param eventLocation, Action<LocationEventModel.Param> onButton)
	{
		m_EventLocation = eventLocation;
		m_OnButton = onButton;
		m_LabelName.text = eventLocation.name;
		m_LabelDate.text = eventLocation.limitTimeInfo;

		// The banner stays hidden until it has loaded; the item may be gone by then.
		m_TextureHeader.gameObject.SetActive(false);
		Singleton<ResourceManager>.I.LoadAsyncRequest(eventLocation.GetBannerImgPath(), this, (asset) =>
		{
			if (m_TextureHeader != null)
			{
				m_TextureHeader.mainTexture = asset.asset as Texture2D;
				m_TextureHeader.gameObject.SetActive(true);
			}
		});
	}

	void OnClick()
	{
		if (m_OnButton != null)
		{
			m_OnButton(m_EventLocation);
		}
	}
}
