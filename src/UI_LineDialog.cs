using UnityEngine;

/// <summary>
/// A banner that slides in, holds its text, then slides out (as UI_Common's line dialog does), for
/// the co-op continue wait.
/// </summary>
public class UI_LineDialog : MonoBehaviour
{
	[SerializeField]
	private UILabel m_LabelText;

	private System.Action m_OnComplete;

	public void Init()
	{
		gameObject.SetActive(false);
	}

	public bool IsEnable()
	{
		return gameObject.activeInHierarchy;
	}

	public void Open(string body, UI_Common.LineDialogOpenInfo info, System.Action onComplete)
	{
		iTween.Stop(gameObject);
		m_OnComplete = onComplete;
		gameObject.SetActive(true);
		transform.localPosition = info.m_BeginPosition;
		m_LabelText.text = body;

		iTween.MoveTo(gameObject, iTween.Hash(
			"position", info.m_TargetPosition,
			"speed", info.m_ScrollSpeed,
			"islocal", true,
			"easetype", info.m_InEaseType,
			"oncomplete", new System.Action(() =>
			{
				iTween.MoveTo(gameObject, iTween.Hash(
					"position", info.m_EndPosition,
					"delay", info.m_ShowTimeSec,
					"speed", info.m_ScrollSpeed,
					"islocal", true,
					"easetype", info.m_OutEaseType,
					"oncomplete", new System.Action(Close)));
			})));
	}

	/// <summary>Takes the banner away at once and calls back.</summary>
	public void Close()
	{
		iTween.Stop(gameObject);
		gameObject.SetActive(false);
		System.Action onComplete = m_OnComplete;
		m_OnComplete = null;
		if (onComplete != null) onComplete();
	}
}
