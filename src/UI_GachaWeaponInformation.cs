/*
 * Shows the details for one featured weapon. Setup fills the name and parameter windows, then
 * plays a half-second tween that reveals the model view. Close calls its callback straight away,
 * so UI_GachaWeaponCrystal can build the next weapon within the same frame. Height reports the
 * panel's height for layout.
 */
using System;
using System.Linq;
using UnityEngine;

//------------------------------------------------------------------------------.
/// <summary>
/// ガチャ武器情報
/// </summary>
public class UI_GachaWeaponInformation : MonoBehaviour
{
	[SerializeField]
	private UISprite	bg;

	[SerializeField]
	private UISprite	footerBg;

	public GameObject	button;
	public UIPanel		panel;
	public UITexture	modelView;
	public UI_GachaWeaponNameWindow		nameWindow;
	public UI_GachaWeaponParameterWindow	parameter;

	//------------------------------------------------------------------------------.
	/// <summary>
	/// セットアップ
	/// </summary>
	public void Setup(GachaWeaponInfoModel.Param.Info.WeaponAd weapon)
	{
		nameWindow.Setup(weapon);
		parameter.Setup(weapon);

		// iTween calls OnUpdateOpen by name on this object each frame, with values eased from 0 to
		// 1 over 0.5 seconds.
		iTween.ValueTo(gameObject, iTween.Hash(
				"from", 0.0f,
				"to", 1.0f,
				"time", 0.5f,
				"onupdate", "OnUpdateOpen",
				"easetype", iTween.EaseType.easeInQuad
		));
	}

	private void OnUpdateOpen(float value)
	{
		// The visible UV height grows with the tween value. The floor of 0.00001 keeps the rect
		// from being zero high at the start; at a value of 0.5, the height and alpha are both
		// about 0.5.
		modelView.uvRect = new Rect(0.0f, 0.0f, 1.0f, Mathf.Lerp(0.00001f, 1.0f, value));
		// Fades from transparent white to opaque white as the tint.
		modelView.color = Color.Lerp(new Color(1.0f, 1.0f, 1.0f, 0.0f), new Color(1.0f, 1.0f, 1.0f, 1.0f), value);
	}

	//------------------------------------------------------------------------------.
	/// <summary>
	/// 初期化
	/// </summary>
	void Start()
	{
	}

	//------------------------------------------------------------------------------.
	/// <summary>
	/// 更新
	/// </summary>
	void Update()
	{
	}

	//------------------------------------------------------------------------------.
	/// <summary>
	/// 閉じる
	/// </summary>
	public void Close(System.Action onComplete)
	{
		// Nothing is animated here; the callback is called straight away.
		if (onComplete != null)
			onComplete();
	}
	
	// コンテンツ連動できるように設定
	public float Height
	{
		// This is the value UI_GachaWeaponCrystal uses to place its bottom decoration and to
		// compute its own Height.
		get { return panel.height; }
	}
}
