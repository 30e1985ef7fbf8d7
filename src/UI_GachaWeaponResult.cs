using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 武器ガチャ結果: the drawn weapon's name, stars, parameters and skills, with the back and draw
/// again buttons (hidden when shown as the detail of a multiple draw's result).
/// </summary>
public class UI_GachaWeaponResult : MonoBehaviour
{
	[SerializeField] private UILabel m_LabelName;
	[SerializeField] private List<UISprite> m_Stars;
	[SerializeField] private UISprite m_SpriteWeaponType;
	[SerializeField] private UILabel m_LabelAtk;
	[SerializeField] private UILabel m_LabelDef;
	[SerializeField] private UILabel m_LabelHit;
	[SerializeField] private UILabel m_LabelAgi;
	[SerializeField] private UILabel[] m_LabelSkills;
	[SerializeField] private UILabel m_LabelCrystalNum;
	[SerializeField] public UIButton m_ButtonBack;
	[SerializeField] public UIButton m_ButtonOnceMore;
	[SerializeField] private GameObject m_ButtonRoot;

	private Action<bool> completeCallback;

	public UI_Gacha Owner { get; set; }

	/// <summary>With false the back and draw again buttons are hidden.</summary>
	public bool ButtonEnable { get; set; }

	void Awake()
	{
		ButtonEnable = true;
	}

	/// <summary>
	/// isPresent and doNotify together tell that some drawn weapons went to the present box (the
	/// stock is full), and the notice is shown.
	/// </summary>
	public void Open(WeaponModel.Param weapon, bool isPresent, bool doNotify, Action<bool> onComplete)
	{
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		completeCallback = onComplete;

		m_LabelName.text = weapon.name;
		for (int i = 0; i < m_Stars.Count; i++)
		{
			m_Stars[i].gameObject.SetActive(i < weapon.rar);
			m_Stars[i].spriteName = string.Format("icn_raritystar_{0:D2}", weapon.rar);
		}
		m_SpriteWeaponType.spriteName = WeaponModel.Param.GetSpriteElmName(weapon.WeaponType);
		m_LabelAtk.text = weapon.atk.ToString();
		m_LabelDef.text = weapon.def.ToString();
		m_LabelHit.text = weapon.hit.ToString();
		m_LabelAgi.text = weapon.agi.ToString();
		string[] skills = { weapon.wsName1, weapon.wsName2, weapon.wsName3, weapon.wsName4 };
		for (int i = 0; i < m_LabelSkills.Length; i++)
		{
			m_LabelSkills[i].gameObject.SetActive(!string.IsNullOrEmpty(skills[i]));
			m_LabelSkills[i].text = skills[i];
		}
		m_ButtonRoot.SetActive(ButtonEnable);
		UIEventListener.Get(m_ButtonBack.gameObject).onClick = (obj) => OnButtonBack();
		UIEventListener.Get(m_ButtonOnceMore.gameObject).onClick = (obj) => OnButtonGacha();
		// Without its buttons (the detail of a multiple draw), a tap on the view closes it.
		if (!ButtonEnable)
		{
			UIEventListener.Get(gameObject).onClick = (obj) => OnButtonBack();
		}
		RefreshCrystalNum();

		if (ButtonEnable)
		{
			Singleton<SoundManager>.I.Play(SoundManager.BGM.Menu);
			Singleton<TransitionManager>.I.FadeIn(0, 0.3f);
		}

		Action<Dialog.Result> action = (s) => {
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
		};
		if (doNotify && isPresent) {
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GACHA_WEAPON_OVER), action, false);
		} else {
			action(Dialog.Result.None);
		}
	}

	public void RefreshCrystalNum()
	{
		m_LabelCrystalNum.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GACHA_HOLD_CRYSTAL),
			Singleton<GlobalDataManager>.I.m_Player.status.crystal);
	}

	private void OnButtonBack()
	{
		if (completeCallback != null) { completeCallback(false); }
	}

	private void OnButtonGacha()
	{
		if (completeCallback != null) { completeCallback(true); }
	}
}
