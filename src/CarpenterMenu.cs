using UnityEngine;

/// <summary>
/// 大工の数 (働いている数 / 全体) を出すメニュー.
/// </summary>
public class CarpenterMenu : MonoBehaviour
{
	[SerializeField] private UILabel numLabel = null;

	public void Open()
	{
		gameObject.SetActive(true);
		Refresh();
	}

	public void Close()
	{
		gameObject.SetActive(false);
	}

	public void Refresh()
	{
		TownManager town = Singleton<TownManager>.I;
		// Shows free carpenters over all carpenters: with 5 carpenters and 2 working it shows
		// "3/5". It shows nothing when there is no town data.
		numLabel.text = (town.Data == null) ? string.Empty : (town.Data.carpenterNum - town.GetWorkCarpenters()) + "/" + town.Data.carpenterNum;
	}

	public void ScreenIn(float time)
	{
		gameObject.SetActive(true);
	}

	public void ScreenOut(float time)
	{
		gameObject.SetActive(false);
	}
}
