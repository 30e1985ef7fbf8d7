/*
 * Switches a lobby player slot between a waiting view and a joined player card. Setup closes the
 * previous style's view only when the style changes, then shows the new one; Join with null info
 * shows nothing but still records Join as the style. Open hides both views, and Close first calls
 * Close on both views and then hides them.
 */
using UnityEngine;

public class UI_PortalPlayer : MonoBehaviour
{
	public enum Style
	{
		PublicSlot,
		Join,
	}	

	[SerializeField]
	private UI_PortalLobbyPlayerItem joinObject;	//参加済キャラクター表示.
	[SerializeField]
	private UI_PortalLobbySlotItem waitObject;

	public Style StyleType
	{
		get;
		private set;
	}

	private CoopManager.ClientInfo clientInfo;

	public void Open()
	{
		CreateListItem();
	}

	public void Close()
	{
		DestroyListItem();
	}

	void OnDestroy()
	{
		Close();
	}

	void CreateListItem()
	{
		waitObject.gameObject.SetActive( false );
		joinObject.gameObject.SetActive( false );
	}

	void DestroyListItem()
	{
		waitObject.Close();
		joinObject.Close();
		waitObject.gameObject.SetActive( false );
		joinObject.gameObject.SetActive( false );
	}

	public void Setup(Style style, CoopManager.ClientInfo info = null)
	{
		// StyleType starts as PublicSlot, the enum's zero value; a repeated Join skips closing and
		// re-runs the card's Setup, which rebuilds the model only if the equipment changed.
		if (style != StyleType)
		{
			CloseViewMode ();
		}
		SetupViewMode (style, info);
		StyleType = style;
	}

	private void SetupViewMode(Style style, CoopManager.ClientInfo info = null)
	{
		switch (style)
        {
            // 参加.
            case Style.Join:
			    if (null == info)
			    {
				    return;
			    }
			    clientInfo = info;
			    joinObject.gameObject.SetActive( true );
			    joinObject.Setup( clientInfo );
			    break;
			
            // 待ち.
            case Style.PublicSlot:
                clientInfo = null;
                waitObject.gameObject.SetActive( true );
                break;
        }
	}

	private void CloseViewMode()
	{
		switch (StyleType)
        {
            // 参加.
            case Style.Join:
                joinObject.Close();
                joinObject.gameObject.SetActive( false );
                break;
			
            // 待ち.
            case Style.PublicSlot:
                waitObject.Close();
                waitObject.gameObject.SetActive( false );
                break;
        }
	}
}
