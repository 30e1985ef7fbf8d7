using UnityEngine;
using System;

/// <summary>
/// 街の拡張 (と建物合成) の演出の幕. 開き終わり・閉じ終わりを知らせる. 拡張のときは閉じる前にお知らせを出す.
/// </summary>
public class UI_RegionUpgrade : MonoBehaviour
{
	[SerializeField] private GameObject informationObject = null;
	private const float time = 0.5f;

	public void Open(Action onComplete)
	{
		gameObject.SetActive(true);
		informationObject.SetActive(false);
		// The fade-in runs to full alpha over 0.5 seconds. onComplete fires when it ends.
		Play(1f, onComplete);
	}

	/// <summary>
	/// 拡張のお知らせを出してから閉じる.
	/// </summary>
	public void Close(Action onComplete)
	{
		// The notice stays up through the fade-out and is hidden with the panel.
		informationObject.SetActive(true);
		Play(0f, () => {
			informationObject.SetActive(false);
			gameObject.SetActive(false);
			if (onComplete != null) onComplete();
		});
	}

	/// <summary>
	/// お知らせなしで閉じる.
	/// </summary>
	public void CloseNotInformation(Action onComplete)
	{
		Play(0f, () => {
			gameObject.SetActive(false);
			if (onComplete != null) onComplete();
		});
	}

	private void Play(float alpha, Action onComplete)
	{
		TweenAlpha tween = TweenAlpha.Begin(gameObject, time, alpha);
		// Begin reuses the object's tween, so handlers from an earlier Play are cleared and only
		// this call's onComplete fires.
		tween.onFinished.Clear();
		tween.onFinished.Add(new EventDelegate(() => { if (onComplete != null) onComplete(); }));
	}
}
