/*
 * Entrance button for the present box. On press it hides the extra menu, then either instantiates
 * the present panel under the out-game menu or, when IsModiedName is not true, shows a
 * locked-message dialog. In both cases it then fires m_OnOpen and destroys its own GameObject.
 */
using UnityEngine;

public class UI_Present_Entrance : UnityEngine.MonoBehaviour
{
	private UI_Present m_Present = null;
	public System.Action m_OnOpen;

	// 位置指定用変数
	[SerializeField]
	private UIAnchor m_Anchor;

	// Button Endvent
	public void OnButton(GameObject gObj)
	{
		// 拡張メニューを消す
		if (Singleton<OutGameManager>.I.ExtraMenu != null) {
			Singleton<OutGameManager>.I.ExtraMenu.HideExtraMenu ();
		}

		// プレゼントボックスを表示する
		if (Singleton<GlobalDataManager>.I.m_Player.info.IsModiedName == true)
		{
			// Any panel still held is destroyed first, so only one present panel exists at a time.
			if(m_Present != null){
				Destroy (m_Present.gameObject);
			}

			GameObject obj	=	(GameObject)GameObject.Instantiate( Resources.Load("UI/Prefabs/UI_Present"));
			obj.transform.parent	=	Singleton<OutGameManager>.I.Menu.transform;
			obj.transform.localPosition	=	Vector3.zero;
			obj.transform.localScale	=	Vector3.one;
			m_Present	=	obj.GetComponent<UI_Present>();

			// The close callback destroys the panel and clears the field, so the next press starts
			// from null.
			m_Present.Open( ()=> {
				// イベントプレゼント用情報を破棄する
				Destroy (m_Present.gameObject);
				m_Present = null;
			} );
		}
		else
		{
			// ロックされている場合はロックされている確認のメッセージを表示させる
			OpenLockedMessage ();
		}

		// オープン時のイベントを呼ぶ
		if (m_OnOpen != null) {
			m_OnOpen ();
		}

		// 自身を破棄する
		Depose ();
	}

	// プレゼント情報がロックされている場合の通知
	private void OpenLockedMessage()
	{
		// ロックされていることを知らせる
		string message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.MENU_WARN_LOCKED);
		Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, message, (ret) => {

		});
	}

	// アンカーターゲットを設定する
	public void SetAnchorTarget(GameObject gObj)
	{
		m_Anchor.container = gObj;
		m_Anchor.side = UIAnchor.Side.Bottom;
		m_Anchor.pixelOffset.y = 100;
	}

	// 表示閉じたり、表示を壊したりするための情報を提供する。
	public void Depose()
	{
		Destroy (gameObject);
	}

}
