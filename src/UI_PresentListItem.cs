/*
 * Shows one present as a list row. Open fills in the title, description and expiry, then creates a
 * UI_PresentIcon prefab and passes the present to it. OnButton handles clicks by the name of the
 * clicked object and sends "Button Get" to the callback given to Open.
 */
using UnityEngine;

public class UI_PresentListItem : MonoBehaviour 
{
	[SerializeField] private	UILabel			m_LabelTitle			= null;			///< タイトルラベル.
	[SerializeField] private	UILabel			m_LabelDescription		= null;			///< 説明ラベル.
	[SerializeField] private	UILabel			m_LabelDate				= null;			///< 期限.
	[SerializeField] private	GameObject		m_PlacePresentIcon		= null;			///< プレゼントアイコンの設置場所.
	[SerializeField] private	GameObject		m_PlaceExpireDate		= null;			///< 期限の表示オブジェクト.

	public PresentModel.Param m_Present;
	/// <summary>
	/// 開く.
	/// </summary>
	/// <param name="present">プレゼント.</param>
	public void Open( PresentModel.Param present, System.Action<UI_PresentListItem> onButton )
	{
		// The label is found by the child names "Button Get" and "Label"; if either object is
		// renamed, FindChild returns null and this line throws.
		base.transform.FindChild("Button Get").FindChild("Label").gameObject.GetComponent<UILabel>().text = Singleton<MessageManager>.I.GetLocallizeMessage(Message.Localize_msg.UI_PresentListItem_Get);
		m_Present = present;
		m_OnButton = onButton;
		m_LabelTitle.text = m_Present.name;
		m_LabelDescription.text = m_Present.comment;
		GameObject placeExpireDate = m_PlaceExpireDate;
		// With no expiry text the whole expiry block is hidden; m_LabelDate keeps its old text.
		if( string.IsNullOrEmpty( m_Present.expire ) == true )
		{
			placeExpireDate.SetActive( false );
		}
		else
		{
			m_LabelDate.text = m_Present.expire;
		}
		// A new icon prefab is created and placed under m_PlacePresentIcon on each call to Open.
		GameObject obj = (Instantiate( Resources.Load( "UI/Prefabs/UI_PresentIcon" ) ) as GameObject);
		obj.transform.parent = m_PlacePresentIcon.transform;
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localScale = Vector3.one;

		m_PresentIcon = obj.GetComponent<UI_PresentIcon>();
		m_PresentIcon.SetPresent( m_Present );
	}

	private System.Action<UI_PresentListItem> m_OnButton;
	private UI_PresentIcon m_PresentIcon;

	/// <summary>
	/// Clicks are handled by object name, so these strings must match the names in the prefab
	/// hierarchy.
	/// </summary>
	void OnButton( GameObject buttonObj )
	{
		switch( buttonObj.name )
		{
			case "Button Get":
				if( m_OnButton != null )
				{
					m_OnButton.Invoke( this );
				}
				break;
			case "IconSprite":
			case "IconTexture":
				// Card presents and every other type open the same OK dialog with an empty
				// message.
				PresentModel.Param.TypeIndex type = m_Present.PresentType;
				switch( type )
				{
					case PresentModel.Param.TypeIndex.Card:
						Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, string.Empty, null, false );
						break;
					default:
						Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, string.Empty, null, false );
						break;
				}
				break;
		}
	}
	
}
