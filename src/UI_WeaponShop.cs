using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// 武器屋(鍛冶屋)の背景: the 3D shop with its own camera and the animations of its scenes (in, out,
/// enhance, evolution, sell), and the result scenes of an enhance, an evolution or a synthesis,
/// which show the weapon made and wait for a tap.
/// </summary>
public class UI_WeaponShop : MonoBehaviour
{
	public enum Anim
	{
		In,
		Out,
		Enhance_In,
		Enhance_Out,
		Evolution_In,
		Evolution_Out,
		Sell_In,
		Sell_Out,
		Enhance,
		Evolution,
		Synthesis,
	}

	[SerializeField] private Animation m_Animation;
	[SerializeField] private Camera m_Camera;

	/// <summary>
	/// 結果表示
	/// </summary>
	[SerializeField] private GameObject m_Result;
	[SerializeField] private UILabel m_LabelResultName;
	[SerializeField] private UILabel m_LabelResultLevel;
	[SerializeField] private GameObject m_ButtonResultClose;
	[SerializeField] private GameObject m_ButtonResultAgain;

	private Action m_OnResultClose;
	private Action m_OnResultAgain;

	public void SetCameraActive(bool isActive)
	{
		m_Camera.gameObject.SetActive(isActive);
	}

	public void Play(Anim anim, Action onComplete)
	{
		StartCoroutine(PlayImpl(anim, onComplete));
	}

	private IEnumerator PlayImpl(Anim anim, Action onComplete)
	{
		m_Animation.Play(anim.ToString());
		while (m_Animation != null && m_Animation.isPlaying)
		{
			yield return null;
		}
		if (onComplete != null)
		{
			onComplete();
		}
	}

	/// <summary>
	/// 強化演出: shows the enhanced weapon; a tap on close ends with onComplete, a tap on "again"
	/// hands onComplete to onAgain (enhance once more).
	/// </summary>
	public void PlayEnhance(WeaponModel.Param weaponOld, WeaponModel.Param weaponNew, Action onComplete, Action<Action> onAgain)
	{
		PlayResult(Anim.Enhance, weaponNew, onComplete, onAgain);
	}

	/// <summary>
	/// 進化演出
	/// </summary>
	public void PlayEvolution(WeaponModel.Param weaponOld, WeaponModel.Param weaponNew, Action onComplete, Action<Action> onAgain = null)
	{
		PlayResult(Anim.Evolution, weaponNew, onComplete, onAgain);
	}

	/// <summary>
	/// 欠片合成演出: onShown is called with onComplete once the weapon is shown.
	/// </summary>
	public void PlaySynthesis(WeaponModel.Param weapon, Action onComplete, Action<Action> onShown)
	{
		PlayResult(Anim.Synthesis, weapon, onComplete, null);
		if (onShown != null)
		{
			onShown(onComplete);
		}
	}

	private void PlayResult(Anim anim, WeaponModel.Param weapon, Action onComplete, Action<Action> onAgain)
	{
		m_OnResultClose = onComplete;
		m_OnResultAgain = (onAgain == null) ? null : new Action(() => onAgain(onComplete));
		m_Result.SetActive(false);
		Play(anim, () =>
		{
			m_Result.SetActive(true);
			m_LabelResultName.text = weapon.name;
			m_LabelResultLevel.text = weapon.level.ToString();
			m_ButtonResultAgain.SetActive(m_OnResultAgain != null);
			UIEventListener.Get(m_ButtonResultClose).onClick = (go) => CloseResult(m_OnResultClose);
			UIEventListener.Get(m_ButtonResultAgain).onClick = (go) => CloseResult(m_OnResultAgain);
		});
	}

	private void CloseResult(Action action)
	{
		m_Result.SetActive(false);
		m_OnResultClose = null;
		m_OnResultAgain = null;
		if (action != null)
		{
			action();
		}
	}
}
