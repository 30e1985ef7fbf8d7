/*
 * Each frame this pushes a light direction and a looping timer to all shaders as globals, and the
 * timer is advanced by the game's 3D delta time. It also sets or clears the baked lightmaps, sorts
 * materials by substrings of their names, and picks a graphics mode from the processor count. On a
 * display that is not HD, Start forces Performance mode and reapplies the stage environment and
 * field materials when the mode was changed.
 */
using UnityEngine;

public class GraphicsManager : Singleton<GraphicsManager>
{
	public enum ShaderType
	{
		Unlit = 0,
		Diffuse,                    // Common Diffuse.
		HalfLambert,                // Half-Lambert.
		Rim,                        // Rim.
		Outline,                    // Outline.
		Toon,                       // Toon.
		OverRay,                    // You can specify drawing order with "RenderQueue=Geometory+10".
		ToonOverRay,                // Toon with OverRay.
		CharacterEffect,			// I wrote specifically for effects of a character.

		Max,
		None = -1,
	}

	private const string SHADER_CHEF = "chef";
	private const string SHADER_SHADOW = "Shadow";
	public const string SHADER_KEYWORD_NO_OUTLINE = "noOutLine";
	public const string SHADER_STEALTH_NO_OUTLINE = "Custom/Character/StealthWithoutOutLine";

	public Cubemap	defaultReflectCubeMap;		// 反射キューブマップ.
	public Cubemap	defaultRefractCubeMap;		// 屈折キューブマップ.

	public float	timer;

	/// <summary>
	/// The w component is zero, so shaders read this as a direction rather than a position.
	/// </summary>
	public Vector4 lightDirection = new Vector4( -1.0f, 0.2f, -0.5f, 0.0f ); // ライトの向き.　というか質感に使う向き的な方向.

	//-----------------------------------------------------------------------------
	void Start()
	{
		CheckGraphicModeForSD();
	}

	void Update()
	{
		Shader.SetGlobalVector( "_LightDir", lightDirection );
		Shader.SetGlobalFloat( "_Timer", timer );

		// The timer is advanced after it is sent, so shaders see the value from the previous
		// frame.
		timer += Singleton<TimeManager>.I.DeltaTime3D;

		// Subtracting keeps the leftover time, so 59.99 plus 0.02 wraps to 0.01 rather than to
		// zero, and sin-based animations stay continuous.
		if( 60.0f <= timer )
		{
			// 60秒以上になったら入力値が丸められて0に戻ってしまいタイマーアニメがおかしな挙動に
			// sin関数に適当な値を入れて利用していることが前提なので60秒ぐらいでループすれば問題はない.
			timer -= 60.0f;
		}
	}

	//-----------------------------------------------------------------------------
	/**
	 * Lightmapの設定.
	 */
	public void SetupLightMapTexture( Texture2D far, Texture2D near )
	{
		// If either texture is given, one LightmapData holds both, and the missing one stays null.
		// With neither texture, the lightmaps are cleared and the mode and color space are reset.
		if( null != far || null != near )
		{
			LightmapSettings.bakedColorSpace = ColorSpace.Gamma;
			LightmapSettings.lightmapsMode = LightmapsMode.CombinedDirectional;
			LightmapData lightmapdata = new LightmapData();
			lightmapdata.lightmapFar = far; 
			lightmapdata.lightmapNear = near;
			LightmapSettings.lightmaps = new LightmapData[] { lightmapdata };
		}
		else
		{
			LightmapSettings.lightmapsMode = LightmapsMode.NonDirectional;
			LightmapSettings.lightmaps = new LightmapData[0];
			LightmapSettings.bakedColorSpace = ColorSpace.Uninitialized;
		}
	}

	public void OnChangeGraphicsMode()
	{

		// 描画設定が変わったので、 ステージ環境も再適応し、キャラクターのアウトラインや、埋め込みシェーダーの見え方を更新する.

		if( Singleton<StageManager>.IsValid() )
		{
			Singleton<StageManager>.I.ApplyEnvironment( Singleton<StageManager>.I.CurrentStage.map );
			Singleton<StageManager>.I.FieldModel.ApplyMaterial();
		}
	}

	/// <summary>
	/// Any non-null material counts as toon unless its name contains "chef", since name matching is
	/// the only check made.
	/// </summary>
	public bool IsToonRenderesMaterial( Material material )
	{
		if( null == material )
		{
			return false;
		}
		if( IsCharacterEffectRenderesMaterial( material ) )
		{
			return false;
		}
		return true;
	}

	/**
	 * キャラクターのステルスやレンダラーのような特別な物は除外する判定
	 */
	private bool IsCharacterEffectRenderesMaterial( Material material )
	{
		if( null == material )
		{
			return false;
		}

		if( material.name.Contains( SHADER_CHEF ) )
		{
			return true;
		}
		return false;
	}

	public bool IsShadowMaterial( Material material )
	{
		if( null == material )
		{
			return false;
		}

		// Contains is case-sensitive, so "Shadow_body" matches but "shadow_body" does not.
		if( material.name.Contains( SHADER_SHADOW ) )
		{
			return true;
		}
		return false;
	}

	/** スペックに応じて、推奨設定にする。
	 */
	public void RecommendSetting()
	{
		// ２０１３年9月にリリースされた商品PCでも８コアのみを規定
		bool isHighSpec = false;
		// A count of 8 or more selects Quality and anything lower selects Performance. The
		// graphics mode is only written here, and OnChangeGraphicsMode is not called.
		if( SystemInfo.processorCount >= 8 )
		{
			isHighSpec = true;
		}
		// 見栄えの向上を最優先。これも割り切り

		ConfigModel.Param.GraphicsModeType graphicsMode = isHighSpec ? ConfigModel.Param.GraphicsModeType.Quality : ConfigModel.Param.GraphicsModeType.Performance;
		Singleton<GlobalDataManager>.I.m_Config.graphicsMode = graphicsMode;	// この設定の変更ではすでに再適応はされない。

		Singleton<GlobalDataManager>.I.m_Config.qualityFPS = 1.0f;
		Singleton<GlobalDataManager>.I.m_CommonSaveData.isGraphicsRecommended = true;
	}

	/**
	 * 起動時に一回、SD専用モードのチェックをしてしまう.
	 * 暗く見えてしまうのでフラットなモードに変更
	 */
	public void CheckGraphicModeForSD()
	{
		if( GAME_GLOBAL.IsHD() )
		{
			return;
		}

		// OnChangeGraphicsMode runs only when the mode really moves to Performance, so a config
		// already set to Performance does not trigger a second reapply.
		bool clientUpdate = (		Singleton<GlobalDataManager>.I.m_Config.graphicsMode != ConfigModel.Param.GraphicsModeType.Performance );
		Singleton<GlobalDataManager>.I.m_Config.graphicsMode = ConfigModel.Param.GraphicsModeType.Performance;
		if( clientUpdate )
		{
			Singleton<GraphicsManager>.I.OnChangeGraphicsMode();
		}
	}
}
