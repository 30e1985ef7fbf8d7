/*
 * Empty lobby slot view whose Open and Close do nothing.
 */
using UnityEngine;

public class UI_PortalLobbySlotItem : MonoBehaviour
{
	public void Open()
	{
	}

	public void Close()
	{
	}
}
