using System;
using UnityEngine;

/// <summary>
/// Receives the animation events of the weapon draw's effect: the door's texture change by rarity,
/// the model change, the rarity logo and the fade out. UI_Gacha sets what each event shows and the
/// actions it calls.
/// </summary>
public class GachaWeaponEvent : MonoBehaviour
{
	public int Rarity;
	public Texture SilverTexture;
	public Texture GoldTexture;
	/// <summary>Chance in percent that a draw below rarity 4 still shows the silver door.</summary>
	public int TextureRandSeed;
	public Material RarityMaterial;
	public GameObject ObjBackLight;
	public GameObject ObjLogo;

	public Action<GachaWeaponEvent> OnChangeModelAction;
	public Action<GachaWeaponEvent> OnChangeTexturePreAction;
	public Action<GachaWeaponEvent> OnFadeOutAction;
	public Action<GachaWeaponEvent> OnRareryLogoPreAction;

	// アニメーションイベント: 武器モデル差し替え
	void OnChangeModel()
	{
		if (OnChangeModelAction != null) OnChangeModelAction(this);
	}

	// アニメーションイベント: レアリティで扉のテクスチャと後光を変える
	void OnChangeTexture()
	{
		if (OnChangeTexturePreAction != null) OnChangeTexturePreAction(this);
		if (RarityMaterial != null)
		{
			if (4 <= Rarity)
			{
				RarityMaterial.mainTexture = GoldTexture;
			}
			else if (UnityEngine.Random.Range(0, 100) < TextureRandSeed)
			{
				RarityMaterial.mainTexture = SilverTexture;
			}
		}
		if (ObjBackLight != null) ObjBackLight.SetActive(true);
	}

	// アニメーションイベント: レアリティロゴ表示
	void OnRareryLogo()
	{
		if (OnRareryLogoPreAction != null) OnRareryLogoPreAction(this);
		if (ObjLogo != null) ObjLogo.SetActive(true);
	}

	// アニメーションイベント: フェードアウト
	void OnFadeOut()
	{
		if (OnFadeOutAction != null) OnFadeOutAction(this);
	}
}
