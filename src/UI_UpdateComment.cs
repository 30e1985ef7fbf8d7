/// <summary>
/// Edits the player's profile comment and sends it to the server. Setup fills the input, and OK
/// sanitizes the text and issues the request. The frontal collider blocks input until the result is
/// handled. On success the player info is replaced, and m_OnClose receives the new info once the
/// confirm dialog is dismissed; any other button reports null. m_OnClose is cleared after each
/// call, so it fires once per assignment.
/// </summary>
public class UI_UpdateComment : UnityEngine.MonoBehaviour {
    [UnityEngine.SerializeField]
    private UIInput m_InputComment;
    public System.Action<UserUpadateCommentModel.Param> m_OnClose;
    public UI_UpdateComment() {
    }
    public void Setup(string defaultComment) {
        // Sets both the placeholder and the current value to the same text.
        this.m_InputComment.defaultText = defaultComment;
        this.m_InputComment.value = defaultComment;
    }
    private void RequestUpdateComment() {
        UserUpadateCommentSendParam userUpadateCommentSendParam = new UserUpadateCommentSendParam();
        string comment = this.m_InputComment.value;
        // Newlines become spaces, then special characters are removed and the result is escaped
        // for JSON, in that order.
        comment = comment.Replace("\n", " ");
        comment = JsonEscape.removeSpecialChars(comment);
        comment = JsonEscape.escape(comment);
        userUpadateCommentSendParam.comment = comment;
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
        Singleton<NetworkManager>.I.Request<UserUpadateCommentSendParam, UserUpadateCommentModel>(UserUpadateCommentModel.URL, userUpadateCommentSendParam, delegate(UserUpadateCommentModel ret) {
            // Each branch decides when to lift the frontal collider: success waits for the dialog,
            // the two NG-word cases lift it at once, and the default case keeps it through a
            // retry.
            switch (ret.Error) {
                case App.Network.Error.None:
                    Singleton<GlobalDataManager>.I.m_Player.info = ret.result;
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_UPDATE_COMMENT), delegate(Dialog.Result sel) {
                        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                        if (this.m_OnClose != null) {
                            this.m_OnClose(ret.result);
                            this.m_OnClose = null;
                        }
                    }, false);
                    break;
                case App.Network.Error.ERR_NGWORD:
                    Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, null);
                    break;
                case App.Network.Error.ERR_NAME_NGWORD:
                    // This error also empties the input before showing the notice.
                    this.m_InputComment.value = string.Empty;
                    Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_NG_WORD), null, false);
                    break;
                default:
                    // Any other error offers a retry, which resends whatever is in the input now;
                    // declining moves to the Fatal out-game scene.
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, delegate(Dialog.Result sel) {
                        if (sel == Dialog.Result.Yes) {
                            this.RequestUpdateComment();
                        }
                        else {
                            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                        }
                    });
                    break;
            }
        }, string.Empty, 0);
    }
    /// <summary>
    /// OK sends without closing; every other button name cancels by reporting null.
    /// </summary>
    private void OnButton(UnityEngine.GameObject buttonObj) {
        switch (buttonObj.name) {
            case "Button OK":
                this.RequestUpdateComment();
                return;
        }
        if (this.m_OnClose != null) {
            this.m_OnClose(null);
            this.m_OnClose = null;
        }
    }
}
