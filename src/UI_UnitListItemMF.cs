/*
 * Opens a unit list item and picks its status background sprite from the retinue's rarity.
 */
using UnityEngine;

public class UI_UnitListItemMF : UI_UnitListItem
{

	[SerializeField] private UISprite m_Status;

	public UI_UnitListItemMF()
	{
	}

	virtual public void Open(UnitModel.Param unit, ParamShowType paramShowType, bool isShowMark, RetinueModel.Param retinue)
	{
		Open(unit, paramShowType, isShowMark, false);

		// Only rarity 4 gets the bg4 sprite; every other rarity falls back to bg2, and a null
		// retinue throws here.
		switch (retinue.rarity)
		{
			case 4:
				m_Status.spriteName = "valet_soul_bg4";
				break;
			default:
				m_Status.spriteName = "valet_soul_bg2";
				break;
		}
	}
}
