/*
 * Fills one row of the building dialog. It starts an async load of the building image found from
 * the model id and keeps the icon hidden until the texture arrives. The message text is set at
 * once.
 */
using UnityEngine;

/* 報酬ダイアログのリストに表示するアイテムの情報 */
public class UI_ResultOpenBuildingListItem : MonoBehaviour
{
	public class OpenBuildingInfo
	{
		public string modelId;
		public string message;
	}

	/* インスペクタ設定項目 */
	[SerializeField]	private UITexture m_TextureIcon;
	[SerializeField]	private UILabel m_LabelMessage;

	public void SetItem(OpenBuildingInfo info)
	{
		//アイコンをロード
		string imagePath = BuildingModel.BuildingInfo.GetImagePath(info.modelId);
		m_TextureIcon.gameObject.SetActive(false);
		Singleton<ResourceManager>.I.LoadAsyncRequest(
			imagePath, 
			this, 
			(AssetModel asset)=>
			{
				// Unity's == reports destroyed objects as null, so the texture is not assigned if
				// the icon was destroyed before loading ended, for example when a page is cleared.
				if(m_TextureIcon != null)
				{
					m_TextureIcon.gameObject.SetActive(true);
					m_TextureIcon.mainTexture = asset.asset as Texture2D;
				}
			}, 
			true,
			false,
			true
			);

		//テキストを設定
		m_LabelMessage.text = info.message;
	}
}
