/*
 * Builds and runs the guild announcement panel. Awake appends a header separator, an editable
 * label and a character counter under their placeholders. Open stores the guild context and shows
 * the text, and OnButton toggles between viewing and editing. Only a player whose guild position
 * is chairman gets the button. A press in edit mode length-checks and escapes the text and sends
 * it to the server; the reply either commits it as the saved announcement and reports it through
 * the callback, or shows the error and restores the last saved text.
 */
using System;
using UnityEngine;


public class UI_Guild_Announcement : FeatureBase
{
    public const string UI_PATH = "Guild/UI_Guild_Announcement";
    /// <summary>
    /// Limit on announcement characters: it is given to the counter and checked again in OnButton
    /// before sending, so a 67-character text is rejected without a request.
    /// </summary>
    public const int        MAX_LENGTH = 66;

    [SerializeField]
    private GameObject      m_SepraterPlaceHolder;   // UI_Guild_LogSeprater の配置場所
    [SerializeField]
    private GameObject      m_LabelPlaceHolder;     // UI_Guild_Label の配置場所
    [SerializeField]
    private GameObject      m_InputCounterPlaceHolder;  // UI_Label_Counter の配置場所
    [SerializeField]
    private GameObject      m_Button;
    [SerializeField]
    private GameObject      m_ButtonLabel;

    // 非表示コンポーネント
    private UI_Guild_Label          label;
    private UI_Label_Counter        counter;

    
    private int             guildID;    // アナウンスメントを変更するギルド（自分）のID
    /// <summary>
    /// Replaced only after a successful server reply, so on failure it still holds the last text
    /// the server accepted.
    /// </summary>
    private String          oldAnnouncement;    // サーバとの通信が失敗したとき用の古いアナウンスメント保存用
    /// <summary>
    /// Optional and may stay null, so it is checked before the call.
    /// </summary>
    private Action<string>  announcementUpdatedCallback;
    private UI_Guild        ui_guild;   // エラー時に UI を開くための親参照

    private void Awake()
    {
        // ①header
        UI_Guild_LogSeprater    guildLogSeprater = CNFeatureManager.I.AppendUI<UI_Guild_LogSeprater>(
            "Guild/UI_Guild_LogSeprater", m_SepraterPlaceHolder.transform, null);
        guildLogSeprater.transform.localScale = Vector3.one;
        guildLogSeprater.transform.localPosition = Vector3.zero;
        guildLogSeprater.Open(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GUILD_ANNOUNCEMENT));

        // ②contents
        label = CNFeatureManager.I.AppendUI<UI_Guild_Label>(
            "Guild/UI_Guild_Label", m_LabelPlaceHolder.transform, null);
        label.transform.localScale = Vector3.one;
        label.transform.localPosition = Vector3.zero;
        label.MaxLength = 3;    // メッセージ欄の表示上限。別途変数チェックなどで画面に収まるように制限かけること
        counter = CNFeatureManager.I.AppendUI<UI_Label_Counter>(
            "UI_Label_Counter", m_InputCounterPlaceHolder.transform, null);
        // The counter watches the label's inner text with MAX_LENGTH as its limit; Open hides it
        // until edit mode starts.
        counter.Open(label.m_Label, MAX_LENGTH);
        counter.transform.localScale = Vector3.one;
        counter.transform.localPosition = Vector3.zero;
        UI_Common.RecursivelyDepth( counter.gameObject, 4 );
    }

    public void Init()
    {
    }

    /// <summary>
    /// Needs the label and counter created in Awake; text becomes both the shown announcement and
    /// the fallback kept in oldAnnouncement.
    /// </summary>
    public void Open(UI_Guild ui_guild, int guildID, string text, Action<String> announcementUpdatedCallback = null )
    {
        this.ui_guild = ui_guild;
        this.guildID = guildID;
        this.announcementUpdatedCallback = announcementUpdatedCallback;
        oldAnnouncement = text;

        // 権限チェック
        bool    isChairman = ( Singleton<GlobalDataManager>.I.m_Player.guildData.userGuildStatus.GuildPosition == GuildModel.Info.GUILD_POSITION.CHAIRMAN );
        // Players who are not chairman see no edit button, so for them the panel only displays the
        // text.
        m_Button.SetActive( isChairman );

        // カウンター非表示
        counter.gameObject.SetActive( false );

        // 共通部分の初期化
        if( label != null ) {
            label.Open( text, () => {} );
        }
    }

    public void OnButton( GameObject buttonObj )
    {
        // label.Edit is read here, before the toggle at the end of the method, so true means this
        // press submits and false means it starts editing.
        if( label.Edit ) {
            // 編集モードの時に押されたら、アナウンスメントの更新
            string      newAnnouncement = label.GetText();
            label.SetText( newAnnouncement );
            
            // Returning here skips the toggle at the end, so the label stays in edit mode and the
            // text can be shortened and sent again.
            if( newAnnouncement.Length > MAX_LENGTH ) {
                // 文字列数制限に引っかかったらエラーダイアログ
                // 文章が長すぎました。
                // 再度ご確認の上、お試し下さい。
                ui_guild.OpenWithError( App.Network.Error.ERR_GUILD_ANNOUNCEMENT_TOO_LONG );
                return;
            }
            
            GuildLogSendParam   param = new GuildLogSendParam();
            // Only the request copy is escaped; newAnnouncement stays unescaped for the label, the
            // saved copy and the callback.
            param.announcement = Util.Escape(newAnnouncement);
            param.guildId = guildID;

            counter.gameObject.SetActive( false );

            // サーバにアナウンスメントの通知
            Singleton<NetworkManager>.I.Request<GuildLogSendParam, GuildLogResult>("ajax/guild/updateguild", param,
                (GuildLogResult ret) => {
                    // ボタンを通常状態にしておく
                    m_Button.GetComponent<UISprite>().spriteName        = "btn_normal2";
                    m_ButtonLabel.GetComponent<UISprite>().spriteName   = "gu_button_word11";
                    
                    // On failure the counter comes back, and the check below reopens the label
                    // with oldAnnouncement, the last text the server accepted.
                    if( ret.Error != App.Network.Error.NONE ) {
                        // サーバ側の通信に失敗したら、止まる
                        ui_guild.OpenWithError( ret.Error );

                        // カウンターを有効にする
                        counter.gameObject.SetActive( true );
                        
                    } else {
                        // 編集したアナウンス文を保存
                        oldAnnouncement = newAnnouncement;

                        // ラベルを「閲覧モード」に戻す
                        label.Open( newAnnouncement, () => {} );
                        
                        // アナウンスメントの変更があった時に呼ばれるコールバック
                        if( announcementUpdatedCallback != null ) {
                            announcementUpdatedCallback( newAnnouncement );
                        }
                    }
                    // Repeats the error test after the branch above so a failed update always ends
                    // with the saved text shown.
                    if( ret.Error != App.Network.Error.NONE ) {
                        label.Open( oldAnnouncement, () => {} );
                    }
                } );
            
        }  else {
            // 表示モードの時に押されたら、編集モードにするだけ
            m_Button.GetComponent<UISprite>().spriteName        = "btn_common_yes";
            m_ButtonLabel.GetComponent<UISprite>().spriteName   = "gu_button_word12";
            counter.gameObject.SetActive( true );
        }
        
        // 表示モードと編集モードのトグル
        label.Edit = !label.Edit;
    }
    
}
