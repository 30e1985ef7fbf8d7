using System;
using UnityEngine;

/// <summary>
/// 宿屋トップのメニュー: the party, blacksmith, follower and ranked-deck buttons of the inn top.
/// Its buttons report to OnButton, which hands the pressed button to the inn.
/// </summary>
public class UI_InnTopMenu : MonoBehaviour
{
	public Action<GameObject> m_OnButton;

	public GameObject m_PlaceInnPvpBtnsParent;
	public GameObject m_PlaceInnTopPvpbackButton;
	public GameObject m_PlaceInnPvpCardEditButton;

	public GameObject m_PlaceInnRetinueBtnsParent;
	public GameObject m_PlaceInnTopFollowerButton;
	public GameObject m_PlaceInnTopFollowerDisableButton;
	public UILabel m_PlaceInnTopFollowerDisableLabel;

	public UISprite m_SpriteNewBG;
	public UISpriteAnimation m_SpriteNewShine;

	public UIButton ButtonDeckEdit;
	public UIButton ButtonWeapon;
	public GameObject PivotButtonDeckEdit;
	public GameObject PivotButtonWeapon;

	/// <summary>
	/// The ranked-deck buttons stand only in the ranked deck scenes, the follower buttons
	/// elsewhere.
	/// </summary>
	public void Setup()
	{
		var scene = Singleton<OutGameManager>.I.GetCurrentScene();
		bool isPvp = (scene == OutGameManager.Scene.Pvpdeck || scene == OutGameManager.Scene.Pvp_charts_Deck);
		m_PlaceInnPvpBtnsParent.SetActive(isPvp);
		m_PlaceInnRetinueBtnsParent.SetActive(!isPvp);
	}

	private void OnButton(GameObject button)
	{
		if (m_OnButton != null)
		{
			m_OnButton(button);
		}
	}
}
