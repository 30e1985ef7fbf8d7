/*
 * Drives a point-event area screen and the four-player co-op room panel nested inside it. Before
 * the screen opens, the event quest list is fetched from the server, with a retry dialog on
 * errors. The shared global event then supplies the first location and the location's quest list.
 * Button presses are routed through a lazily built name-to-index table. Those handlers open weapon
 * or character picker overlays; on close, the server is updated, room info is refreshed, and the
 * party slot views are rebuilt. ChangePlace runs the animated move into the location view, and it
 * ignores all requests until opening has finished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UI_PointEvent : UI_Area
{
    /// <summary>
    /// Co-op room panel for four-player point events. Adds a 30-second cooldown on sending the room
    /// to the guild chat, disables owner-only controls for guests, and opens the equip or character
    /// overlays through the owning UI_PointEvent.
    /// </summary>
    [Serializable]
    public class CoopInfo4P : CoopInfo
    {
        [SerializeField]
        protected UILabel locationTitleLabel;

        [SerializeField]
        protected UILabel leftTimeLabel;

        [SerializeField]
        protected UISprite shadeSprite;

        [SerializeField]
        protected UIButton openRoomButton;

        [SerializeField]
        protected UIButton equipChangeButton;

        /// <summary>
        /// Cooldown in seconds between guild-chat room announcements, measured from sendTime.
        /// </summary>
        private static int INTERVAL = 30;

        /// <summary>
        /// Time of the last successful guild send. Until a send happens it holds DateTime.MinValue,
        /// so the elapsed time is huge and the open button stays enabled.
        /// </summary>
        private DateTime sendTime;

        /// <summary>
        /// Not called by Unity directly; UI_PointEvent.Update forwards to it every frame. The
        /// method recomputes the countdown each frame.
        /// </summary>
        public void Update()
        {
            TimeSpan timeSpan = DateTime.Now - sendTime;
            // Example: a send 12.4 seconds ago gives TotalSeconds 12.4, truncated to 12, so the
            // label shows 18 followed by the localized seconds suffix and the button stays locked.
            if (timeSpan.TotalSeconds < INTERVAL)
            {
                leftTimeLabel.text = INTERVAL - (int)timeSpan.TotalSeconds + Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TIME_SECOND);
                ToggleOpenButton(false);
            }
            else
            {
                ToggleOpenButton(true);
            }
        }

        public override void Close()
        {
            base.Close();
            // Resetting to MinValue ends any running cooldown, so reopening the panel starts with
            // the button available.
            sendTime = DateTime.MinValue;
            ToggleOpenButton(true);
        }

        /// <summary>
        /// Shows the countdown label and shade while the button is locked and hides them when it is
        /// open. For a guest, the shade is forced back on afterwards whatever the value of open, so
        /// guests always see the shade.
        /// </summary>
        private void ToggleOpenButton(bool open)
        {
            leftTimeLabel.gameObject.SetActive(!open);
            shadeSprite.gameObject.SetActive(!open);
            openRoomButton.collider.enabled = open;
            if (!Singleton<CoopManager>.I.IsRoomOwner())
            {
                shadeSprite.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Records only the location name, back button and OK button positions as their defaults.
        /// The base implementation is not called here.
        /// </summary>
        public override void SetupDefaultPos()
        {
            m_LocationNamePos = m_LocationName.transform.localPosition;
            m_BtnBackPos = m_BtnBack.transform.localPosition;
            m_BtnOkPos = m_BtnOk.transform.localPosition;
        }

        /// <summary>
        /// Left empty, so no quest info is shown by this panel.
        /// </summary>
        public override void ShowQuestInfo()
        {
        }

        /// <summary>
        /// The questCode argument is not used; the title always comes from the current quest in
        /// GlobalDataManager.
        /// </summary>
        public override void SetQuestInfo(string questCode)
        {
            QuestModel.Param currentQuest = Singleton<GlobalDataManager>.I.m_CurrentQuest;
            locationTitleLabel.text = currentQuest.name;
        }

        /// <summary>
        /// Opens the character picker over the room. Room refreshing is paused and the shared
        /// player camera is moved to position1 while the picker is open. When the picker closes,
        /// refreshing resumes, the camera is hidden, and every party slot is rebuilt from
        /// CoopManager.
        /// </summary>
        public void ChangeChara()
        {
            UI_PointEvent pointEvent = (UI_PointEvent)Owner;
            StopRefreshRoomInfo();
            pointEvent.playerCamera.transform.localPosition = pointEvent.position1;
            pointEvent.playerCamera.SetActive(true);
            pointEvent.OnButtonCharaChange(delegate
            {
                StartRefreshRoomInfo();
                pointEvent.playerCamera.SetActive(false);
                // Slot i of partySlotObjects is paired with SlotList[i], so SlotList must have at
                // least as many entries as there are slot objects.
                for (int i = 0; i < partySlotObjects.Length; i++)
                {
                    UI_PortalPlayer portalPlayer = partySlotObjects[i];
                    CoopManager.SlotInfo slotInfo = Singleton<CoopManager>.I.SlotList[i];
                    CoopManager.ClientInfo clientInfo = slotInfo.clientInfo;
                    portalPlayer.Setup(portalPlayer.StyleType, clientInfo);
                    if (slotInfo.lobbyPlayer != null)
                    {
                        slotInfo.lobbyPlayer.PlayMotionIdle();
                    }
                }
            });
        }

        /// <summary>
        /// Same flow as ChangeChara, but it opens the weapon picker and places the camera at
        /// position2. The slot views are rebuilt the same way afterwards.
        /// </summary>
        public void ChangeEquip()
        {
            UI_PointEvent pointEvent = (UI_PointEvent)Owner;
            StopRefreshRoomInfo();
            pointEvent.playerCamera.transform.localPosition = pointEvent.position2;
            pointEvent.playerCamera.SetActive(true);
            pointEvent.OnButtonEquip(delegate
            {
                StartRefreshRoomInfo();
                pointEvent.playerCamera.SetActive(false);
                for (int i = 0; i < partySlotObjects.Length; i++)
                {
                    UI_PortalPlayer portalPlayer = partySlotObjects[i];
                    CoopManager.SlotInfo slotInfo = Singleton<CoopManager>.I.SlotList[i];
                    CoopManager.ClientInfo clientInfo = slotInfo.clientInfo;
                    portalPlayer.Setup(portalPlayer.StyleType, clientInfo);
                    if (slotInfo.lobbyPlayer != null)
                    {
                        slotInfo.lobbyPlayer.PlayMotionIdle();
                    }
                }
            });
        }

        /// <summary>
        /// Posts a portal message naming the current quest, location, game type and party number to
        /// the guild room. Nothing is sent while chat is totally off, while portal chat is off, or
        /// while GameCommunication is not valid.
        /// </summary>
        public void SendMessageToGuild()
        {
            if (Singleton<GameCommunication>.IsValid() && !Singleton<GameCommunication>.I.IsChatTotalOff() && !Singleton<GameCommunication>.I.IsPortalChatOff())
            {
                Singleton<GameCommunication>.I.CheckAndReconnect();
                QuestModel.Param currentQuest = Singleton<GlobalDataManager>.I.m_CurrentQuest;
                LocationModel.Param currentLocation = Singleton<GlobalDataManager>.I.m_CurrentLocation;
                IMMessagePortal iMMessagePortal = IMMessageFactory.createMessage<IMMessagePortal>();
                iMMessagePortal.content.gameType = (int)Singleton<CoopManager>.I.gameType;
                iMMessagePortal.content.partyNumber = Singleton<CoopManager>.I.RoomInfo.userLobby.partyNumber;
                iMMessagePortal.content.questId = currentQuest.questId;
                iMMessagePortal.content.questName = currentQuest.name;
                iMMessagePortal.content.locationId = currentLocation.locationId;
                iMMessagePortal.content.locationName = currentLocation.name;
                Singleton<GameCommunication>.I.PushAutoReconnectMessage(Singleton<GameCommunication>.I.GetGuildRoomID(), iMMessagePortal, 3);
                // Set only after the push, so the cooldown in Update starts only when a message
                // was actually queued.
                sendTime = DateTime.Now;
            }
        }

        /// <summary>
        /// After the base refresh, a guest gets the open-room button fully disabled. The equip
        /// button stays usable only while the guest's status is not READY.
        /// </summary>
        protected override void UpdateUIInfo()
        {
            base.UpdateUIInfo();
            if (!Singleton<CoopManager>.I.IsRoomOwner())
            {
                CoopManager.ClientInfo localClientInfo = Singleton<CoopManager>.I.GetLocalClientInfo();
                openRoomButton.collider.enabled = false;
                openRoomButton.isEnabled = false;
                equipChangeButton.collider.enabled = localClientInfo.status != CoopManager.ClientStatus.READY;
                equipChangeButton.isEnabled = localClientInfo.status != CoopManager.ClientStatus.READY;
                shadeSprite.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Starts a fresh room: CoopManager state is cleared, and the game type is set to Point4p
        /// before the room is created for the current quest id. The frontal collider and wait
        /// dialog stay up until the create callback runs, which then passes the result to
        /// onComplete.
        /// </summary>
        public override void CreateRoom(Action<bool> onComplete)
        {
            Singleton<CoopManager>.I.Clear();
            Singleton<CoopManager>.I.gameType = CoopManager.GameType.Point4p;
            int questCode = Singleton<GlobalDataManager>.I.m_CurrentQuest.questId;
            Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
            UI_WaitStatusDialog.OpenWaitStatusDialog(UI_WaitStatusDialog.WaitStatus.CREATE_PARTY);
            Singleton<CoopManager>.I.CreateRoom(questCode, delegate(bool ret)
            {
                UI_WaitStatusDialog.CloseWaitStatusDialog();
                Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                onComplete(ret);
            }, false);
        }

        /// <summary>
        /// Any weapon or character overlay is closed first, so none stays open over whatever the
        /// base confirm does next.
        /// </summary>
        protected override void OnConfirm()
        {
            ((UI_PointEvent)Owner).ForceCloseOverlayWindow();
            base.OnConfirm();
        }
    }

    /// <summary>
    /// This panel instance is also exposed to UI_Area as m_CoopInfo in Awake, so base and subclass
    /// code work on one object.
    /// </summary>
    public CoopInfo4P m_CoopInfo4P = new CoopInfo4P();

    /// <summary>
    /// Gate for ChangePlace. While false, every place change is dropped; Open_Impl turns it on only
    /// after loading and the base open have finished.
    /// </summary>
    private bool isBeginChange;

    /// <summary>
    /// Live character picker overlay. It is non-null only while open, and is destroyed on close or
    /// in OnDestroy.
    /// </summary>
    protected GameObject charaSelectObject;

    /// <summary>
    /// Live weapon picker overlay, with the same lifetime rules as charaSelectObject.
    /// </summary>
    protected GameObject weaponEditObject;

    [SerializeField]
    protected GameObject playerCamera;

    [SerializeField]
    private Transform m_BackToPointRank;

    /// <summary>
    /// Quest-times panel above the quest list. It is created on the first ShowQuestTimes call and
    /// reused afterwards.
    /// </summary>
    protected UI_PointQuestTimes pointQuestTimes;

    /// <summary>
    /// Static, so it is built once on the first OnButton call and shared by every instance.
    /// </summary>
    private static Dictionary<string, int> buttonIndexTable;

    /// <summary>
    /// Local position of playerCamera while the character picker is open; position2 is used for the
    /// weapon picker.
    /// </summary>
    private Vector3 position1 = new Vector3(50f, 20f, 30f);

    private Vector3 position2 = new Vector3(1550f, 565f, -65f);

    public override void Awake()
    {
        // Must come before base.Awake so the base class already sees the four-player panel when it
        // initializes.
        m_CoopInfo = m_CoopInfo4P;
        base.Awake();
    }

    /// <summary>
    /// Hides the base Update rather than overriding it. Per-frame work here is only the cooldown
    /// check of the co-op panel.
    /// </summary>
    public new void Update()
    {
        m_CoopInfo4P.Update();
    }

    /// <summary>
    /// Overlays may still be alive if the screen is destroyed while a picker is open, so both are
    /// destroyed here.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (null != weaponEditObject)
        {
            UnityEngine.Object.Destroy(weaponEditObject);
            weaponEditObject = null;
        }
        if (null != charaSelectObject)
        {
            UnityEngine.Object.Destroy(charaSelectObject);
            charaSelectObject = null;
        }
    }

    /// <summary>
    /// The map buttons, character adjust and horizon view are hidden while loading. The quest list
    /// must arrive before the base open runs. Only then is isBeginChange turned on and the first
    /// event location chosen.
    /// </summary>
    public override IEnumerator Open_Impl(Action<bool> onComplete)
    {
        isBeginChange = false;
        m_MapInfo.m_Buttons.SetActive(false);
        m_MapInfo.m_CharacterAdjust.SetActive(false);
        m_MapInfo.m_Holizon.gameObject.SetActive(false);
        yield return StartCoroutine(RequestPointEventQuestList());
        yield return StartCoroutine(base.Open_Impl(onComplete));
        isBeginChange = true;
        // Always takes the first location of the current event. This relies on the request below
        // having filled m_CurrentEvent, or on an earlier value.
        Singleton<GlobalDataManager>.I.m_CurrentLocation = Singleton<GlobalDataManager>.I.m_CurrentEvent.events[0];
        // A direct join goes straight to the co-op room; otherwise the location view opens and the
        // back-to-rank button slides in.
        ChangePlace((!Singleton<CoopManager>.I.IsDirectJion) ? UI_Area.Place.Location : UI_Area.Place.Coop);
        if (!Singleton<CoopManager>.I.IsDirectJion)
        {
            AnimateBtnForWard();
        }
        m_Sweep.gameObject.SetActive(false);
    }

    /// <summary>
    /// The quest list is fetched before the screen opens. On an error, Yes requests it again and
    /// waits for that result, and No goes to the Fatal scene.
    /// </summary>
    private IEnumerator RequestPointEventQuestList()
    {
        QuestPointEventList ret = null;
        yield return StartCoroutine(Singleton<NetworkManager>.I.RequestCoroutine(QuestPointEventList.URL, delegate(QuestPointEventList r)
        {
            ret = r;
        }, string.Empty, 0, false));
        // Errors are checked before result is read. On an error the whole request is repeated
        // recursively, and the method returns only after a later attempt finishes.
        App.Network.Error err = ret.Error;
        if (err != App.Network.Error.None)
        {
            bool retry = false;
            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, delegate(Dialog.Result sel)
            {
                if (sel == Dialog.Result.Yes)
                {
                    retry = true;
                }
                else
                {
                    Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                    SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                }
            });
            // Polls one frame at a time until Yes is chosen. After No, retry stays false, and the
            // loop keeps yielding while the scene changes to Fatal.
            while (!retry)
            {
                yield return null;
            }
            yield return StartCoroutine(RequestPointEventQuestList());
            yield break;
        }
        // An empty event list leaves the previous m_CurrentEvent in place instead of overwriting
        // it.
        if (ret.result.events.Count > 0)
        {
            Singleton<GlobalDataManager>.I.m_CurrentEvent = ret.result;
        }
    }

    /// <summary>
    /// Closes whichever picker overlays are open, passing false to each list's Close.
    /// </summary>
    public void ForceCloseOverlayWindow()
    {
        if (weaponEditObject != null)
        {
            UI_WeaponEditList weaponEditList = weaponEditObject.GetComponent<UI_WeaponEditList>();
            weaponEditList.Close(false);
        }
        if (charaSelectObject != null)
        {
            UI_UnitCoopList unitCoopList = charaSelectObject.GetComponent<UI_UnitCoopList>();
            unitCoopList.Close(false);
        }
    }

    /// <summary>
    /// Maps the pressed object's name to an index and dispatches on it. A null name, or a name not
    /// in the table, falls through to the base handler.
    /// </summary>
    public override void OnButton(GameObject buttonObj)
    {
        bool applied = false;
        string name = buttonObj.name;
        if (name != null)
        {
            Dictionary<string, int> dictionary;
            if (buttonIndexTable == null)
            {
                dictionary = new Dictionary<string, int>(7);
                dictionary.Add("Button (btn_back) EventSelect", 0);
                dictionary.Add("Button (btn_back) Location", 1);
                dictionary.Add("ButtonEquip", 2);
                dictionary.Add("ButtonChange", 3);
                dictionary.Add("ButtonOpenRoom", 4);
                dictionary.Add("Button (btn_coop_no)", 5);
                dictionary.Add("Button (Point Rank) Location", 6);
                buttonIndexTable = dictionary;
            }
            int buttonIndex;
            if (buttonIndexTable.TryGetValue(name, out buttonIndex))
            {
                switch (buttonIndex)
                {
                    default:
                        {
                            base.OnButton(buttonObj);
                            break;
                        }
                    case 0:
                        // Leaves for the guild scene and slides the back-to-rank button out.
                        SceneManager.ChangeOutGame(OutGameManager.Scene.Guild);
                        AnimateBtnBackWard();
                        break;
                    case 1:
                        ChangePlace(UI_Area.Place.EventSelect);
                        break;
                    case 2:
                        m_CoopInfo4P.ChangeEquip();
                        break;
                    case 3:
                        m_CoopInfo4P.ChangeChara();
                        break;
                    case 4:
                        m_CoopInfo4P.SendMessageToGuild();
                        break;
                    // Cancel only acts when the panel reports it applied. The owner then returns
                    // to the Friend place, while a guest reloads the PointEvent scene.
                    case 5:
                        m_CoopInfo4P.OnCancel(out applied);
                        if (applied)
                        {
                            if (Singleton<CoopManager>.I.IsRoomOwner())
                            {
                                ChangePlace(UI_Area.Place.Friend);
                            }
                            else
                            {
                                Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.PointEvent, true);
                            }
                        }
                        break;
                    case 6:
                        SceneManager.ChangeOutGame(OutGameManager.Scene.Point);
                        break;
                }
                return;
            }
        }
        base.OnButton(buttonObj);
    }

    /// <summary>
    /// Opens the weapon picker for the local player and does nothing when there is no local client
    /// info. On close, a changed weapon is saved to the server and the room info refreshed before
    /// onClose runs; an unchanged or cancelled pick runs onClose right away.
    /// </summary>
    public void OnButtonEquip(Action onClose)
    {
        CoopManager.ClientInfo localClientInfo = Singleton<CoopManager>.I.GetLocalClientInfo();
        if (localClientInfo == null)
        {
            return;
        }
        // The area is screened out here and screened back in on every non-fatal close path below.
        ScreenOut();
        bool isEnableWeaponSkill = Singleton<GlobalDataManager>.I.m_Player.IsEnableWeaponSkill;
        // The weapon-skill flag picks which of the two list prefabs is loaded.
        string path = (!isEnableWeaponSkill) ? "UI/Prefabs/UI_WeaponEditListEq" : "UI/Prefabs/UI_WeaponEditListEq_v2";
        weaponEditObject = (UnityEngine.Object.Instantiate(Resources.Load(path)) as GameObject);
        weaponEditObject.transform.parent = Singleton<UIManager>.I.UICamera.transform;
        weaponEditObject.transform.localScale = Vector3.one;
        weaponEditObject.transform.localPosition = Vector3.zero;
        UI_WeaponEditList cmp = weaponEditObject.GetComponent<UI_WeaponEditList>();
        cmp.mMode = UI_WeaponEditList.MODE.EQUIPMENT;
        // Only stock weapons of the same type as the local card are offered.
        List<WeaponModel.Param> list = Singleton<GlobalDataManager>.I.m_Player.stockWeapons.Where(delegate(WeaponModel.Param w)
        {
            return w.WeaponType == localClientInfo.card.WeaponType;
        }).ToList();
        WeaponModel.Param param = (from w in Singleton<GlobalDataManager>.I.m_Environment.defaultWeapons.weapons
            where w.WeaponType == localClientInfo.card.WeaponType
            select w).FirstOrDefault();
        // If the environment defines a default weapon of that type, it goes first in the list.
        // Example: three matching stock weapons plus one default give four entries with the
        // default at index 0.
        if (param != null)
        {
            list.Insert(0, param);
        }
        // Collects every unit from every deck whose uwId is not the string "0", and passes it to
        // the picker with the current unit.
        List<UnitModel.Param> equipments = new List<UnitModel.Param>();
        Singleton<GlobalDataManager>.I.m_Player.decks.ForEach(delegate(DeckModel.Param deck)
        {
            IEnumerable<UnitModel.Param> collection = from u in deck.units
                where u.uwId != "0"
                select u;
            equipments.AddRange(collection);
        });
        m_AreaBGCamera = (UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/AreaBGCamera")) as GameObject);
        m_AreaBGCamera.transform.localScale = Vector3.one;
        m_AreaBGCamera.transform.localPosition = Vector3.zero;
        cmp.Open(list, new Vector3(-0.1f, 0f, 9f), equipments, localClientInfo.UnitParam);
        cmp.m_OnClose = delegate(WeaponModel.Param weapon)
        {
            UnityEngine.Object.Destroy(weaponEditObject);
            weaponEditObject = null;
            bool weaponChanged = false;
            // A null weapon means the picker closed without a choice. It counts as unchanged, so
            // no request is sent.
            if (weapon != null)
            {
                weaponChanged = (localClientInfo.UnitParam.Weapon.UwId != weapon.UwId);
            }
            if (weaponChanged)
            {
                Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
                DeckUpdateEquipmentSendParam sendParam = new DeckUpdateEquipmentSendParam();
                // The request pairs the local equipment eid with the chosen weapon's uwId.
                sendParam.ueid = localClientInfo.equipment.eid;
                sendParam.uwid = weapon.uwId;
                RequestWeaponUpdate(sendParam, delegate
                {
                    Singleton<CoopManager>.I.UpdateRoomInfo(delegate(bool updateRet)
                    {
                        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                        if (updateRet)
                        {
                            ScreenIn();
                            onClose();
                            UnityEngine.Object.Destroy(weaponEditObject);
                            UnityEngine.Object.Destroy(m_AreaBGCamera);
                        }
                        else
                        {
                            // A failed room refresh after a successful weapon update ends in the
                            // Fatal scene instead of returning to the room.
                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                        }
                    });
                });
            }
            else
            {
                ScreenIn();
                onClose();
                UnityEngine.Object.Destroy(weaponEditObject);
                UnityEngine.Object.Destroy(m_AreaBGCamera);
            }
        };
    }

    /// <summary>
    /// Sends the equipment update. On an error, Yes resends the same parameters recursively and No
    /// goes to the Fatal scene. On success, the player's decks are replaced by the server's copy
    /// and rebuilt before onComplete runs.
    /// </summary>
    private void RequestWeaponUpdate(DeckUpdateEquipmentSendParam sendParam, Action onComplete)
    {
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
        Singleton<NetworkManager>.I.Request(DeckUpdateEquipmentModel.URL, sendParam, delegate(DeckUpdateEquipmentModel ret)
        {
            App.Network.Error error = ret.Error;
            if (error != App.Network.Error.None)
            {
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, delegate(Dialog.Result s)
                {
                    if (s == Dialog.Result.Yes)
                    {
                        RequestWeaponUpdate(sendParam, onComplete);
                    }
                    else
                    {
                        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                        SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                    }
                });
            }
            else
            {
                Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                Singleton<GlobalDataManager>.I.m_Player.decks = ret.result.decks;
                Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();
                if (onComplete != null)
                {
                    onComplete();
                }
            }
        }, string.Empty, 0);
    }

    /// <summary>
    /// Opens the character picker for the local player and does nothing when there is no local
    /// client info. A changed unit is sent through UpdateDeck and then UpdateRoomInfo, and a
    /// failure of either goes to the Fatal scene. An unchanged or cancelled pick closes straight
    /// away.
    /// </summary>
    public void OnButtonCharaChange(Action onClose)
    {
        CoopManager.ClientInfo localClientInfo = Singleton<CoopManager>.I.GetLocalClientInfo();
        if (localClientInfo == null)
        {
            return;
        }
        ScreenOut();
        charaSelectObject = (UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_UnitCoopList")) as GameObject);
        charaSelectObject.transform.parent = Singleton<UIManager>.I.UICamera.transform;
        charaSelectObject.transform.localScale = Vector3.one;
        charaSelectObject.transform.localPosition = Vector3.zero;
        m_AreaBGCamera = (UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/AreaBGCamera")) as GameObject);
        m_AreaBGCamera.transform.localScale = Vector3.one;
        m_AreaBGCamera.transform.localPosition = Vector3.zero;
        UI_UnitCoopList unitCoopList = charaSelectObject.GetComponent<UI_UnitCoopList>();
        unitCoopList.Open(localClientInfo.UnitParam, delegate(UnitModel.Param unit)
        {
            UnityEngine.Object.Destroy(charaSelectObject);
            charaSelectObject = null;
            bool unitChanged = false;
            if (unit != null)
            {
                // The change is detected by parsing the current equipment eid as an unsigned
                // number and comparing it with the chosen unit's UeId.
                unitChanged = (ulong.Parse(localClientInfo.equipment.eid) != unit.UeId);
            }
            if (unitChanged)
            {
                // The collider is raised separately for each of the two chained requests and
                // dropped when each callback returns.
                Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
                Singleton<CoopManager>.I.UpdateDeck(unit.UeId, delegate(bool deckRet)
                {
                    Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                    if (deckRet)
                    {
                        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
                        Singleton<CoopManager>.I.UpdateRoomInfo(delegate(bool updateRet)
                        {
                            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                            if (updateRet)
                            {
                                ScreenIn();
                                onClose();
                                UnityEngine.Object.Destroy(charaSelectObject);
                                UnityEngine.Object.Destroy(m_AreaBGCamera);
                            }
                            else
                            {
                                SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                            }
                        });
                    }
                    else
                    {
                        SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                    }
                });
            }
            else
            {
                ScreenIn();
                onClose();
                UnityEngine.Object.Destroy(charaSelectObject);
                UnityEngine.Object.Destroy(m_AreaBGCamera);
            }
        });
    }

    /// <summary>
    /// After the base list is built, each item is moved down 70 units and its sub-mission icon is
    /// turned off. ShowQuestTimes places its panel above the list at 215 units up.
    /// </summary>
    protected override void UpdateQuestList()
    {
        base.UpdateQuestList();
        foreach (UI_QuestListItem m_QuestListItem in m_LocationInfo.m_QuestListItems)
        {
            m_QuestListItem.gameObject.transform.localPosition += Vector3.down * 70f;
            m_QuestListItem.DisableSubMissionIcon();
        }
    }

    /// <summary>
    /// On first use, the panel is created under the quest list and offset right by
    /// m_EaseListItemRight. Every call then tweens it to local x 0, using the list's ease-in time
    /// and type, so it slides in with the quest items.
    /// </summary>
    protected virtual void ShowQuestTimes()
    {
        if (pointQuestTimes == null)
        {
            pointQuestTimes = CNFeatureManager.I.AppendUI<UI_PointQuestTimes>(UI_PointQuestTimes.PATH, m_LocationInfo.m_QuestList.transform, null);
            pointQuestTimes.gameObject.transform.localPosition = Vector3.up * 215f + Vector3.right * m_LocationInfo.m_EaseListItemRight;
        }
        iTween.MoveTo(pointQuestTimes.gameObject, iTween.Hash("x", 0, "islocal", true, "time", m_LocationInfo.m_EaseTimeListItemIn, "delay", 0, "easetype", m_LocationInfo.m_EaseTypeListItemIn));
    }

    /// <summary>
    /// Every request is ignored until isBeginChange is set. m_CurrentPlace is assigned right after
    /// the switch, although the animations and loads started here finish later.
    /// </summary>
    protected override void ChangePlace(UI_Area.Place place)
    {
        if (isBeginChange)
        {
            switch (place)
            {
                case UI_Area.Place.EventSelect:
                    base.ChangePlace(place);
                    break;
                case UI_Area.Place.Map:
                    base.ChangePlace(place);
                    break;
                case UI_Area.Place.Location:
                    // The event's quests are assigned before any transition, so the list built
                    // later in onStartToLocation uses them.
                    m_LocationInfo.m_Quests = Singleton<GlobalDataManager>.I.m_CurrentEvent.quests;
                    {
                        // Filled only when the background was loaded before the transition.
                        // onStartToLocation then uses it directly instead of loading again.
                        Texture preloadedEventBg = null;
                        // Switches the visible place to Location, saves the location id as the
                        // last location, and sets the name labels. The prefab and texture are
                        // cleared, the event background is applied or loaded, and the quest times
                        // and quest list are shown.
                        Action onStartToLocation = delegate
                        {
                            SetOverAll(true);
                            m_CommonBG.SetActive(true);
                            m_PlaceEventSelect.SetActive(false);
                            m_PlaceLocation.SetActive(true);
                            m_PlaceFriend.SetActive(false);
                            Singleton<GlobalDataManager>.I.m_CommonSaveData.lastLocationId = Singleton<GlobalDataManager>.I.m_CurrentLocation.locationId;
                            m_LocationInfo.SetLocationName(Singleton<GlobalDataManager>.I.m_CurrentLocation.name);
                            m_DeckInfo.m_LocationNameLabel.text = Singleton<GlobalDataManager>.I.m_CurrentLocation.name;
                            CleanUpLocationPrefab();
                            m_LocationInfo.m_TextureImage.mainTexture = null;
                            m_LocationInfo.m_TextureImage.shader = null;
                            if (Singleton<GlobalDataManager>.I.m_CurrentLocation.IsEventBgImage())
                            {
                                if (preloadedEventBg != null)
                                {
                                    m_LocationInfo.LocationPrefabObject = null;
                                    m_LocationInfo.m_TextureImage.mainTexture = preloadedEventBg;
                                }
                                else
                                {
                                    Singleton<ResourceManager>.I.LoadAsyncRequest(Singleton<GlobalDataManager>.I.m_CurrentLocation.GetImageAssetPath(), this, delegate(AssetModel asset)
                                    {
                                        // The asynchronous load may finish after the location info
                                        // or its texture image is gone. In that case the result is
                                        // dropped.
                                        if (!(m_LocationInfo == null) && !(m_LocationInfo.m_TextureImage == null))
                                        {
                                            m_LocationInfo.LocationPrefabObject = null;
                                            m_LocationInfo.m_TextureImage.mainTexture = (asset.asset as Texture2D);
                                        }
                                    }, true, false, true);
                                }
                            }
                            ShowQuestTimes();
                            UpdateQuestList();
                            m_LocationInfo.m_ShowParamIndex = ChangeQuestViewMode(0);
                        };
                        Action onCompleteToLocation = delegate
                        {
                            ForceRefresh();
                            SetOverAll(false);
                        };
                        // Transition used when coming from Holizon. The map animates forward, then
                        // one frame is waited before the common background is reset and the
                        // location content built. The location view animates in once its texture
                        // has loaded.
                        Action onCompletePreloadEventBg = delegate
                        {
                            m_PlaceLocation.SetActive(false);
                            m_AreaLocations.ForEach(delegate(UI_AreaLocation x)
                            {
                                x.SetTutorialFingerEnable(false);
                            });
                            SetOverAll(true);
                            AnimateBtnForWard();
                            m_MapInfo.AnimateToForWard(delegate
                            {
                                StartCoroutine(WaitOneFrame(delegate
                                {
                                    UI_CommonBG commonBG = m_LocationInfo.CommonBG.GetComponent<UI_CommonBG>();
                                    commonBG.Init();
                                    commonBG.SetCommonBGMode(false);
                                    onStartToLocation();
                                    StartCoroutine(WaitLocationTextureLoad(delegate
                                    {
                                        m_PlaceLocation.SetActive(true);
                                        m_CommonBG.SetActive(true);
                                        m_LocationInfo.m_WindowImage.SetActive(true);
                                        m_LocationInfo.AnimateFromBackWard(delegate
                                        {
                                            onCompleteToLocation();
                                        }, false);
                                    }));
                                }));
                            });
                        };
                        // From Holizon, an event background is loaded first and the transition
                        // starts in the load callback; without an event background, it starts at
                        // once.
                        if (m_CurrentPlace == UI_Area.Place.Holizon)
                        {
                            SetOverAll(true);
                            if (Singleton<GlobalDataManager>.I.m_CurrentLocation.IsEventBgImage())
                            {
                                Singleton<ResourceManager>.I.LoadAsyncRequest(Singleton<GlobalDataManager>.I.m_CurrentLocation.GetImageAssetPath(), this, delegate(AssetModel asset)
                                {
                                    preloadedEventBg = (asset.asset as Texture);
                                    onCompletePreloadEventBg();
                                }, true, false, true);
                            }
                            else
                            {
                                onCompletePreloadEventBg();
                            }
                        }
                        else if (m_CurrentPlace == UI_Area.Place.Friend)
                        {
                            onStartToLocation();
                            m_PlaceFriend.SetActive(true);
                            m_PlaceLocation.SetActive(false);
                            m_FriendInfo.AnimateToBackward(delegate
                            {
                                m_PlaceFriend.SetActive(false);
                                m_PlaceLocation.SetActive(true);
                                m_LocationInfo.AnimateFromForward(delegate
                                {
                                    m_LocationInfo.m_BtnBack.transform.localPosition = m_LocationInfo.m_BtnBackPos;
                                    m_LocationInfo.m_BtnDetail.transform.localPosition = m_LocationInfo.m_BtnDetailPos;
                                    Vector3 namePos = m_LocationInfo.m_LocationName.transform.localPosition;
                                    namePos.x = 0f;
                                    m_LocationInfo.m_LocationName.transform.localPosition = namePos;
                                    Vector3 questTimesPos = pointQuestTimes.transform.localPosition;
                                    questTimesPos.x = 0f;
                                    pointQuestTimes.transform.localPosition = questTimesPos;
                                    foreach (UI_QuestListItem m_QuestListItem in m_LocationInfo.m_QuestListItems)
                                    {
                                        Vector3 itemPos = m_QuestListItem.transform.localPosition;
                                        itemPos.x = 0f;
                                        m_QuestListItem.transform.localPosition = itemPos;
                                    }
                                    UI_CommonBG commonBG = m_LocationInfo.CommonBG.GetComponent<UI_CommonBG>();
                                    commonBG.Height = m_LocationInfo.CommonBGHeight;
                                    commonBG.HeightLocationImg = m_LocationInfo.CommonBGHeight;
                                    onCompleteToLocation();
                                    AnimateBtnForWard();
                                });
                            });
                        }
                        else if (m_CurrentPlace == UI_Area.Place.EventSelect)
                        {
                            // From EventSelect, the transition is replaced by one that animates
                            // the event-select view instead of the map. The load callback below
                            // calls the variable, so it runs this replacement. From any other
                            // place, only the quest list is assigned.
                            onCompletePreloadEventBg = delegate
                            {
                                m_PlaceLocation.SetActive(false);
                                m_AreaLocations.ForEach(delegate(UI_AreaLocation x)
                                {
                                    x.SetTutorialFingerEnable(false);
                                });
                                m_EventSelectInfo.AnimateToForward(delegate
                                {
                                    StartCoroutine(WaitOneFrame(delegate
                                    {
                                        UI_CommonBG commonBG = m_LocationInfo.CommonBG.GetComponent<UI_CommonBG>();
                                        commonBG.Init();
                                        commonBG.SetCommonBGMode(false);
                                        onStartToLocation();
                                        StartCoroutine(WaitLocationTextureLoad(delegate
                                        {
                                            m_PlaceLocation.SetActive(true);
                                            m_CommonBG.SetActive(true);
                                            m_LocationInfo.m_WindowImage.SetActive(true);
                                            m_LocationInfo.AnimateFromBackWard(delegate
                                            {
                                                onCompleteToLocation();
                                            }, false);
                                        }));
                                    }));
                                });
                            };
                            SetOverAll(true);
                            if (Singleton<GlobalDataManager>.I.m_CurrentLocation.IsEventBgImage())
                            {
                                Singleton<ResourceManager>.I.LoadAsyncRequest(Singleton<GlobalDataManager>.I.m_CurrentLocation.GetImageAssetPath(), this, delegate(AssetModel asset)
                                {
                                    preloadedEventBg = (asset.asset as Texture);
                                    onCompletePreloadEventBg();
                                }, true, false, true);
                            }
                            else
                            {
                                onCompletePreloadEventBg();
                            }
                        }
                    }
                    break;
                case UI_Area.Place.Coop:
                    // A direct join copies the room's location and quest into the global current
                    // values. The common background is hidden, and the base change runs only after
                    // the map has animated forward.
                    if (Singleton<CoopManager>.I.IsDirectJion)
                    {
                        SetCoopLocation(Singleton<CoopManager>.I.RoomInfo.locationInfo);
                        Singleton<GlobalDataManager>.I.m_CurrentQuest = Singleton<CoopManager>.I.RoomInfo.questInfo;
                        Singleton<GlobalDataManager>.I.m_CurrentLocation = Singleton<CoopManager>.I.RoomInfo.locationInfo;
                        m_CommonBG.SetActive(false);
                        m_MapInfo.AnimateToForWard(delegate
                        {
                            base.ChangePlace(place);
                        });
                    }
                    else
                    {
                        base.ChangePlace(place);
                    }
                    break;
                default:
                    // Any other place slides the quest-times panel back out to the right, then
                    // hands over to the base and slides the back-to-rank button away.
                    iTween.MoveTo(pointQuestTimes.gameObject, iTween.Hash("x", (Vector3.right * m_LocationInfo.m_EaseListItemRight).x, "islocal", true, "time", m_LocationInfo.m_EaseTimeListItemOut, "delay", 0, "easetype", m_LocationInfo.m_EaseTypeListItemOut));
                    base.ChangePlace(place);
                    AnimateBtnBackWard();
                    break;
            }
            m_CurrentPlace = place;
        }
    }

    protected override void RequestQuestGenerate(QuestGenerateModel.RequestSendForm sendParam)
    {
        // Every quest generated from this screen is flagged with guildevent 1 before the base
        // request is built.
        sendParam.guildevent = 1;
        base.RequestQuestGenerate(sendParam);
    }

    /// <summary>
    /// Slides the back-to-rank button 600 units down over 0.25 seconds. When done, it puts the
    /// button back at its starting position and hides it, so the next slide-in starts from the
    /// right place.
    /// </summary>
    private void AnimateBtnBackWard()
    {
        Vector3 btnPos = m_BackToPointRank.localPosition;
        Action onComplete = delegate
        {
            m_BackToPointRank.localPosition = btnPos;
            m_BackToPointRank.gameObject.SetActive(false);
        };
        iTween.MoveTo(m_BackToPointRank.gameObject, iTween.Hash("position", btnPos + Vector3.down * 600f, "islocal", true, "time", 0.25f, "easetype", iTween.EaseType.easeInQuad, "oncomplete", onComplete));
    }

    /// <summary>
    /// Reads the button's current local position as its resting spot and shows it. It then tweens
    /// in from 600 units below that spot, and the end callback snaps it exactly onto the spot.
    /// </summary>
    private void AnimateBtnForWard()
    {
        Vector3 btnPos = m_BackToPointRank.localPosition;
        m_BackToPointRank.gameObject.SetActive(true);
        Action onComplete = delegate
        {
            m_BackToPointRank.localPosition = btnPos;
        };
        iTween.MoveFrom(m_BackToPointRank.gameObject, iTween.Hash("position", btnPos + Vector3.down * 600f, "islocal", true, "time", 0.25f, "easetype", iTween.EaseType.easeInQuad, "oncomplete", onComplete));
    }
}
