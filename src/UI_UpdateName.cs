/// <summary>
/// Name-change panel: Open shows it with the player's current name and stores a completion
/// callback, and Close fires that callback, clears it and hides the panel. OK trims the input,
/// checks its length, asks for confirmation and then sends the name. Only a successful response
/// copies the returned user info, cards, weapons, accessories, items and decks into the player
/// data, refreshes dependent menus and closes the panel. Cancel also goes through Close, so the
/// callback cannot tell a change from a cancel.
/// </summary>
public class UI_UpdateName : UnityEngine.MonoBehaviour {
    [UnityEngine.SerializeField]
    private UIInput m_InputName;
    [UnityEngine.SerializeField]
    private UnityEngine.GameObject m_LabelWarning;
    private System.Action m_callback;
    public UI_UpdateName() {
    }
    public void Open(System.Action onComplete) {
        base.gameObject.SetActive(true);
        this.m_InputName.value = Singleton<GlobalDataManager>.I.m_Player.info.name;
        this.m_callback = onComplete;
    }
    public void Close() {
        // The callback runs before the panel hides and is then nulled, so a second Close does not
        // repeat it.
        if (this.m_callback != null) {
            this.m_callback();
        }
        this.m_callback = null;
        base.gameObject.SetActive(false);
    }
    private void CheckInputName(string input, System.Action onSuccess) {
        // Accepts 1 to 10 characters, counted as UTF-16 units after the caller's Trim: "  Bob "
        // becomes "Bob" and passes, while an 11-character name shows the length warning and stops.
        if (input.Length <= 0 || input.Length > 10) {
            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_NAME_WARNING_OVER), null, false);
            return;
        }
        // The name fills the confirm message's format slot; only Yes proceeds, and No leaves the
        // panel open for editing.
        string confirmMessage = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_NAME_CONFIRM), input);
        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, confirmMessage, delegate(Dialog.Result sel) {
            if (sel == Dialog.Result.Yes) {
                onSuccess();
            }
        }, false);
    }
    private void RequestUpdateName(string input, System.Action onComplete) {
        UserUpdateNameSendParam userUpdateNameSendParam = new UserUpdateNameSendParam();
        // Special characters are removed before JSON escaping, the same order the comment update
        // uses.
        userUpdateNameSendParam.name = JsonEscape.escape(JsonEscape.removeSpecialChars(input));
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
        Singleton<NetworkManager>.I.Request<UserUpdateNameSendParam, UserUpdateNameModel>(UserUpdateNameModel.URL, userUpdateNameSendParam, delegate(UserUpdateNameModel ret) {
            // The collider is lifted as soon as any response arrives, before the error is
            // examined; a retry sets it again.
            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
            App.Network.Error error = ret.Error;
            switch (error) {
                // A rejected word empties the input, and a duplicate name shows a notice and
                // reveals the warning label. Every other error falls through to the inner switch.
                case App.Network.Error.ERR_NAME_NGWORD:
                    this.m_InputName.value = string.Empty;
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_NG_WORD), null, false);
                    break;
                case App.Network.Error.ERR_NAME_DUPLICATED:
                    this.DispDuplicatedName();
                    break;
                default:
                    switch (error) {
                        case App.Network.Error.None:
                            // Player data is replaced from the response before the decks are
                            // rebuilt. The top menu and the PVP name refresh only when those
                            // objects exist, and onComplete runs last.
                            Singleton<GlobalDataManager>.I.m_Player.info = ret.result.userInfo;
                            Singleton<GlobalDataManager>.I.m_Player.stockCards = ret.result.cards;
                            Singleton<GlobalDataManager>.I.m_Player.stockWeapons = ret.result.weapons;
                            Singleton<GlobalDataManager>.I.m_Player.stockAccessories = ret.result.accessories;
                            Singleton<GlobalDataManager>.I.m_Player.stockItems = ret.result.items;
                            Singleton<GlobalDataManager>.I.m_Player.decks = ret.result.decks;
                            Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();
                            if (Singleton<OutGameManager>.IsValid()) {
                                Singleton<OutGameManager>.I.Menu.RefreshTopMenu();
                            }
                            if (PVP_Select.pvp_showStart != null) {
                                PVP_Select.pvp_showStart.refreshSelfName();
                            }
                            onComplete();
                            break;
                        case App.Network.Error.ERR_USER_CHANGE_NAME:
                        case App.Network.Error.ERR_NGWORD:
                            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, null);
                            break;
                        case App.Network.Error.ERR_CHANGE_NAME_REACH_LIMIT:
                            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_CHANGE_NAME_REACH_LIMIT), null, false);
                            break;
                        default:
                            // Unlisted errors offer a retry with the same input and callback; No
                            // moves to the Fatal scene.
                            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, delegate(Dialog.Result sel) {
                                if (sel == Dialog.Result.Yes) {
                                    this.RequestUpdateName(input, onComplete);
                                }
                                else {
                                    SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                                }
                            });
                            break;
                    }
                    break;
            }
        }, string.Empty, 0);
    }
    private void DispDuplicatedName() {
        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_REGISTER_ALREADY_REGISTRY), null, false);
        this.m_LabelWarning.SetActive(true);
    }
    public static string GetRandomUserName() {
        // Random.Range with ints excludes the upper bound, so the first id is drawn from 2360 to
        // 2559 and the second from 712 to 1711. The two messages are joined with no separator.
        Message.Common_msg firstPart = (Message.Common_msg)UnityEngine.Random.Range(2360, 2560);
        Message.Common_msg secondPart = (Message.Common_msg)UnityEngine.Random.Range(712, 1712);
        return Singleton<MessageManager>.I.GetMessage(firstPart) + Singleton<MessageManager>.I.GetMessage(secondPart);
    }
    public void RandomUserName() {
        this.m_InputName.value = UI_UpdateName.GetRandomUserName();
    }
    private void OnButton(UnityEngine.GameObject buttonObj) {
        switch (buttonObj.name) {
            case "Button OK":
                // Trim runs before the length check, so input made only of whitespace becomes
                // empty and is rejected.
                string input = this.m_InputName.value.Trim();
                this.CheckInputName(input, delegate {
                    this.RequestUpdateName(input, delegate {
                        this.Close();
                    });
                });
                return;
        }
        // Every button other than OK closes at once, and the completion callback still fires.
        this.Close();
    }
}
