// Stand-in for NGUI's UISprite: a widget showing one sprite of an atlas, by name, possibly only
// partly filled.
using UnityEngine;

public class UISprite : UIWidget
{
	[SerializeField] UIAtlas mAtlas;
	[SerializeField] string mSpriteName;
	[SerializeField] float mFillAmount = 1f;

	public UIAtlas atlas { get { return mAtlas; } set { mAtlas = value; } }

	public string spriteName { get { return mSpriteName; } set { mSpriteName = value; } }

	public float fillAmount
	{
		get { return mFillAmount; }
		set { mFillAmount = Mathf.Clamp01(value); }
	}

	public Texture mainTexture { get { return mAtlas != null ? mAtlas.texture : null; } }

	/// <summary>Sizes the widget to its sprite in the atlas.</summary>
	public override void MakePixelPerfect()
	{
		UISpriteData sp = mAtlas != null ? mAtlas.GetSprite(mSpriteName) : null;
		if (sp == null || sp.width <= 0 || sp.height <= 0) return;
		width = sp.width;
		height = sp.height;
	}
}
