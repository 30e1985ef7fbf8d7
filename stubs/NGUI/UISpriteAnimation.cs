// Stand-in for NGUI's UISpriteAnimation: flips the sprite of its object through the atlas sprites
// whose names start with namePrefix, in name order, framesPerSecond of them a second.
using System.Collections.Generic;
using UnityEngine;

public class UISpriteAnimation : MonoBehaviour
{
	[SerializeField] int mFPS = 30;
	[SerializeField] string mPrefix = "";
	[SerializeField] bool mLoop = true;

	UISprite mSprite;
	List<string> mNames = new List<string>();
	int mIndex;
	float mDelta;
	bool mActive = true;

	public string namePrefix
	{
		get { return mPrefix; }
		set { if (mPrefix != value) { mPrefix = value; RebuildSpriteList(); } }
	}

	void Start()
	{
		RebuildSpriteList();
	}

	void Update()
	{
		if (!mActive || mNames.Count < 2 || mFPS <= 0) return;
		mDelta += Time.deltaTime;
		float rate = 1f / mFPS;
		while (mActive && mDelta >= rate)
		{
			mDelta -= rate;
			if (++mIndex >= mNames.Count)
			{
				mIndex = 0;
				mActive = mLoop;
			}
			if (mActive) mSprite.spriteName = mNames[mIndex];
		}
	}

	void RebuildSpriteList()
	{
		if (mSprite == null) mSprite = GetComponent<UISprite>();
		mNames.Clear();
		if (mSprite == null || mSprite.atlas == null) return;
		foreach (UISpriteData s in mSprite.atlas.spriteList)
			if (s.name.StartsWith(mPrefix)) mNames.Add(s.name);
		mNames.Sort(string.CompareOrdinal);
	}

	/// <summary>Plays the animation again from its first frame.</summary>
	public void Reset()
	{
		mActive = true;
		mIndex = 0;
		mDelta = 0f;
		if (mSprite != null && mNames.Count > 0) mSprite.spriteName = mNames[0];
	}
}
