/*
 * Presents reward characters one at a time. For each entry it loads a 3D preview model, then plays
 * a timed reveal of the effect, the result panel, an idle pose and the OK button. Pressing OK
 * destroys the current model. It then either opens the next entry or, when none remain, calls the
 * completion action. The reward list is consumed from the front, so the list itself carries
 * progress between calls.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_PackageCharaResult : FeatureBase
{
	public const string UI_PATH = "UI_PackageCharaResult";
	
	//　紹介用エフェクト
	[SerializeField]
	private ParticleSystem m_SynthesisEffect;
	
	[SerializeField]
	private GameObject m_SynthesisResult;
	[SerializeField]
	private Transform m_ModelParent;
	[SerializeField]
	private UILabel m_LabelNewPartner;
	[SerializeField]
	private UILabel m_LabelTitle;
	[SerializeField]
	private UISprite m_CommonBackground;
	
	[SerializeField]
	private UIButton m_ButtonOK;
	
	private System.Action m_OnComplete;
	
	private Player m_Character;
	
	private List<VipRewardTemplate> m_AllCards = new List<VipRewardTemplate>();
	
	private string m_Name;
	
	public void Init()
	{
		gameObject.SetActive(false);
		m_CommonBackground.gameObject.SetActive(false);
	}

	/// <summary>
	/// datas must hold at least one entry, because element 0 is read at once. m_AllCards becomes
	/// the caller's list itself, so each shown entry is removed from that list too.
	/// </summary>
	public void Open(List<VipRewardTemplate> datas, string boxName, System.Action onComplete)
	{
		m_OnComplete = onComplete;
		m_SynthesisResult.SetActive(false);
		m_AllCards = datas;
		m_Name = boxName;
		
		System.Action callback = delegate()
		{
			gameObject.SetActive(true);
			ShowSynthesisEffect();
			if(!string.IsNullOrEmpty(boxName))
			{
				m_LabelTitle.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PACKAGE_CHARA_RESULT), boxName);
			}
			
			// Reads the same front entry that was loaded, then drops it. Three rewards leave two,
			// then one, then none after successive OK presses.
			m_LabelNewPartner.text = m_AllCards[0].name;
			
			m_AllCards.RemoveAt(0);
		};
		
		InitCharaModel(m_AllCards[0], callback);
	}
	
	// 合成エフェクト表示
	private void ShowSynthesisEffect()
	{
		m_SynthesisEffect.Play();
		// Starts the particle effect two seconds into its playback.
		m_SynthesisEffect.time = 2f;
		
		Singleton<SoundManager>.I.PlaySE("charagacha_highrare");
	
		// Timers run from here: the result panel at 1 s, the idle pose at 1.5 s, and the OK button
		// scaled to one at 2 s.
		Invoke("ShowSynthesisResult" , 1f);
	}
	
	// 合成結果表示
	private void ShowSynthesisResult()
	{
		m_SynthesisResult.SetActive(true);
		Singleton<SoundManager>.I.PlaySE("bukigacha_highrare");
	
		Invoke("AfterAnim" , 1f);
		Invoke("ShowCharacter" , 0.5f);
	}
	
	private void ShowCharacter()
	{
		m_Character.Idle();
	}
	
	protected void AfterAnim()
	{
		m_ButtonOK.transform.localScale = Vector3.one;
	}
	
	// モデルを生成
	private void InitCharaModel(VipRewardTemplate data, System.Action oncomplete)
	{
		Singleton<CharacterManager>.I.RequestLoadIconDetailChara(data.cId, data.cMotionType, (assets) => {
			// Any earlier preview model is destroyed before a new one is taken.
			if(m_Character != null) 
			{
				m_Character.gameObject.SetActive(false);
				Destroy(m_Character.gameObject);
			}
			m_Character = Singleton<CharacterManager>.I.PopGachaPreviewPlayer(data.cId, data.cMotionType);
			// oncomplete runs only when a preview player is produced.
			if(m_Character != null) 
			{
				m_Character.transform.parent = m_ModelParent.transform;
				m_Character.characterController.enabled = false;
				m_Character.transform.FindChild("HitForOtherChara").gameObject.SetActive(false);
				m_Character.transform.localPosition = new Vector3(0,0,-600);
				m_Character.TargetRotate = Quaternion.Euler(0, 180, 0);
				m_Character.transform.localScale = Vector3.one * 400;
                // Every child, inactive ones included, moves to the SystemGUI layer.
                foreach(Transform trans in m_Character.gameObject.GetComponentsInChildren<Transform>(true))
                {
                    trans.gameObject.layer = LayerMask.NameToLayer("SystemGUI");
                }
				m_Character.SetShadowVisible(true);
				Singleton<CharacterManager>.I.AttachPlayerAnimationForSoulBoard(m_Character);
				m_Character.animation.cullingType = AnimationCullingType.AlwaysAnimate;
				m_Character.Idle();
				m_Character.ShowWeapon();
				
				m_Character.gameObject.SetActive(true);
				
				Singleton<GraphicsManager>.I.lightDirection = new Vector4(0.15f, 0.2f, -1.0f, 0f);
				
				// モデル生成完了
				oncomplete();
			}
		});
	}
	
    /// <summary>
    /// 引数は押されたボタンのGameObject
    /// </summary>
    public void OnButton(GameObject buttonObj)
    {
		switch( buttonObj.name)
		{
			//　OKボタンを押したら次へ
			case "Button OK":
			{
				m_SynthesisResult.SetActive(false);
				if(m_Character != null) 
				{
					m_Character.gameObject.SetActive(false);
					Destroy(m_Character.gameObject);
				}
				
				// Open is called again with the same, already shortened list until that list is
				// empty.
				if(m_AllCards.Count > 0)
				{
					Open(m_AllCards, m_Name, m_OnComplete);
				}
				else
				{
					if(m_OnComplete != null)
					{
						m_OnComplete();
					}
				}
			}
			break;
			
		}
    }

}
