using UnityEngine;

/// <summary>
/// The VIP mark shown beside a player's name: the logo and the VIP level in digits. Level 0 is
/// hidden unless asked for; the large form is used on the player's own headers. The layer named
/// puts the logo on the camera of the screen that holds it.
/// </summary>
public class UI_VipLogo : FeatureBase
{
	[SerializeField]
	UISprite m_SpriteLogo;

	[SerializeField]
	UILabel m_LabelLevel;

	public void Open(int vipLevel, bool showZero = false, bool large = false, string layerName = "SystemGUI", bool playAnim = false)
	{
		gameObject.SetActive(vipLevel > 0 || showZero);
		m_SpriteLogo.spriteName = large ? "vip_logo_l" : "vip_logo";
		m_LabelLevel.text = vipLevel.ToString();
		Util.SetLayerInChildren(transform, layerName);
	}

	public void SetDepth(int depth)
	{
		m_SpriteLogo.depth = depth;
		m_LabelLevel.depth = depth + 1;
	}
}
