namespace Message
{
    /// <summary>
    /// Texts of the localized screens, looked up by MessageManager.GetLocallizeMessage from the
    /// message data (Resources/Message/Localize_msg) by member name.
    /// </summary>
    public enum Localize_msg
    {
        /// <summary>
        /// Each member name must match a key in the message data, because the lookup goes by name.
        /// A rename here needs the same rename there, or the text is not found.
        /// </summary>
        GROWTH_FOUNDATION_BUY,
        GROWTH_FOUNDATION_BUY_SUCCESS,
        SDK_ACCOUNT_SWITCH,
        TITLE_RIGHT,
        TUTO_FIRST_TALK_MOVIE_MOVE,
        TUTO_FIRST_TALK_MOVIE_SKILL,
        UI_FriendListItem_BP,
        UI_FriendListItem_Date,
        UI_InputSerial_NotFound,
        UI_InputSerial_Title,
        UI_InputUserName_Max,
        UI_InputUserName_Name,
        UI_LOGIN_STAMP,
        UI_LOGIN_STAMP_GET,
        UI_LOGIN_STAMP_GET2,
        UI_LOGIN_STAMP_TITLE,
        UI_OtherItemTab,
        UI_PresentListItem_Get,
        UI_Purchase,
        UI_QuestListTalkItem_Campaign,
        UI_QuestListTalkItem_MainMission,
        UI_QuestListTalkItem_Stamina,
        UI_UnitCoopList,
        UI_UnitEditList_Cost,
        UI_UnitEditList_PARTY,
        UI_UnitEditList_SP,
        UI_UnitEditList_TEAM,
    }
}
