/// <summary>
/// Reconnects game communication when it is valid, then opens the IM board in its portal state.
/// </summary>
public class UI_PortalTalkButton : UIController {
	public UI_PortalTalkButton()
	{
	}

	private void OnButton ()
	{
		// ポータルコミュニケーション
		if (Singleton<GameCommunication>.IsValid())
		{
			Singleton<GameCommunication>.I.CheckAndReconnect();
		}
		Singleton<OutGameManager>.I.IMBoard.Open (null, UI_IMBoard.STATE.PORTAL);
	}
}
