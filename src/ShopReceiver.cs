using System;

/// <summary>
/// Receives the store's purchase results for the screens that wait on them: m_OnBuyItem gets the
/// product id bought, or an empty id when nothing was bought.
/// </summary>
public class ShopReceiver : Singleton<ShopReceiver>
{
	public Action<string> m_OnBuyItem;
}
