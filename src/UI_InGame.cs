using UnityEngine;

/// <summary>
/// The battle's screen: the corners and roots the battle puts its marks and damage numbers under, the
/// players' info panels (slot 0 the player, slot 1 the helper or partner), the mini map, the skill and
/// pause buttons, the emotion menu of a co-op battle and the time labels.
/// </summary>
public class UI_InGame : MonoBehaviour
{
	public UIAnchor leftTopAnchor;
	public UIAnchor rightTopAnchor;
	public GameObject bottomLeftRoot;
	public GameObject bottomRightRoot;
	public GameObject pauseButton;
	public Transform damageFontRoot;
	public UI_InGamePlayer[] playerInfos;
	public UI_InGameSkillIcon skillIcon;
	public UIButton skill_character_btn;
	public UI_EmotionMenu emotionMenu;
	public MiniMap MiniMap;
	public UILabel remainingTimeLabel;
	public UILabel timeAttackScoreLabel;

	/// <summary>Width of the screen's panel, which the damage numbers are laid out in.</summary>
	public float panelWidth = 600f;

	private const int MY_CHARA_SLOT = 0;
	private const int HELPER_SLOT = 1;

	/// <summary>
	/// The info panel of a player slot: the panels follow the slots' order. -1 when the slot has none.
	/// </summary>
	public int GetUISlotNo(int slotNo)
	{
		return (slotNo >= 0 && slotNo < playerInfos.Length) ? slotNo : -1;
	}

	public void ShakeMyCharaIcon()
	{
		ShakeCharaIcon(MY_CHARA_SLOT);
	}

	public void ShakeHelperIcon()
	{
		ShakeCharaIcon(HELPER_SLOT);
	}

	/// <summary>The slot's panel shakes when its character is hit.</summary>
	public void ShakeCharaIcon(int slotNo)
	{
		int uiSlotNo = GetUISlotNo(slotNo);
		if (uiSlotNo < 0)
		{
			return;
		}
		iTween.PunchScale(playerInfos[uiSlotNo].gameObject, iTween.Hash("amount", new Vector3(0.1f, 0.1f, 0f), "time", 0.3f));
	}

	/// <summary>The helper's panel shows when the partner character comes into the battle.</summary>
	public void PlayAppearBuddyChara(Character chara)
	{
		int uiSlotNo = GetUISlotNo(HELPER_SLOT);
		if (chara == null || uiSlotNo < 0)
		{
			return;
		}
		playerInfos[uiSlotNo].gameObject.SetActive(true);
		ShakeHelperIcon();
	}

	/// <summary>A mark over the character that follows it (as the versus battle's screen has it).</summary>
	public void RequestJustTouchMark(Transform t)
	{
		GameObject markObj = Instantiate(Resources.Load("MiniMap/JustTouchIcon")) as GameObject;
		markObj.GetComponent<JustTouchIcon>().parent = t;
		markObj.transform.parent = damageFontRoot;
	}

	public void RequestExplamationMark(Transform t)
	{
		GameObject markObj = Instantiate(Resources.Load("MiniMap/ExclamationIcon")) as GameObject;
		markObj.GetComponent<ExclamationIcon>().parent = t;
		markObj.transform.parent = damageFontRoot;
	}

	/// <summary>The seconds a time attack gains or loses, shown as they are counted.</summary>
	public void PlayTimeAttackScoreTime(float score, Vector3 start3DPos)
	{
		timeAttackScoreLabel.text = score.ToString("+0;-0");
		timeAttackScoreLabel.gameObject.SetActive(true);
	}

	/// <summary>The time left; the label shows from the appeal time on.</summary>
	public void DrawRemainingTime(float timer, float appealTime)
	{
		int seconds = Mathf.Max(0, Mathf.CeilToInt(timer));
		remainingTimeLabel.text = string.Format("{0:00}:{1:00}", seconds / 60, seconds % 60);
		remainingTimeLabel.gameObject.SetActive(timer <= appealTime);
	}

	/// <summary>
	/// Everything but the mini map goes while the download plays; the bottom roots stay for what is
	/// put under them then.
	/// </summary>
	public void HideWithoutMap()
	{
		leftTopAnchor.gameObject.SetActive(false);
		rightTopAnchor.gameObject.SetActive(false);
		pauseButton.SetActive(false);
		foreach (GameObject root in new GameObject[] { bottomLeftRoot, bottomRightRoot })
		{
			foreach (Transform child in root.transform)
			{
				if (!MiniMap.transform.IsChildOf(child))
				{
					child.gameObject.SetActive(false);
				}
			}
		}
	}
}
