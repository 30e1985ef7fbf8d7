/*
 * Shows one gacha event banner and fits a press area over it. The image comes from a path, from an
 * asset already loaded, or from a file name under the gacha banner texture folder. SetupRequest
 * stores the path and the two callbacks, then starts StartSetupProc. That coroutine waits for the
 * async load, applies the texture at its native pixel size, resizes the box collider to cover it
 * and then calls the completion callback. Setup(AssetModel) does the same steps at once;
 * Setup(string) loads and applies the texture but leaves the collider as it is. Presses reach
 * OnButton, which passes this banner to m_OnButton.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// イベントバナー
/// </summary>
public class UI_GachaEventBanner : MonoBehaviour
{
	[SerializeField]
	private UISprite		spriteBar;

	[SerializeField]
	private UITexture		textureBanner;

	[SerializeField]
	private BoxCollider		boxCollider;
	
	// ボタン押下
	public Action< UI_GachaEventBanner>		m_OnButton;

	// 完了コールバック
	private Action							m_OnCompleteSetup;

	// ガチャ情報
	public CharaBannerInfo					charaBannerInfo = new CharaBannerInfo();
	/// <summary>
	/// Both info holders are created along with the component, so a caller can fill their fields
	/// without first creating them; nothing in this class reads them.
	/// </summary>
	public WeaponBannerInfo					weaponBannerInfo = new WeaponBannerInfo();

	// バナーのパス
	private string							m_bannerPath = string.Empty;

	/// <summary>
	/// Link data for a character gacha banner: the link type, the master record and a URL that
	/// starts empty.
	/// </summary>
	public class CharaBannerInfo {
		public GachaMaster.LINK_TYPE	LinkType;
		public GachaMaster				master;
		public string					LinkUrl		= string.Empty;
	}

	/// <summary>
	/// Weapon gacha counterpart of CharaBannerInfo, using the weapon info record and its own link
	/// type enum.
	/// </summary>
	public class WeaponBannerInfo {
		public GachaWeaponInfoModel.Param.Info.LINK_TYPE	LinkType;
		public GachaWeaponInfoModel.Param.Info				master;
		public string	LinkUrl		= string.Empty;
	}
	
	//------------------------------------------------------------------------------.
	/// <summary>
	/// セットアップ
	/// </summary>
	public void Setup( string path)
	{
		// ページに適用
		gameObject.SetActive( true);

		// 一旦テクスチャを外す
		textureBanner.mainTexture	= null;

		// The old texture was cleared just above, so the previous banner does not show while this
		// load is pending; the callback applies the new texture and resizes it to its pixel size.
		ResourceManager.I.LoadAsyncRequest( path, this, ( asset) => {

			// テクスチャを流し込んで、サイズを合わせる
			if( textureBanner != null)
				textureBanner.mainTexture	= asset.asset as Texture2D;
			textureBanner.MakePixelPerfect();

		}, true, false, true);
	}

	//------------------------------------------------------------------------------
	/// <summary>
	/// セットアップ
	/// </summary>
	public void Setup( AssetModel asset)
	{
		// ページに適用
		gameObject.SetActive( true);

		// 一旦テクスチャを外す
		textureBanner.mainTexture	= null;

		// テクスチャを流し込んで、サイズを合わせる
		if( textureBanner != null)
			textureBanner.mainTexture	= asset.asset as Texture2D;
		textureBanner.MakePixelPerfect();

		if( boxCollider != null && textureBanner != null)
		{
			// The collider's centre sits half the texture height below the texture's local y. For
			// example, a texture 400 wide and 200 high at local y 0 gives centre (0, -100, 0) and
			// size (400, 200, 1).
			Vector3	centerPos = new Vector3( 0, -textureBanner.localSize.y / 2 + textureBanner.transform.localPosition.y);
			Vector3	size = new Vector3( textureBanner.localSize.x, textureBanner.localSize.y, 1);

			// 押下検知のサイズと位置を変更
			boxCollider.gameObject.SetActive( true);
			boxCollider.center	= centerPos;
			boxCollider.size	= size;
		}
	}

	//------------------------------------------------------------------------------.
	/// <summary>
	/// アセットリクエスト
	/// </summary>
	public void SetupRequest( string fileName, Action onComplete, Action<  UI_GachaEventBanner> onButton = null)
	{
		// バナーのパス
		m_bannerPath				= "TexturesDL/Gacha/Banner/" + fileName;
		
		// 完了コールバック
		m_OnCompleteSetup			= onComplete;

		// ボタン押下
		m_OnButton					= onButton;

		// 取得開始
		gameObject.SetActive( true);
		// The object is activated just above because Unity cannot start a coroutine on an inactive
		// GameObject.
		StartCoroutine( StartSetupProc());
	}

	//------------------------------------------------------------------------------
	/// <summary>
	/// 当たり判定の有効無効
	/// </summary>
	public void	SetEnableHit( bool isEnable)
	{
		// With no collider assigned, the call does nothing.
		if( boxCollider != null)
		{
			// 当たり判定の有効かを設定
			boxCollider.enabled	= isEnable;
		}
	}

	//------------------------------------------------------------------------------
	/// <summary>
	/// 初期化プロセス
	/// </summary>
	private IEnumerator StartSetupProc()
	{
		// ページに適用
		gameObject.SetActive( true);

		// 一旦テクスチャを外す
		textureBanner.mainTexture	= null;

		// アセットの取得が完了したか
		bool	isLoading	= true;

		AssetModel	asset	= null;

		// The callback stores the asset and clears isLoading; the loop below polls that flag once
		// per frame end and keeps waiting until the callback has run.
		ResourceManager.I.LoadAsyncRequest( m_bannerPath, this, ( _asset) => {

			// アセットの取得
			asset = _asset;

			// ロード完了
			isLoading	= false;

		}, true, false, true);

		while( isLoading)
			yield return new WaitForEndOfFrame();

		// アセットがあるか
		if( asset != null && textureBanner != null)
		{
			// テクスチャを流し込んで、サイズを合わせる
			textureBanner.mainTexture	= asset.asset as Texture2D;
			textureBanner.MakePixelPerfect();
		}

		// This runs even when no asset arrived, so the collider then matches whatever size the
		// texture already has.
		if( boxCollider != null && textureBanner != null)
		{
			Vector3	centerPos = new Vector3( 0, -textureBanner.localSize.y / 2 + textureBanner.transform.localPosition.y);
			Vector3	size = new Vector3( textureBanner.localSize.x, textureBanner.localSize.y, 1);

			// 押下検知のサイズと位置を変更
			boxCollider.gameObject.SetActive( true);
			boxCollider.center	= centerPos;
			boxCollider.size	= size;
		}

		// 完了報告
		if( m_OnCompleteSetup != null)
			m_OnCompleteSetup();
	}

	//------------------------------------------------------------------------------.
	/// <summary>
	/// 閉じる
	/// </summary>
	public void Close()
	{
		// Only hides the banner; the texture, path and callbacks are kept, so a later Setup call
		// or SetupRequest call can reuse the object.
		gameObject.SetActive( false);
	}
	
	//------------------------------------------------------------------------------.
	/// <summary>
	/// 高さ
	/// </summary>
	public float Height
	{
		// Layout height is the bar sprite plus the banner texture. After MakePixelPerfect, the
		// texture part follows the loaded image.
		get	{ return spriteBar.height + textureBanner.height; }
	}
	
	//------------------------------------------------------------------------------.
	/// <summary>
	/// ボタン押下
	/// </summary>
	private void OnButton( GameObject buttonObj)
	{
		// With no handler set, the press is ignored.
		if( m_OnButton != null)
			m_OnButton( this);
	}
}
