/*
 * Shows the synthesis panel for one debris card: stats, collection progress, a 2D portrait, the 3D
 * model, and gold, soul and debris costs. Open stores the card, the callbacks and the model, fills
 * each section, and slides three sections in from the sides. OK only passes the card to the
 * caller's confirm callback, and the panel stays open until the caller calls Close. Cancel slides
 * the sections out, then deactivates the panel and calls onClose. WalkCharacter moves the preview
 * model in with a linear walk.
 */
using System;
using UnityEngine;

using GameInput;

public class UI_CharaDebrisSynthesis : MonoBehaviour
{
	#region SerializeFields
	[SerializeField] private GameObject m_DebrisParameterObj;
	[SerializeField] private GameObject m_DebrisPreviewObj;
	[SerializeField] private GameObject m_DebrisReceiptObj;
	[SerializeField] private GameObject m_TitleObj;
	
	[SerializeField] private UILabel m_HpValue;
	[SerializeField] private UILabel m_SpValue;
	[SerializeField] private UILabel m_AtkValue;
	[SerializeField] private UILabel m_DefValue;
	[SerializeField] private UILabel m_HitValue;
	[SerializeField] private UILabel m_ComboValue;
	[SerializeField] private UILabel m_CharaterName;
	[SerializeField] private UI_SynthesisCost m_DebrisCost_Ext;

	[SerializeField] private Transform	m_PreviewPortraitParent;		// 2Dイメージ
	[SerializeField] private UISlider	m_CollectionProgress;
	[SerializeField] private Transform	m_PreviewModelParent;		// 3Dモデル

	[SerializeField] private Transform	m_ReceiptPortraitParent;
	[SerializeField] private UI_SynthesisCost m_DebrisCost;
	[SerializeField] private UI_SynthesisCost m_SoulCost;
	[SerializeField] private UI_SynthesisCost m_GoldCost;
	[SerializeField] private GameObject m_BtnOK;
	[SerializeField] private GameObject m_BtnOKDisable;
	
	[SerializeField] private Camera m_CharaCamera;
	#endregion

	#region Variables
	private Player				m_Character;
	private UI_DebrisCharaItem	m_Portrait;
	private DebrisCardModel		m_CardDebris;
	#endregion

	#region Callbacks
	private Action											m_OnClose;
	private Action<DebrisCardModel>							m_OnDebrisSynthesis;
	#endregion
	
	#region implement
	/// <summary>
	/// The fields must be set before the Init calls, which read m_Character and m_CardDebris; the
	/// title stays hidden until the slide-in finishes.
	/// </summary>
	public void Open(DebrisCardModel cardDebris, Player chara, Action<DebrisCardModel> onDebrisSysthesis = null, Action onClose = null)
	{
		gameObject.SetActive(true);

		m_CardDebris		= cardDebris;
		m_OnDebrisSynthesis = onDebrisSysthesis;
		m_OnClose			= onClose;
		m_Character			= chara;

		InitCharaModel();
		InitCharaPortrait();
		InitCharaParam();
		InitSynthesisReceipt();

		m_TitleObj.SetActive(false);
		TweenOpen(() => {
			m_TitleObj.SetActive(true);
			m_PreviewModelParent.gameObject.SetActive(true);
		});
	}

	/// <summary>
	/// Reparents the page's preview model under the preview parent at a scale of 260, turned 180
	/// degrees about the vertical axis; the character controller is disabled before it is
	/// positioned.
	/// </summary>
	private void InitCharaModel()
	{
		m_Character.transform.parent			= m_PreviewModelParent;
		m_Character.characterController.enabled	= false;
		m_Character.transform.localPosition		= Vector3.zero;

		m_Character.TargetRotate				= Quaternion.Euler(0, 180, 0);
		m_Character.transform.localScale		= Vector3.one * 260f;
		
		// GetComponentsInChildren without includeInactive skips inactive children, so only active
		// parts move to the Player layer.
		foreach(var t in m_Character.gameObject.GetComponentsInChildren<Transform>())
		{
			t.gameObject.layer = LayerMask.NameToLayer("Player");
		}
		
		Singleton<CharacterManager>.I.AttachPlayerAnimationForDebris(m_Character);
		// AlwaysAnimate keeps the idle animation running even when Unity would cull the renderer.
		m_Character.animation.cullingType = AnimationCullingType.AlwaysAnimate;
		
		m_Character.Idle();
		// This sets a shared light direction on GraphicsManager and does not restore it here.
		Singleton<GraphicsManager>.I.lightDirection = new Vector4(0.15f, 0.2f, -1f, 0);
	}
	
	private void InitCharaParam()
	{
		m_HpValue.text		= m_CardDebris.m_Card.hp.ToString();
		m_SpValue.text		= m_CardDebris.m_Card.sp.ToString(); 
		m_AtkValue.text		= m_CardDebris.m_Card.atk.ToString();
		m_DefValue.text		= m_CardDebris.m_Card.def.ToString();
		m_HitValue.text		= m_CardDebris.m_Card.hit.ToString();
		m_ComboValue.text	= m_CardDebris.m_Card.comboLevel.ToString();
		m_CharaterName.text = m_CardDebris.m_Card.name.ToString();
		
		m_DebrisCost_Ext.UpdateEffect(m_CardDebris.synthesisLimitNum, m_CardDebris.num, UI_SynthesisCost.Type.Debris);
		
		// Progress is owned divided by required as a float, for example 6 / 10 = 0.6.
		m_CollectionProgress.value = (float)m_CardDebris.num / m_CardDebris.synthesisLimitNum;
	}
	
	/// <summary>
	/// Each cost widget compares the required amount with the owned amount. The active OK button
	/// appears only when all three report enough, and the disabled button appears otherwise.
	/// </summary>
	private void InitSynthesisReceipt()
	{
		m_GoldCost.UpdateEffect(m_CardDebris.m_SythesisCost.GoldCost, Singleton<GlobalDataManager>.I.m_Player.status.gold, UI_SynthesisCost.Type.Gold);
		m_SoulCost.UpdateEffect(m_CardDebris.m_SythesisCost.SoulCost, Singleton<GlobalDataManager>.I.m_Player.status.soul, UI_SynthesisCost.Type.Gold);
		m_DebrisCost.UpdateEffect(m_CardDebris.synthesisLimitNum, m_CardDebris.num, UI_SynthesisCost.Type.Gold);
		
		var btnEnable = m_GoldCost.IsEnough() && m_SoulCost.IsEnough() && m_DebrisCost.IsEnough();
		
		m_BtnOK.SetActive(btnEnable);
		m_BtnOKDisable.SetActive(!btnEnable);
	}
	
	private void InitCharaPortrait()
	{
		// The portrait is instantiated once and reused on later opens.
		if(m_Portrait == null)
		{
			var result = CNFeatureManager.I.InstantiateWithParent("Resources_CN/UI/Prefabs/Debris/UI_DebrisCharaItem", m_PreviewPortraitParent);
			m_Portrait = result.GetComponent<UI_DebrisCharaItem>();
		}

		// A null tap callback, disabled touch and a hidden count make the portrait display-only.
		m_Portrait.Open(m_CardDebris, null);
		m_Portrait.TouchEnable(false);
		m_Portrait.SetDebrisState(UI_DebrisCharaItem.State.NONE);
		m_Portrait.HideNum();
	}

	private void TweenOpen(Action onComplete)
	{
		m_PreviewModelParent.gameObject.SetActive(true);

		// Positions are reset to zero first because TweenClose leaves the sections off-screen;
		// MoveFrom then animates from plus or minus 900 back to zero.
		m_DebrisPreviewObj.transform.localPosition = Vector3.zero;
		m_DebrisParameterObj.transform.localPosition = Vector3.zero;
		m_DebrisReceiptObj.transform.localPosition = Vector3.zero;


		iTween.MoveFrom(m_DebrisPreviewObj, iTween.Hash("position", new Vector3(-900f, 0f, 0f), "islocal", true, "time", 0.5f));
		iTween.MoveFrom(m_DebrisParameterObj, iTween.Hash("position", new Vector3(900f, 0, 0), "islocal", true, "time", 0.5f));
		// Only the receipt tween carries the completion callback; all three last 0.5 s and finish
		// together.
		iTween.MoveFrom(m_DebrisReceiptObj, iTween.Hash("position", new Vector3(900f, 0, 0), "islocal", true, "time", 0.5f, "oncomplete", onComplete));
	}
	
	private void TweenClose(Action onComplete)
	{
		// The model and title are hidden at once, before the sections slide out to the same
		// offsets that TweenOpen starts from.
		m_PreviewModelParent.gameObject.SetActive(false);
		m_TitleObj.SetActive(false);
		iTween.MoveTo(m_DebrisPreviewObj, iTween.Hash("position", new Vector3(-900f, 0f, 0f), "islocal", true, "time", 0.5f));
		iTween.MoveTo(m_DebrisParameterObj, iTween.Hash("position", new Vector3(900f, 0, 0), "islocal", true, "time", 0.5f));
		iTween.MoveTo(m_DebrisReceiptObj, iTween.Hash("position", new Vector3(900f, 0, 0), "islocal", true, "time", 0.5f, "oncomplete", onComplete));
	}
	
	public void OnButton(GameObject buttonObj)
	{
		switch (buttonObj.name)
		{
	        case "Button Cancel":
	            Close();
	            break;

	        case "Button OK":
				PlaceDebrisSynthesis();
				break;
		}
	}
	
	private void PlaceDebrisSynthesis()
	{
		if(m_OnDebrisSynthesis != null)
		{
			m_OnDebrisSynthesis(m_CardDebris);
		}
	}
	
	public void Close()
	{
		// The panel is deactivated only after the slide-out, and then m_OnClose runs.
		TweenClose(() => 
		{
			gameObject.SetActive(false);
			if(m_OnClose != null)
			{
				m_OnClose();
			}
		});
	}
	#endregion

	#region eff
	/// <summary>
	/// The tween named "walk" moves the model parent from local x = 960 to its current position at
	/// a linear pace over the given time, playing the run motion at the start.
	/// </summary>
	private void WalkCharacter(float time = 0.5f)
	{
		var characterParent				= m_PreviewModelParent;
		var oldPosition					= characterParent.transform.localPosition;
		Action onstart					= () =>
		{
			if(m_Character != null)
			{
				Motion.CrossFadeRun(m_Character.animation, (int)m_Character.unit.Card.motionType, m_Character.EquipWeapon.type, CardModel.Param.JobStyleScene.None, ref m_Character.currentAnimationName);
			}
		};
		Action onupdate					= () =>
		{
			// The heading comes from the change in position since the previous update: moving
			// toward -x gives atan2(0, -dx) = 180, so rot = 90. Updates with no movement are
			// skipped.
			var diff		= characterParent.transform.localPosition - oldPosition;
			if(diff.sqrMagnitude <= 0)
			{
				return;
			}
			var atan		= Mathf.Atan2(diff.z, diff.x) * Mathf.Rad2Deg;
			var rot			= atan - 90f;

			if(m_Character != null)
			{
				m_Character.TargetRotate = Quaternion.AngleAxis(rot, Vector3.down);
			}
			oldPosition		= characterParent.transform.localPosition;
		};
		Action oncomplete				= () =>
		{
			var LEFT = 0;

			if(m_Character != null)
			{
				m_Character.TargetRotate	= Quaternion.AngleAxis(LEFT, Vector3.down);	// 画面外で見切れないように訂正
				Motion.CrossFadeIdle(m_Character.animation, (int)m_Character.unit.Card.motionType, m_Character.EquipWeapon.type, CardModel.Param.JobStyleScene.None, ref m_Character.currentAnimationName);
			}
			// On completion, the parent goes back to its last recorded position, and the model
			// turns to angle 0 and crossfades to idle.
			characterParent.transform.localPosition	= oldPosition;
		};
		iTween.MoveFrom(characterParent.gameObject, iTween.Hash(
			"name",					"walk",
			"x",					960,
			"time",					time,
			"islocal",				true,
			"movetopath",			false,
			"easetype",				iTween.EaseType.linear,
			"onstart",				onstart,
			"onupdate",				onupdate,
			"oncomplete",			oncomplete
			));
	}
	#endregion
}
