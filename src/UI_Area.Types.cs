public partial class UI_Area : UIController
{
    enum Difficult
    {
        /// <summary>ノーマル</summary>
        Normal = 0,
        /// <summary>ハード</summary>
        Hard,

    }
    public enum Place
    {
        Map,
        EventSelect,
        Location,
        Friend,
        Deck,
        Coop,
        SearchNum,
        PVP_Challenge_List,
        DeckEdit,
        Holizon,
        // The names the task and VIP screens use: the quest list of a location, and the main map.
        QuestSelect = Location,
        Main = Map,
    };

    /// <summary>
    /// Shared by every step of one talk-event sequence: no is the index of the talk to show next,
    /// and onComplete is passed on unchanged to each following step.
    /// </summary>
    private sealed class TalkEventState
    {
        public int no;
        public System.Action onComplete;
        public UI_Area area;
    }
    private sealed class TalkEventStep
    {
        public string talkEventName;
        public UI_Area.TalkEventState state;
        public UI_Area area;

        /// <summary>
        /// Records the talk as seen in the save data, then increments state.no before the call so
        /// ShowAreaTalkEvent gets the next index; e.g. no 2 becomes 3 and 3 is passed.
        /// </summary>
        public void ShowNext()
        {
                Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetLocationTalk(talkEventName);
                area.ShowAreaTalkEvent((state.no = state.no + 1), state.onComplete);
        }
    }

    private sealed partial class MessageDialogContext
    {
        internal string message;

        /// <summary>
        /// The item argument is not read; every call opens an OK dialog showing the stored message.
        /// </summary>
        internal void OpenMessageDialog(UI_QuestListItem item)
        {
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message, null, false);
        }
    }
}
