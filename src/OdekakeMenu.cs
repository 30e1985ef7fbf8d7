using UnityEngine;

/// <summary>
/// お出かけ (友達の街を訪ねている間) のメニュー: 友達の名前, 散歩ボタン, 自分の街へ帰るボタン.
/// </summary>
public class OdekakeMenu : MonoBehaviour
{
	[SerializeField] private UILabel nameLabel = null;
	[SerializeField] private GameObject walkObject = null;
	[SerializeField] private GameObject walkItemObject = null;
	[SerializeField] private GameObject viewItemObject = null;
	[SerializeField] private UIButton walkButton = null;
	[SerializeField] private UIButton backButton = null;

	/// <summary>
	/// Handlers are assigned, not added, so opening again still leaves one handler per button.
	/// </summary>
	public void Open(FriendInfo info)
	{
		nameLabel.text = info.userInfo.name;
		UIEventListener.Get(walkButton.gameObject).onClick = OnClickWalk;
		UIEventListener.Get(backButton.gameObject).onClick = OnClickBack;
		gameObject.SetActive(true);
		// The menu always opens with the walk item shown and the view item hidden.
		ShowWalkButton(true, true);
	}

	public void Close()
	{
		gameObject.SetActive(false);
	}

	public void ShowWalkButton(bool bShow, bool bWalk)
	{
		// The walk item and view item never show together, and both hide with walkObject.
		walkObject.SetActive(bShow);
		walkItemObject.SetActive(bShow && bWalk);
		viewItemObject.SetActive(bShow && !bWalk);
	}

	private void OnClickWalk(GameObject buttonObj)
	{
		// With no own character, walking starts; with one, walking mode ends.
		if (Singleton<CharacterManager>.I.myChara == null)
		{
			Singleton<TownManager>.I.SetupWalkingMode();
		}
		else
		{
			Singleton<TownManager>.I.CleanupWalkingMode();
		}
	}

	/// <summary>
	/// 自分の街へ帰る (街に入り直す).
	/// </summary>
	private void OnClickBack(GameObject buttonObj)
	{
		Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Town, true);
	}
}
