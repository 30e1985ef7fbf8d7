using UnityEngine;

/// <summary>A party member's panel of the in-game screen; tapping it changes to that member when it may. Its gauge shows the member's SP.</summary>
public class UI_InGamePlayer : MonoBehaviour
{
	public bool IsPlayerChangeable = true;
	public UISlider spGauge;

	void Update()
	{
		int slotNo = System.Array.IndexOf(Singleton<InGameManager>.I.InGameUI.playerInfos, this);
		Player player = slotNo >= 0 && slotNo < Singleton<InGameManager>.I.players.Length ? Singleton<InGameManager>.I.players[slotNo] : null;
		if (player != null)
		{
			spGauge.value = (float)(int)player.Sp / Mathf.Max(1, (int)player.MaxSp);
		}
	}
}
