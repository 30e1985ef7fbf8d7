/*
 * Fills one small card preview in the gacha banner with a character image, rarity stars and weapon
 * icon. Close restarts a half-second fade of that image from half alpha to zero.
 */
using UnityEngine;
using System.Linq;
using DeviceKit;
using Message;

public class UI_GachaFragmentCardDetail : FeatureBase
{
	public const string UI_PATH = "UI_GachaFragmentCardDetail";

	public UITexture m_ImgTexture;
	public UI_VipIcon.CardStarsLabel m_Stars;	
	public UISprite	m_ElmIcon;

	public void Setup(GachaMaster.CardAd card)
	{
		// The avatar-face image is used for characters that CharacterManager flags by
		// IsXiaoXinPlayer, and the gacha-list image for every other character.
		m_ImgTexture.mainTexture = Singleton<ResourceManager>.I.Load(
			CardModel.Param.GetImagePath(Singleton<CharacterManager>.I.IsXiaoXinPlayer(card.cId) ? CardModel.Param.ImageKind.AVATOR_FACE : CardModel.Param.ImageKind.GACHA_LIST,
			                         card.cId)) as Texture2D;
		m_Stars.Rarity = card.rar;
		m_ElmIcon.spriteName = CardModel.Param.GetWeaponIconSpriteName(card.cId);
	}

	public void Close( System.Action onComplete)
	{
		// Any earlier fade is removed first, so each Close starts a new tween from alpha 0.5.
		TweenColor tw = m_ImgTexture.gameObject.GetComponent<TweenColor>();
		if( tw != null )
		{
			Destroy( tw );
		}
		tw = m_ImgTexture.gameObject.AddComponent<TweenColor>();
		tw.from = new Color( 1f, 1f, 1f, 0.5f );
		tw.to = new Color( 1f, 1f, 1f, 0f );
		tw.duration = 0.5f;

		// onComplete runs at once, not when the fade ends.
		if( onComplete != null )
		{
			onComplete();
		}
	}
}
