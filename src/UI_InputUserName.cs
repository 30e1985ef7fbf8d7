/*
 * Collects a player name and agreement to the terms, then submits the name to the server. Awake
 * sets the localized labels under the input, fills in a random name and draws the unchecked terms
 * state. OnButton toggles m_isTerms, opens the terms page, or for OK trims the input and passes it
 * through CheckInputName before escaping it and calling RequestUserUpdateName. On success the
 * request copies the returned user data into GlobalDataManager, refreshes decks and the top menu,
 * and Close invokes m_OnClose once.
 */
using UnityEngine;

/// <summary>
/// ユーザ名を入力するクラス
/// </summary>
public class UI_InputUserName : MonoBehaviour
{
	[SerializeField]
	private UIInput m_InputName;
	[SerializeField]
	private UISprite m_CheckOffSprite;
	[SerializeField]
	private UISprite m_CheckOnSprite;
    [SerializeField]
    private UIButton m_Button;
    [SerializeField]
    private UISprite m_ButtonBaseSprite;
    [SerializeField]
    private UISprite m_ButtonLabelSprite;
	[SerializeField]
	private GameObject m_LabelWarning;

	/// <summary>
	/// Starts false, so OK is refused until Toggle Agreement has been pressed an odd number of
	/// times.
	/// </summary>
	private bool m_isTerms = false;

    public System.Action m_OnClose;

	void Awake()
	{
		// Labels are found among the input's direct children by name; children with any other name
		// are left as they are.
		for (int i = 0; i < m_InputName.transform.childCount; ++i) {
			GameObject go = m_InputName.transform.GetChild (i).gameObject;

			if (go.name == "TitleLabel") {
				go.GetComponent<UILabel> ().text = Singleton<MessageManager>.I.GetLocallizeMessage (Message.Localize_msg.UI_InputUserName_Name);
			} else if (go.name == "Label") {
				go.GetComponent<UILabel> ().text = Singleton<MessageManager>.I.GetLocallizeMessage (Message.Localize_msg.UI_InputUserName_Max);
			}
		}

		// A random name is filled in first, then the check box and OK button sprites are drawn to
		// match the initial unchecked state.
		this.RandomUserName ();
		this.UpdateTerms ();
	}

	public void RandomUserName()
	{
		this.m_InputName.value = UI_UpdateName.GetRandomUserName ();
	}

	public void Close()
	{
		if (this.m_OnClose != null)
        {
            m_OnClose();
            // Nulled after the call, so repeated Close calls invoke the callback only once.
            m_OnClose = null;
        }
    }

    void CheckInputName(string input, System.Action onSuccess)
    {
		// Checks the trimmed input's length in characters: 1 to 10 passes. Both "" and an
		// 11-character name get the over-length warning, and the terms check runs only after the
		// length check passes.
		if (input.Length <= 0 || input.Length > 10) {
			// ユーザ名が変です
            Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage( Message.Common_msg.SYS_NAME_WARNING_OVER ), null );
		} else if (!this.m_isTerms) {
			// 利用規約に同意してください
            Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage( Message.Common_msg.SYS_NAME_WARNING_TERMS ), null );
        } else {
            // Runs synchronously, and only when both checks pass.
            onSuccess ();
		}
    }

    //***************************************************************************
    // リクエスト
    //***************************************************************************
    // ユーザー名設定


    void RequestUserUpdateName(UserUpdateNameSendParam sendParam, System.Action onComplete)
    {
        // Input is blocked until the reply; the collider is released before any dialog so the user
        // can answer it.
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
        Singleton<NetworkManager>.I.Request<UserUpdateNameSendParam, UserUpdateNameModel>(UserUpdateNameModel.URL, sendParam, (ret) =>
        {
            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

            switch ( ret.Error )
            {
                case App.Network.Error.ERR_NAME_NGWORD: // 文字列が規制対象
                    // A name matching the filtered-word list is cleared from the input field
                    // before the warning is shown.
                    m_InputName.value = string.Empty;
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_NG_WORD));
                    break;
                case App.Network.Error.ERR_NAME_DUPLICATED:  // 名前がかぶった
                    // A duplicate name shows a dialog and reveals m_LabelWarning, and the typed
                    // name is kept.
                    DispDuplicatedName();
                    break;
                case App.Network.Error.ERR_USER_CHANGE_NAME:
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error);
                    break;
                case App.Network.Error.ERR_NGWORD:
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error);
                    break;
                
                default:
                    // Unlisted errors offer a retry with the same sendParam; declining leaves for
                    // the Fatal out-game scene.
                    if ( ret.Error != App.Network.Error.None)
                    {
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (sel) =>
                        {
                            if (sel == Dialog.Result.Yes)
                            {
                                // リトライ
                                RequestUserUpdateName(sendParam, onComplete);
                            }
                            else
                            {
								// プレタイトルに戻す
								SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                            }
                        });
                    }
                    else
                    {
						// 必要な情報の初期化
                        Singleton<GlobalDataManager>.I.m_Player.info = ret.result.userInfo;
                        // The stock cards, weapons, accessories and items are all replaced by the
                        // lists from the reply.
                        Singleton<GlobalDataManager>.I.m_Player.stockCards = ret.result.cards;
                        Singleton<GlobalDataManager>.I.m_Player.stockWeapons = ret.result.weapons;
                        Singleton<GlobalDataManager>.I.m_Player.stockAccessories = ret.result.accessories;
                        Singleton<GlobalDataManager>.I.m_Player.stockItems = ret.result.items;

						// デッキはActive が付与されているので更新処理だけしておく
                        Singleton<GlobalDataManager>.I.m_Player.decks = ret.result.decks;
                        // Decks are assigned first and then refreshed, so the refresh works on the
                        // decks the server just returned.
                        Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();

						// top 情報更新
                        if(Singleton<OutGameManager>.IsValid()) {
                            // The top menu is refreshed only when an OutGameManager instance
                            // exists.
                            Singleton<OutGameManager>.I.Menu.RefreshTopMenu();
                        }

                        // 成功したら紐付けデータ送信
                        NetworkNative.createRegistrationId ();
                        Native.PublishInstallToFacebook ();

						// 成功コールバック
                        onComplete();
                    }

                break;
            }
        });
    }

    //***************************************************************************
    // ダイアログ表示
    //***************************************************************************

    private void DispDuplicatedName()
    {  
        Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage( Message.Common_msg.ERR_REGISTER_ALREADY_REGISTRY ), null );

        // 名前をおいておく
        m_LabelWarning.SetActive(true);
    }

	private void UpdateTerms()
	{
		this.m_CheckOffSprite.gameObject.SetActive (!this.m_isTerms);
		this.m_CheckOnSprite.gameObject.SetActive (this.m_isTerms);

        // Both the base and the label sprite switch between enabled and disabled art, so the OK
        // button looks disabled while the terms are unchecked.
        this.m_ButtonBaseSprite.spriteName = this.m_isTerms ? "btn_common_yes" : "btn_common2_disable";
        this.m_ButtonLabelSprite.spriteName = this.m_isTerms ? "txt_ok" : "txt_ok_disable";
	}

    //***************************************************************************
    // ボタンからのイベント
    //***************************************************************************

    // ボタン
    private void OnButton(GameObject buttonObj)
    {
        string name = buttonObj.name;

        switch (name)
        {
            // OK
            case "Button OK":
				{
					// Trimming happens before the length check, so leading and trailing spaces do
					// not count toward the 10-character limit.
					string input = this.m_InputName.value.Trim ();

					// 名前チェック
	                CheckInputName(input, () => {
						// The special-character removal and escaping happen after the length
						// check, so the name that is sent may differ in length from the one that
						// was checked.
						var sendParam = new UserUpdateNameSendParam();
						// JsonEscape追加
						sendParam.name = JsonEscape.escape(JsonEscape.removeSpecialChars(input));

						// The screen closes only after the server accepts the name; every error
						// path leaves it open.
						this.RequestUserUpdateName (sendParam, () => {
							
							// 初プレ時は画面を閉じる
							this.Close();
						});
					});
	
					break;
				}

            // 利用規約の同意
            case "Toggle Agreement":
                // Each press flips the agreement, and the sprites are redrawn straight away.
                this.m_isTerms = !this.m_isTerms;
                this.UpdateTerms();
                break;
                // 利用規約の表示
            case "Label Agreement":
                // Opens the terms page from GlobalDataManager's agreement URL, with no callback
                // when it closes.
                Singleton<NotificationManager>.I.Open(GlobalDataManager.NotificationUrl_Agreement_Play, null);
                break;
        }
    }
}
