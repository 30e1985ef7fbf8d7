/*
 * Holds the gacha top screen's three buttons; Setup stores the parent UI_Gacha and points each
 * button's UIButtonMessage at the parent's GameObject, so clicks are delivered there.
 */
using UnityEngine;

public class UI_GachaTop : FeatureBase
{
	public const string UI_PATH = "UI_GachaTop";

	public UIButton m_ButtonGachaChara;

	public UISprite m_SpriteGachaChara;

	public UIButton m_ButtonGachaWeapon;

	public UISprite m_SpriteGachaWeapon;

	public UIButton m_ButtonGachaFragment;

	public UISprite m_SpriteGachaFragment;

	protected UI_Gacha m_UIGachaParent;

	public void Setup(UI_Gacha gachaRoot)
	{
		this.m_UIGachaParent = gachaRoot;
		// Each button must carry a UIButtonMessage component.
		this.m_ButtonGachaChara.gameObject.GetComponent<UIButtonMessage>().target = gachaRoot.gameObject;
		this.m_ButtonGachaWeapon.gameObject.GetComponent<UIButtonMessage>().target = gachaRoot.gameObject;
		this.m_ButtonGachaFragment.gameObject.GetComponent<UIButtonMessage>().target = gachaRoot.gameObject;
	}
}
