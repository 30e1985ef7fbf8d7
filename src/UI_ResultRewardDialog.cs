/*
 * Gathers quest result rewards into a flat list of row data, then shows them four at a time as
 * rows that slide in from the right. IE_OpenImpl collects entries in a fixed order: sub-mission
 * clears, the all-missions bonus, quest, area and first matching. Building rewards must wait for a
 * coroutine that loads the town master. If nothing was collected, the close handler gets false and
 * nothing is shown. OpenAnimation builds the next page while the previous page slides out, and OK
 * pages forward until the data runs out, then closes. On the last page, retry buttons can replace
 * OK, and Close tells the handler whether retry was chosen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/* 報酬ダイアログ */
public class UI_ResultRewardDialog : MonoBehaviour
{
    /// <summary>
    /// One row's icon and message; all rows from one reward source share the same message.
    /// </summary>
    public class ListItemData
    {
        public UI_PresentIcon.IconInfo iconInfo = new UI_PresentIcon.IconInfo();
        public string message = string.Empty;
    }

    /* インスペクタ設定項目 */
    [SerializeField] UISprite m_SpriteBG;
    [SerializeField] UIButton m_ButtonOK;
    [SerializeField] UIButton m_ButtonOKRetry;
    [SerializeField] UIButton m_ButtonRetry;
    [SerializeField] GameObject m_ButtonObject;

    /// <summary>
    /// Rows per page; OpenAnimation stops creating rows at this count.
    /// </summary>
    private int m_ListItemMax = 4;
    /// <summary>
    /// Index of the first row data not yet shown; it decides whether OK pages forward or closes,
    /// and whether the last page gets retry buttons.
    /// </summary>
    private int m_CurrentListItemIndex;
    /// <summary>
    /// Rows now on screen; each page replaces this list so the old rows can still be slid out.
    /// </summary>
    private List<UI_ResultRewardListItem> m_RewardListItemList = new List<UI_ResultRewardListItem>();
    private List<ListItemData> m_ListItemDataList = new List<ListItemData>();
    /// <summary>
    /// Close nulls this before invoking it, so repeated Close calls do not repeat the call; the
    /// empty-reward path in IE_OpenImpl invokes it without clearing.
    /// </summary>
    public Action<bool> m_CloseHandle;

    public UIButton ButtonOK { get { return m_ButtonOK; } }
    private void Awake()
    {
    }
    //リザルト待ち
    public void Open(QuestCompleteModel.ResultReward rewards, System.Action onOpenStart, Action<bool> onClose)
    {
        // The object is activated first because Unity cannot start a coroutine on an inactive
        // GameObject.
        gameObject.SetActive(true);
        StartCoroutine(IE_OpenImpl(rewards, onOpenStart, onClose));
    }

    //リザルト待ち
    private IEnumerator IE_OpenImpl(QuestCompleteModel.ResultReward rewards, System.Action onOpenStart, Action<bool> onClose)
    {
        // 　Action
        m_CloseHandle = onClose;

        // 　リストアイテムデータのクリア
        m_ListItemDataList.Clear();
        m_RewardListItemList.Clear();
        // Resets paging so a reused dialog starts again at its first row.
        m_CurrentListItemIndex = 0;
        // All buttons stay hidden until the first page slides in; SlideInItems then chooses which
        // ones to show.
        m_ButtonObject.SetActive(false);

        // DialogOpen
        m_ButtonOK.gameObject.SetActive(false);
        m_ButtonOKRetry.gameObject.SetActive(false);
        m_ButtonRetry.gameObject.SetActive(false);

        /* サブミッションの報酬 */
        if (rewards.subMissionRewards.IsValid && rewards.subMissionRewards.IsSubMissionClear)
        {
            string message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.REWARD_MISSION);
            // Only the three sub-mission slots; idx4, the all-missions bonus, is handled
            // separately below.
            QuestCompleteModel.SubMissionReward.ClearIds.Info[] rewardInfos =
            {
                rewards.subMissionRewards.clearIds.idx1,
                rewards.subMissionRewards.clearIds.idx2,
                rewards.subMissionRewards.clearIds.idx3,
            };

            // Rewards with the same type and id are listed once. Example: if idx1 and idx3 give
            // the same item id, only one row appears; invalid or already-complete slots are never
            // recorded, so they cannot block a later match.
            var prevRewardInfos = new List<QuestCompleteModel.SubMissionReward.ClearIds.Info>();
            foreach (var rewardInfo in rewardInfos)
            {
                if (!rewardInfo.IsValid)
                    continue;

                // 前に達成済みだったらスキップ
                if (rewardInfo.beforeStatus == (uint)SubMissionListModel.ClearStatus.Complete)
                    continue;

                // 同じのが無いかチェック
                bool found = false;
                foreach (var prevRewardInfo in prevRewardInfos)
                {
                    if (prevRewardInfo.rewardType != rewardInfo.rewardType)
                        continue;
                    if (prevRewardInfo.rewardId != rewardInfo.rewardId)
                        continue;
                    found = true;
                    break;
                }
                if (found)
                    continue;

                prevRewardInfos.Add(rewardInfo);

                // Each add is awaited so the rows keep the source order, even though building
                // rewards yield while loading.
                yield return StartCoroutine(addListItemData(rewardInfo, message));
            }
        }

        /* おまけミッションの報酬 */
        if (rewards.subMissionRewards.IsValid && rewards.subMissionRewards.IsSubMissionComplete)
        {
            string message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.REWARD_ALL_MISSION);
            // The all-missions bonus adds exactly one row from idx4 and uses the same type
            // dispatch as the slots above.
            yield return StartCoroutine(addListItemData(rewards.subMissionRewards.clearIds.idx4, message));
        }

        /* クエスト（こだわり戦闘）の報酬 */
        if (rewards.questRewards.IsValid)
        {
            string message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.REWARD_FIRST_QUEST);
            yield return StartCoroutine(addListItemData(rewards.questRewards, message));
        }

        /* エリアの報酬 */
        if (rewards.areaRewards.IsValid)
        {
            string message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.REWARD_AREA);
            yield return StartCoroutine(addListItemData(rewards.areaRewards, message));
        }

        /* マッチング報酬 */
        if (rewards.firstMatchingRewards.IsValid)
        {
            string message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.REWARD_FIRST_MATCHING);
            yield return StartCoroutine(addListItemData(rewards.firstMatchingRewards, message));
        }

        /* 報酬が無ければリザルトの終了 */
        if (m_ListItemDataList.Count == 0)
        {
            if(m_CloseHandle != null)
                m_CloseHandle(false);
            yield break;
        }

        // onOpenStart runs only when something will be shown, just before the first page animates.
        if(onOpenStart != null)
            onOpenStart();

        // 　スライドインアニメーション
        StartCoroutine(OpenAnimation());
    }

    private IEnumerator addListItemData(QuestCompleteModel.SubMissionReward.ClearIds.Info rewardInfo, string message)
    {
        // Building rewards need the town master to get a model id, so they go through the loading
        // coroutine; every other type converts directly.
        if (rewardInfo.RewardType == QuestCompleteModel.RewardTypeIndex.Building)
        {
            yield return StartCoroutine(addOrnamentListItemData(rewardInfo.rewardId, message));
            yield break;
        }

        ListItemData data = new ListItemData();
        data.iconInfo = UI_PresentIcon.ToIconInfo(rewardInfo);
        data.message = message;
        m_ListItemDataList.Add(data);
    }

    /// <summary>
    /// Turns one reward source into one row per card, weapon, item, ornament and gift box, plus one
    /// row each for money and crystals when above zero, all with the same message. Example: 2 cards
    /// and 100 gold give 3 rows.
    /// </summary>
    private IEnumerator addListItemData(QuestCompleteModel.RewardInfo rewardInfo, string message)
    {
        /* カードの報酬 */
        foreach (CardModel.Param getCard in rewardInfo.getCards)
        {
            ListItemData data = new ListItemData();
            data.iconInfo = UI_PresentIcon.ToIconInfo(getCard);
            data.message = message;
            m_ListItemDataList.Add(data);
        }
        /* 武器の報酬 */
        foreach (WeaponModel.Param getWeapon in rewardInfo.getWeapons)
        {
            ListItemData data = new ListItemData();
            data.iconInfo = UI_PresentIcon.ToIconInfo(getWeapon);
            data.message = message;
            m_ListItemDataList.Add(data);
        }
        /* アイテムの報酬 */
        foreach (ItemModel.Param getItem in rewardInfo.getItems)
        {
            ListItemData data = new ListItemData();
            data.iconInfo = UI_PresentIcon.ToIconInfo(getItem);
            data.message = message;
            m_ListItemDataList.Add(data);
        }
        /* 置物の報酬 */
        foreach (BuildingModel.Param getOrnament in rewardInfo.getOrnaments)
        {
            // Ornaments wait for the master to load, which keeps their rows between the items and
            // the money row.
            yield return StartCoroutine(addOrnamentListItemData(getOrnament.bId, message));
        }
        /* 所持金とクリスタルの表示 */
        if (rewardInfo.getMoney > 0)
        {
            ListItemData data = new ListItemData();
            data.iconInfo = UI_PresentIcon.CreateGoldIconInfo();
            data.message = message;
            m_ListItemDataList.Add(data);
        }
        if (rewardInfo.getCrystal > 0)
        {
            ListItemData data = new ListItemData();
            data.iconInfo = UI_PresentIcon.CreateCrystalIconInfo();
            data.message = message;
            m_ListItemDataList.Add(data);
        }
        /* パッケージの中身 */
        foreach (PackageModel.Param getPackage in rewardInfo.getGiftBoxes)
        {
            ListItemData data = new ListItemData();
            data.iconInfo = UI_PresentIcon.ToIconInfo(getPackage);
            data.message = message;
            m_ListItemDataList.Add(data);
        }
    }

    /// <summary>
    /// Loads the town master, finds the building with this bId and its level 1 entry, and uses that
    /// entry's model at index 0 as the icon's id string.
    /// </summary>
    private IEnumerator addOrnamentListItemData(int bId, string message)
    {
        //なにかマスタをロード
        yield return StartCoroutine(Singleton<GlobalDataManager>.I.LoadTownMasterImpl());

        var buildingMaster = Singleton<GlobalDataManager>.I.townMaster
            .cityBuildingMasterArr.Find(o =>
            {
                return o.bId == bId;
            });
        var buildingInfo = buildingMaster.cityBuildlingLevelMasterArr.Find(o =>
        {
            return o.bLevel == 1;
        }
        );

        UI_PresentIcon.IconInfo iconInfo = UI_PresentIcon.CreateBuildingIconInfo();
        iconInfo.idString = buildingInfo.GetModelId(0);

        ListItemData data = new ListItemData();
        data.iconInfo = iconInfo;
        data.message = message;
        m_ListItemDataList.Add(data);
    }
    // 　ダイアログを開いた直後の下から差し込みアニメーション
    private IEnumerator OpenAnimation()
    {
        // Builds up to m_ListItemMax rows starting at m_CurrentListItemIndex. Example: with 6
        // rows, the first call shows 0-3 and moves the index to 4; the next call shows 4-5 and
        // slides the first four out.
        var count = 0;
        var oldItemList = m_RewardListItemList;
        m_RewardListItemList = new List<UI_ResultRewardListItem>();
        while (m_CurrentListItemIndex < m_ListItemDataList.Count && count < m_ListItemMax)
        {
            ListItemData listItemData = m_ListItemDataList[m_CurrentListItemIndex];

            GameObject itemObject = Instantiate(Resources.Load("UI/Prefabs/UI_ResultRewardListItem")) as GameObject;
            itemObject.transform.parent = transform;
            // New rows start off to the right; SlideInItems later places them vertically and
            // tweens them in from the side.
            itemObject.transform.localPosition = Vector3.right * 860.0f;
            itemObject.transform.localScale = Vector3.one;
            UI_ResultRewardListItem item = itemObject.GetComponent<UI_ResultRewardListItem>();
            item.SetItem(listItemData);
            m_RewardListItemList.Add(item);

            m_CurrentListItemIndex++;
            ++count;
        }

        m_ButtonOK.collider.enabled = m_ButtonOK.isEnabled = false;
        m_ButtonOKRetry.collider.enabled = m_ButtonOKRetry.isEnabled = false;
        m_ButtonRetry.collider.enabled = m_ButtonRetry.isEnabled = false;
        // The slide-out is not awaited, so old rows leave during the wait below; the 0.5 s wait is
        // skipped on the first page, which has no old rows.
        StartCoroutine(SlideOutItems(oldItemList, false));
        yield return new WaitForSeconds(oldItemList.Count <= 0 ? 0.0f : 0.5f);
        // The button pop-in plays only on the first page; later pages keep the button object that
        // is already shown.
        yield return StartCoroutine(SlideInItems(m_RewardListItemList, oldItemList.Count == 0));
    }

    private IEnumerator SlideInItems(List<UI_ResultRewardListItem> items, bool buttonAnim = true, Action onComplete = null)
    {
        m_ButtonOK.collider.enabled = m_ButtonOK.isEnabled = false;
        m_ButtonOKRetry.collider.enabled = m_ButtonOKRetry.isEnabled = false;
        m_ButtonRetry.collider.enabled = m_ButtonRetry.isEnabled = false;
        // Rows are 190 apart and the top row sits at 285 (1.5 margins), so four rows land at 285,
        // 95, -95 and -285, centered on the dialog.
        Vector3 listItemYMargin = Vector3.up * 190.0f;
        Vector3 listItemYTop = listItemYMargin * 3 * 0.5f;
        float moveTime = 0.25f;
        float delayTime = 0.125f;

        int i = 0;
        int count = 0;

        // Each tween's oncomplete lowers count; the wait loop below re-enables the buttons only
        // after every row has arrived.
        Action action = () =>
        {
            count--;
        };

        foreach (UI_ResultRewardListItem item in items)
        {
            item.transform.localPosition = listItemYTop - listItemYMargin * i;
            Vector3 pos = item.transform.localPosition + Vector3.right * 860.0f;

            // MoveFrom starts each row 860 to the right of its slot and moves it in, with each row
            // 0.125 s later than the one before.
            iTween.MoveFrom(item.gameObject, iTween.Hash(
                "position", pos,
                "time", moveTime,
                "delay", delayTime * i,
                "islocal", true,
                "easetype", iTween.EaseType.easeInBack,
                "oncomplete", action
            ));
            ++i;
            ++count;
        }
        // Retry buttons appear only on the last page, and only when an InGameManager exists and
        // allows a quest retry.
        if (m_CurrentListItemIndex >= m_ListItemDataList.Count && Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.IsValidQuestRetry())
        {
            m_ButtonOK.gameObject.SetActive(false);
            m_ButtonOKRetry.gameObject.SetActive(true);
            m_ButtonRetry.gameObject.SetActive(true);
        }
        else
        {
            m_ButtonOK.gameObject.SetActive(true);
            m_ButtonOKRetry.gameObject.SetActive(false);
            m_ButtonRetry.gameObject.SetActive(false);
        }
        if (buttonAnim)
        {
            m_ButtonObject.SetActive(true);
            // The button goes 150 below the last row; with 4 rows that is -285 - 150 = -435.
            m_ButtonObject.transform.localPosition = listItemYTop - listItemYMargin * (i - 1) - Vector3.up * 150.0f;
            iTween.ScaleFrom(m_ButtonObject.gameObject, iTween.Hash(
              "scale", Vector3.zero,
              "time", 0.25f,
              "delay", delayTime * i,
              "islocal", true,
              "easetype", iTween.EaseType.easeInSine
          ));
        }

        // With an empty list, count is already 0, so the buttons are re-enabled at once.
        while (count > 0)
        {
            yield return new WaitForEndOfFrame();
        }
        m_ButtonOK.collider.enabled = m_ButtonOK.isEnabled = true;
        m_ButtonOKRetry.collider.enabled = m_ButtonOKRetry.isEnabled = true;
        m_ButtonRetry.collider.enabled = m_ButtonRetry.isEnabled = true;

        // The jingle plays once per page, after the rows have landed.
        Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Result_itemget, false);

        if (onComplete!=null)
            onComplete();
    }

    private IEnumerator SlideOutItems(List<UI_ResultRewardListItem> items, bool buttonAnim = true, Action onComplete = null)
    {
        int i = 0;
        int count = 0;
        float moveTime = 0.25f;
        float delayTime = 0.125f;
        Action action = () =>
        {
            count--;
        };
        foreach (UI_ResultRewardListItem item in items)
        {
            // Each row moves 860 to the left of wherever it currently is, again staggered by 0.125
            // s per row.
            Vector3 pos = item.transform.localPosition + Vector3.left * 860.0f;
            iTween.MoveTo(item.gameObject, iTween.Hash(
                "position", pos,
                "time", moveTime,
                "delay", delayTime * i,
                "islocal", true,
                "easetype", iTween.EaseType.easeInBack,
                "oncomplete", action
            ));
            ++i;
            ++count;
        }
        // Close uses the default true, so the button object shrinks away after the rows;
        // OpenAnimation passes false so the button stays between pages.
        if (buttonAnim)
        {
            m_ButtonObject.SetActive(true);
            iTween.ScaleTo(m_ButtonObject.gameObject, iTween.Hash(
              "scale", Vector3.zero,
              "time", 0.25f,
              "delay", delayTime * i,
              "islocal", true,
              "easetype", iTween.EaseType.easeInSine
          ));
        }

        while (count > 0)
        {
            yield return new WaitForEndOfFrame();
        }

        if (onComplete != null)
            onComplete();
    }

    public void Close(bool isRetry)
    {
        // The buttons are disabled first so no further presses arrive during the slide-out.
        m_ButtonOK.collider.enabled = m_ButtonOK.isEnabled = false;
        m_ButtonOKRetry.collider.enabled = m_ButtonOKRetry.isEnabled = false;
        m_ButtonRetry.collider.enabled = m_ButtonRetry.isEnabled = false;

        // The slide-out is started but not awaited, so the handler below runs in the same frame.
        StartCoroutine(SlideOutItems(m_RewardListItemList));
        // Swapped out so the rows now sliding away are no longer tracked as on screen.
        m_RewardListItemList = new List<UI_ResultRewardListItem>();
        if (m_CloseHandle != null)
        {
            // The handler is copied and cleared before the call, so a handler that calls Close
            // again does not run twice.
            var a = m_CloseHandle;
            m_CloseHandle = null;
            a(isRetry);
        }
    }

    /* ボタンハンドラ */
    public void OnButton(GameObject buttonObj)
    {
        switch (buttonObj.name)
        {
            case "Button OK":
            case "ButtonOKRetry":
                // OK and OKRetry share this logic: if rows remain, show the next page; otherwise
                // close without retry.
                if (m_CurrentListItemIndex < m_ListItemDataList.Count)
                {

                    StartCoroutine(OpenAnimation());
                }
                else
                {
                    /* 閉じる */
                    Close(false);
                }
                break;
            case "ButtonRetry":
                // Retry asks for confirmation first; only Yes closes with retry, and any other
                // answer leaves the dialog and its buttons as they are.
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.RESULT_RETRY_CONFIRM), result =>
				{
					if(result == Dialog.Result.Yes) {
					    Close(true);
					}
				}, false);

                break;
            default:
                /* NOP */
                break;
        }
    }
}
