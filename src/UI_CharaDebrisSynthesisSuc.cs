/*
 * Shows the result after a successful synthesis. It takes over the same model, moves it to the
 * SystemGUI layer under its own parent, plays a particle effect and sound, and fades in the
 * background. The result object appears after 1 s, and the character plays idle 1 s later. OK
 * calls the completion callback and then hides the background and result object.
 */
using System;
using UnityEngine;

using GameInput;

public class UI_CharaDebrisSynthesisSuc : MonoBehaviour
{
	#region SerializeField
	[SerializeField] private ParticleSystem	m_SynthesisEffect;
	[SerializeField] private GameObject	m_SynthesisResult;
	
	[SerializeField] private UISprite[]	m_SpriteRarity;
	[SerializeField] private Transform	m_ModelParent;
	
	[SerializeField] private UILabel	m_LabelNewPartner;
	[SerializeField] private UISprite	m_CommonBackground;
	#endregion

	private Action						m_OnComplete;
	private Player						m_Character;

	#region implement
	/// <summary>
	/// The result object is hidden before the effect so that ShowSynthesisResult can reveal it; the
	/// label is formatted with the card name.
	/// </summary>
	public void Open(DebrisCardModel cardDebris, Player chara, Action onComplete)
	{
		m_OnComplete	= onComplete;
		m_Character		= chara;

		m_SynthesisResult.SetActive(false);
		InitCharaModel();
		
		gameObject.SetActive(true);
		m_CommonBackground.gameObject.SetActive(true);
		
		ShowSynthesisEffect();
		
		m_LabelNewPartner.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.DEBRIS_NEW_PARTNER), cardDebris.m_Card.name);
	}

	private void ShowSynthesisEffect()
	{
		m_SynthesisEffect.Play(true);
		// Playback jumps 2 s into the particle system right after it starts.
		m_SynthesisEffect.time = 2f;
		Singleton<SoundManager>.I.PlaySE("charagacha_highrare");
		m_CommonBackground.alpha = 0;
		TweenAlpha.Begin(m_CommonBackground.gameObject, 0.5f, 0.75686274509803921568627450980392f);

		// Invoke calls by method name string, so renaming ShowSynthesisResult or ShowCharacter
		// stops these delayed steps without a compile error.
		Invoke("ShowSynthesisResult", 1f);	// むりやり・・・
	}

	private void ShowSynthesisResult()
	{
		m_SynthesisResult.SetActive(true);
		Singleton<SoundManager>.I.PlaySE("bukigacha_highrare");
		
		Invoke("ShowCharacter", 1f);
	}
	
	private void ShowCharacter()
	{
		if(m_Character == null)
		{
			return;
		}
		m_Character.Idle();
	}
	
	private void InitCharaModel()
	{
		// With no model, the model setup is skipped, but the effect, background and label still
		// run.
		if(m_Character == null)
		{	// タイミングによってはNULLのことが・・・なんで？
			return;
		}

		m_Character.transform.parent			= m_ModelParent;
		m_Character.characterController.enabled	= false;
		m_Character.transform.localPosition		= new Vector3(0, 0, -100);
		
		m_Character.TargetRotate				= Quaternion.Euler(0, 180, 0);
		m_Character.transform.localScale		= Vector3.one * 400f;
		
		// Passing true also moves inactive children to SystemGUI, so the weapon shown below shares
		// that layer.
		foreach(var t in m_Character.gameObject.GetComponentsInChildren<Transform>(true))
		{
			t.gameObject.layer = LayerMask.NameToLayer("SystemGUI");
		}
		
		Singleton<CharacterManager>.I.AttachPlayerAnimationForSoulBoard(m_Character);
		m_Character.animation.cullingType = AnimationCullingType.AlwaysAnimate;

		m_Character.Idle();

		m_Character.ShowWeapon();
		Singleton<GraphicsManager>.I.lightDirection = new Vector4(0.15f, 0.2f, -1f, 0);
	}
	
	public void OnButton(GameObject buttonObj)
	{
		switch (buttonObj.name)
		{
			// The completion callback runs before the background and result object are hidden.
			case "Button OK":
				if(m_OnComplete != null)
				{
					m_OnComplete();
				}
				m_CommonBackground.gameObject.SetActive(false);
				m_SynthesisResult.SetActive(false);
				break;
				
		}
	}
	#endregion
}
