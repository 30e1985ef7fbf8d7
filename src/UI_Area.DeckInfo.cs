/*
 * Runs the slide, scale and height tweens that move the area screen between its location, helper
 * (friend list) and deck views, and fills in the deck view's quest panel. Each view holder keeps
 * inspector-set ease types, times and offsets. Each captures its rest positions in SetupDefaultPos
 * and has paired in and out animation methods that take a completion callback. The tweens are
 * chained through iTween oncomplete callbacks, and the caller's callback fires from one chosen
 * tween in the chain. Forward transitions tween the shared CommonBG height between one view's
 * CommonBGHeight and the next view's. SetQuestInfo reads the current quest from GlobalDataManager
 * and maps its sub-missions by index onto crown sprites and labels.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using JsonFx.Json;
using TorroRo;

public partial class UI_Area : UIController {

    #region LocationInfo
    public partial class LocationInfo {

        /// <summary>
        /// Slides the title left and the quest list items left, staggered, and drops both buttons.
        /// A single list item then starts the background height tween toward the helper view's
        /// height, and that tween calls onComplete.
        /// </summary>
        public void AnimateToForward(System.Action onComplete) {
            iTween.MoveTo(m_LocationName, iTween.Hash("x", -m_EaseTitleLeft, "islocal", true, "time", m_EaseTimeTitleOut * timescale, "easetype", m_EaseTypeTitleOut));
            // Each list item's target x is its current local x plus this offset, so the move is
            // relative to wherever the item is now.
            Vector3 dify = Vector3.left * m_EaseListItemLeft;
            System.Action onCompleteListItem = () => {

                // The component is looked up once here and captured by UIvalUpdate, so each tween
                // frame only sets the two heights.
                UI_CommonBG ui = CommonBG.GetComponent<UI_CommonBG>();
                System.Action<float> UIvalUpdate = (float val) => {
                    ui.Height = val;
                    ui.HeightLocationImg = val;
                };

                // The background and its location image follow the same value each frame.
                // onComplete is attached here, so the caller is notified only once the height
                // reaches nextHelperViewInfo.CommonBGHeight.
                iTween.ValueTo(CommonBG, iTween.Hash("from", CommonBGHeight, "to", nextHelperViewInfo.CommonBGHeight, "time", m_EaseTimeBGOut * timescale, "onupdate", UIvalUpdate, "oncomplete", onComplete, "easetype", m_EaseTypeBGOut));
            };
            // No-op callback given to every list item except the one that starts the background
            // tween.
            System.Action onCompleteListItemy = () => {
            };
            // Index of the item whose tween triggers the background. It is the last item, capped
            // at QuestListItemTweenCount - 1. With 7 items and a cap of 5 it is 4, so the fifth
            // item fires it. With 3 items it is 2.
            int count = m_QuestListItems.Count >= QuestListItemTweenCount ? (QuestListItemTweenCount - 1) : (m_QuestListItems.Count - 1);
            foreach (var v in m_QuestListItems.Select((v, i) => new { v, i })) {
                float jx = v.v.gameObject.transform.localPosition.x + dify.x;
                // Delays grow with index: with m_DelayTimeListItem 0.1 and timescale 0.4, item 3
                // starts 0.12 s after item 0.
                iTween.MoveTo(v.v.gameObject, iTween.Hash("x", jx, "islocal", true, "time", m_EaseTimeListItemOut * timescale, "delay", (m_DelayTimeListItem * v.i * timescale), "easetype", m_EaseTypeListItemOut, "oncomplete", v.i == count ? onCompleteListItem : onCompleteListItemy));
            }
            // Buttons move to stored rest positions minus m_EaseButtonDown. SetupDefaultPos must
            // have run first, or they move relative to zeroed positions.
            iTween.MoveTo(m_BtnBack, iTween.Hash("position", m_BtnBackPos + Vector3.down * m_EaseButtonDown, "islocal", true, "time", m_EaseTimeButtonOut * timescale, "easetype", m_EaseTypeButtonOut));
            iTween.MoveTo(m_BtnDetail, iTween.Hash("position", m_BtnDetailPos + Vector3.down * m_EaseButtonDown, "islocal", true, "time", m_EaseTimeButtonOut * timescale, "easetype", m_EaseTypeButtonOut));
        }
        /// <summary>
        /// Reverses AnimateToForward. The background height tween and the title slide run together.
        /// When the title lands, the items slide in staggered, and the last item restores the
        /// buttons and calls onComplete. The times here are not multiplied by timescale.
        /// </summary>
        public void AnimateFromForward(System.Action onComplete) {
            // While this flag is set, no tween starts and the caller continues immediately.
            if (m_isShorcutAnimationBackward) {
                onComplete();
                return;
            }
            System.Action onCompleteListItem = () => {

                // The buttons start moving back here, but onComplete is called right away rather
                // than when they arrive.
                iTween.MoveTo(m_BtnBack, iTween.Hash("position", m_BtnBackPos, "islocal", true, "time", m_EaseTimeButtonIn));
                iTween.MoveTo(m_BtnDetail, iTween.Hash("position", m_BtnDetailPos, "islocal", true, "time", m_EaseTimeButtonIn));
                onComplete();
            };
            System.Action onCompleteListItemEmpty = () => {
            };
            // Items are first jumped left by the same offset the out-animation used, so they can
            // tween back to x = 0.
            Vector3 dify = Vector3.left * m_EaseListItemLeft;
            foreach (var v in m_QuestListItems.Select((v, i) => new { v, i })) {
                v.v.gameObject.transform.localPosition += dify;
            }

            // Started from the title tween's oncomplete, so the list only slides in after the
            // title has arrived.
            System.Action onCompleteListItemy = () => {

                foreach (var v in m_QuestListItems.Select((v, i) => new { v, i })) {
                    // Each item tweens to local x = 0, and only the item with the highest index
                    // finishes the sequence.
                    iTween.MoveTo(v.v.gameObject, iTween.Hash("x", 0, "islocal", true, "time", m_EaseTimeListItemIn, "delay", (m_DelayTimeListItem * v.i), "easetype", iTween.EaseType.easeInBack, "oncomplete", v.i >= m_QuestListItems.Count - 1 ? onCompleteListItem : onCompleteListItemEmpty));
                }
            };

            UI_CommonBG ui = CommonBG.GetComponent<UI_CommonBG>();
            System.Action<float> UIvalUpdate = (float val) => {
                ui.Height = val;
                ui.HeightLocationImg = val;
            };

            // Height runs from the helper view's height back to this view's own CommonBGHeight.
            // There is no oncomplete here, so completion is driven by the list items.
            iTween.ValueTo(CommonBG, iTween.Hash("from", nextHelperViewInfo.CommonBGHeight, "to", CommonBGHeight, "time", m_EaseTimeBGIn, "onupdate", UIvalUpdate, "easetype", m_EaseTypeBGIn));

            // Moves the title to local x = 0, which treats 0 as the title's rest x.
            iTween.MoveTo(m_LocationName, iTween.Hash("x", 0, "islocal", true, "time", m_EaseTimeTitleIn, "easetype", iTween.EaseType.easeInBack, "oncomplete", onCompleteListItemy));
        }
        /// <summary>
        /// Records the current local positions as rest positions. The animations return buttons to
        /// these, so call this while the layout is at rest and before any animation.
        /// </summary>
        public void SetupDefaultPos() {
            m_BtnBackPos = m_BtnBack.transform.localPosition;
            m_BtnDetailPos = m_BtnDetail.transform.localPosition;
            m_WindowListPos = m_WindowList.transform.localPosition;
        }
        /// <summary>
        /// Sets the label text, then sizes the background sprite from the label's width plus 150,
        /// held between 450 and 600.
        /// </summary>
        public void SetLocationName(string locationName) {
            m_LabelName.text = locationName;
            const int MIN_ADD_WIDTH = 150;
            const int MIN_WIDTH = 450;
            const int MAX_WIDTH = 600;
            // Label width 200 gives 350, which is raised to 450. Width 380 gives 530, which is
            // kept. Width 500 gives 650, which is cut to 600.
            int width = Mathf.Clamp(MIN_ADD_WIDTH + m_LabelName.width, MIN_WIDTH, MAX_WIDTH);
            m_SpriteNameBG.width = width;
        }
        /// <summary>
        /// Any previous texture is destroyed first, so calling this repeatedly does not leave the
        /// old 1024x512 ARGB32 texture with its 24-bit depth buffer allocated.
        /// </summary>
        public void CreateRenderTexture() {
            DestroyRenderTexture();
            m_RenderTexture = new RenderTexture(1024, 512, 24, RenderTextureFormat.ARGB32);
        }
        /// <summary>
        /// The field is nulled after Destroy, so a second call finds null and does nothing.
        /// </summary>
        public void DestroyRenderTexture() {
            if (m_RenderTexture != null) {
                UnityEngine.Object.Destroy(m_RenderTexture);
                m_RenderTexture = null;
            }
        }
    }
    #endregion


    #region DetailInfo
    /// <summary>
    /// Serializable so Unity shows these label and texture references in the inspector as a nested
    /// group.
    /// </summary>
    [Serializable]
    public class DetailInfo {
        public UILabel m_DetailLabelTitle;
        public UILabel m_DetailLabelTime;
        public UILabel m_DetailLabelDescription;
        public UITexture m_DetailTextureNPC;
        public UILabel m_DetailLabelStamina;
    }
    #endregion

    #region HelperViewInfo
    /// <summary>
    /// Animation settings and references for the helper (friend list) view. nextDeckInfo supplies
    /// the background height to tween toward when moving forward.
    /// </summary>
    [Serializable]
    public class HelperViewInfo {

        public UIPanel m_FriendList;
        /// <summary>
        /// Only its CommonBGHeight is read here, as the target or start of the background height
        /// tween.
        /// </summary>
        public DeckInfo nextDeckInfo;

        public List<HelperInfo> m_HelperInfos = new List<HelperInfo>();

        // FriendListItem
        public List<UI_FriendListItem> m_FriendListItems = new List<UI_FriendListItem>();
        /// <summary>
        /// The Out values are used when this view leaves and the In values when it enters. The
        /// Image and BG Down values are not read by the methods shown here.
        /// </summary>
        public iTween.EaseType m_EaseTypeImageOut;
        public iTween.EaseType m_EaseTypeBGOut;
        public iTween.EaseType m_EaseTypeListItemOut;
        public iTween.EaseType m_EaseTypeTitleOut;
        public iTween.EaseType m_EaseTypeButtonOut;

        public iTween.EaseType m_EaseTypeImageIn;
        public iTween.EaseType m_EaseTypeBGIn;
        public iTween.EaseType m_EaseTypeListItemIn;
        public iTween.EaseType m_EaseTypeTitleIn;
        public iTween.EaseType m_EaseTypeButtonIn;

        public float m_EaseTimeImageOut;
        public float m_EaseTimeBGOut;
        public float m_EaseTimeListItemOut;
        public float m_EaseTimeTitleOut;
        public float m_EaseTimeButtonOut;

        public float m_EaseTimeImageIn;
        public float m_EaseTimeBGIn;
        public float m_EaseTimeListItemIn;
        public float m_EaseTimeTitleIn;
        public float m_EaseTimeButtonIn;

        /// <summary>
        /// Per-index stagger. Item i waits m_DelayTimeListItem * i, scaled by timescale in some
        /// methods.
        /// </summary>
        public float m_DelayTimeListItem;

        public float m_EaseTitleLeft;
        public float m_EaseListItemRight;
        public float m_EaseListItemLeft;
        public float m_EaseButtonDown;
        public float m_EaseBGDown;

        /// <summary>
        /// Shared background whose UI_CommonBG height is tweened. CommonBGHeight is this view's
        /// height for it.
        /// </summary>
        public GameObject CommonBG;
        public int CommonBGHeight;
        public GameObject m_LocationName, m_WindowList, m_BtnBack;
        public Vector3 m_BtnBackPos;
        public Vector3 m_WindowListPos;

        /// <summary>
        /// Starts true, so AnimateToBackward and AnimateFromForward call onComplete at once without
        /// tweening.
        /// </summary>
        private bool m_isShorcutAnimationBackward = true;
        /// <summary>
        /// Multiplies most durations and delays. An inspector time of 1.0 plays in 0.4 s.
        /// </summary>
        private float timescale = 0.4f;

        /// <summary>
        /// Snaps the back button down, the title left and each friend item right, then tweens them
        /// all back in. The final friend item's arrival calls onComplete.
        /// </summary>
        public void AnimateFromBackWard(System.Action onComplete) {
            // Sets the start pose directly, so the tweens below always begin from the offset
            // positions rather than from wherever the objects were.
            m_BtnBack.transform.localPosition = m_BtnBackPos + Vector3.down * m_EaseButtonDown;
            m_LocationName.transform.localPosition += Vector3.left * m_EaseTitleLeft;
            foreach (UI_FriendListItem v in m_FriendListItems) {
                v.transform.localPosition += Vector3.right * m_EaseListItemRight;
            }

            // This is called synchronously below, so the title, list and button tweens all start
            // in the same frame.
            System.Action onCompleteListItem = () => {
                iTween.MoveTo(m_LocationName, iTween.Hash("x", 0, "islocal", true, "time", m_EaseTimeTitleIn * timescale, "easetype", m_EaseTypeTitleIn));
                System.Action onCompleteListItemy = () => {
                    onComplete();
                };
                System.Action onCompleteListItemEmpty = () => {
                };
                // With no friend items there is no last-item tween to report completion, so
                // onComplete is called directly.
                if (m_FriendListItems.Count == 0) onCompleteListItemy();
                foreach (var v in m_FriendListItems.Select((v, i) => new { v, i })) {
                    // Only the last item's tween calls onComplete.
                    iTween.MoveTo(v.v.gameObject, iTween.Hash("x", 0, "islocal", true, "time", m_EaseTimeListItemIn * timescale, "delay", m_DelayTimeListItem * v.i * timescale, "easetype", m_EaseTypeListItemIn, "oncomplete", v.i >= m_FriendListItems.Count - 1 ? onCompleteListItemy : onCompleteListItemEmpty));
                }
                // The back button's tween has no completion hook, so onComplete does not wait for
                // it.
                iTween.MoveTo(m_BtnBack, iTween.Hash("position", m_BtnBackPos, "islocal", true, "time", m_EaseTimeButtonIn * timescale));
            };

            // Runs the tween setup immediately, not from another tween's oncomplete.
            onCompleteListItem();
        }
        /// <summary>
        /// Slides the title out and the friend items right, and drops the back button. onComplete
        /// fires from the final item's tween, or at once when the list is empty.
        /// </summary>
        public void AnimateToBackward(System.Action onComplete) {
            if (m_isShorcutAnimationBackward) {
                onComplete();
                return;
            }
            iTween.MoveTo(m_LocationName, iTween.Hash("x", -m_EaseTitleLeft, "islocal", true, "time", m_EaseTimeTitleOut * timescale, "easetype", m_EaseTypeTitleOut));
            // The items move right here, while AnimateToForward moves them left.
            Vector3 dify = Vector3.right * m_EaseListItemRight;
            System.Action onCompleteListItem = () => {
                onComplete();
            };
            // An empty list calls onComplete here, and the loop below then starts nothing.
            if (m_FriendListItems.Count == 0) onCompleteListItem();
            System.Action onCompleteListItemy = () => {
            };
            foreach (var v in m_FriendListItems.Select((v, i) => new { v, i })) {
                float jx = v.v.gameObject.transform.localPosition.x + dify.x;
                // The duration is m_EaseTimeListItemOut unscaled, while the delay is scaled by
                // timescale.
                iTween.MoveTo(v.v.gameObject, iTween.Hash("x", jx, "islocal", true, "time", m_EaseTimeListItemOut, "delay", m_DelayTimeListItem * v.i * timescale, "easetype", m_EaseTypeListItemOut, "oncomplete", v.i >= m_FriendListItems.Count - 1 ? onCompleteListItem : onCompleteListItemy));
            }

            // The button duration here is also not scaled by timescale.
            iTween.MoveTo(m_BtnBack, iTween.Hash("position", m_BtnBackPos + Vector3.down * m_EaseButtonDown, "islocal", true, "time", m_EaseTimeButtonOut));
        }
        /// <summary>
        /// Moves this view out toward the deck view. The title and back button move at once, and
        /// the list items slide left in sequence.
        /// </summary>
        public void AnimateToForward(System.Action onComplete) {
            iTween.MoveTo(m_LocationName, iTween.Hash("x", -m_EaseTitleLeft, "islocal", true, "time", m_EaseTimeTitleOut * timescale, "easetype", m_EaseTypeTitleOut));
            Vector3 dify = Vector3.left * m_EaseListItemLeft;
            System.Action onCompleteListItem = () => {

                UI_CommonBG ui = CommonBG.GetComponent<UI_CommonBG>();
                System.Action<float> UIvalUpdate = (float val) => {
                    ui.Height = val;
                    ui.HeightLocationImg = val;
                };

                // Height goes from this view's CommonBGHeight to the deck view's. onComplete runs
                // when this value tween ends, not when the list items finish.
                iTween.ValueTo(CommonBG, iTween.Hash("from", CommonBGHeight, "to", nextDeckInfo.CommonBGHeight, "time", m_EaseTimeBGOut * timescale, "onupdate", UIvalUpdate, "oncomplete", onComplete, "easetype", m_EaseTypeBGOut));
            };
            System.Action onCompleteListItemy = () => {
            };
            // With no items no tween would start the background tween, so it is started here directly.
            if (m_FriendListItems.Count == 0) onCompleteListItem();
            foreach (var v in m_FriendListItems.Select((v, i) => new { v, i })) {
                float jx = v.v.gameObject.transform.localPosition.x + dify.x;
                // Only the last item triggers the background tween.
                iTween.MoveTo(v.v.gameObject, iTween.Hash("x", jx, "islocal", true, "time", m_EaseTimeListItemOut * timescale, "delay", m_DelayTimeListItem * v.i * timescale, "easetype", m_EaseTypeListItemOut, "oncomplete", v.i >= m_FriendListItems.Count - 1 ? onCompleteListItem : onCompleteListItemy));
            }

            iTween.MoveTo(m_BtnBack, iTween.Hash("position", m_BtnBackPos + Vector3.down * m_EaseButtonDown, "islocal", true, "time", m_EaseTimeButtonOut * timescale, "easetype", m_EaseTypeButtonOut));
        }
        /// <summary>
        /// Brings this view back when returning from the deck view. The background and title
        /// animate together, then the list items, and the last item restores the back button and
        /// calls onComplete.
        /// </summary>
        public void AnimateFromForward(System.Action onComplete) {
            if (m_isShorcutAnimationBackward) {
                onComplete();
                return;
            }
            System.Action onCompleteListItem = () => {

                iTween.MoveTo(m_BtnBack, iTween.Hash("position", m_BtnBackPos, "islocal", true, "time", m_EaseTimeButtonIn));
                onComplete();
            };
            System.Action onCompleteListItemEmpty = () => {
            };

            // Items are offset left by the amount AnimateToForward moved them, so they slide back
            // from the same side.
            Vector3 dify = Vector3.left * m_EaseListItemLeft;
            foreach (var v in m_FriendListItems.Select((v, i) => new { v, i })) {
                v.v.gameObject.transform.localPosition += dify;
            }

            // Runs once the title reaches x = 0, so the items enter after the title.
            System.Action onCompleteListItemy = () => {

                foreach (var v in m_FriendListItems.Select((v, i) => new { v, i })) {
                    iTween.MoveTo(v.v.gameObject, iTween.Hash("x", 0, "islocal", true, "time", m_EaseTimeListItemIn, "delay", m_DelayTimeListItem * v.i, "easetype", iTween.EaseType.easeInBack, "oncomplete", v.i >= m_FriendListItems.Count - 1 ? onCompleteListItem : onCompleteListItemEmpty));
                }
            };

            // The component is fetched once and reused by every frame of the value tween.
            UI_CommonBG ui = CommonBG.GetComponent<UI_CommonBG>();
            System.Action<float> UIvalUpdate = (float val) => {
                ui.Height = val;
                ui.HeightLocationImg = val;
            };

            // Tweens from the deck view's height back to this view's height, with no completion
            // callback of its own.
            iTween.ValueTo(CommonBG, iTween.Hash("from", nextDeckInfo.CommonBGHeight, "to", CommonBGHeight, "time", m_EaseTimeBGIn, "onupdate", UIvalUpdate, "easetype", m_EaseTypeBGIn));

            // Uses an unscaled time and a fixed easeInBack, not the configured m_EaseTypeTitleIn.
            iTween.MoveTo(m_LocationName, iTween.Hash("x", 0, "islocal", true, "time", m_EaseTimeTitleIn, "easetype", iTween.EaseType.easeInBack, "oncomplete", onCompleteListItemy));
        }
        /// <summary>
        /// Captures the rest positions that the back button and list window tweens return to. Call
        /// this before animating.
        /// </summary>
        public void SetupDefaultPos() {
            m_BtnBackPos = m_BtnBack.transform.localPosition;
            m_WindowListPos = m_WindowList.transform.localPosition;
        }
    }

    #endregion

    #region DeckInfo
    [Serializable]
    public partial class DeckInfo {

        /// <summary>
        /// Deck view holder. It sequences the title, deck window and buttons, and shows quest info
        /// and quest detail panels.
        /// </summary>
        public UIPanel m_DeckList;

        // DeckListItem
        public UICenterOnChild m_UICenterOfChild;
        public List<UI_DeckListItem> m_DeckListItems = new List<UI_DeckListItem>();
        public int m_CurrentDeckNo;

        public UISprite m_SpriteArrowL;
        public UISprite m_SpriteArrowR;
        public List<UISprite> m_SpritePageIcons;

        public UIPanel m_QuestInfo;
        public GameObject m_QuestInfoWindow;
        public GameObject m_QuestInfoDetailWindow;
        private UI_QuestListItem m_QuestListItem;


        public UILabel m_QuestLabel;
        public UILabel m_QuestTitle;
        public UILabel m_QuestClearCondition;
        public UILabel m_QuestClearConditionTitle;
        public UILabel m_QuestRestrict;
        /// <summary>
        /// Each crown list is matched by index to the current quest's sub-missions in SetQuestInfo.
        /// </summary>
        public List<UISprite> m_Crown;
        public List<UISprite> m_CrownShine;
        public List<UISprite> m_CrownDetail;
        public List<UISprite> m_CrownDetailShaines;
        public List<UILabel> m_LabelSubMissions;
        public UITexture m_LocationTextureImage;
        public UILabel m_LocationNameLabel;

        public UIButton m_ButtonOK;
        public UISprite m_SpriteButtonOK;
        public UISprite m_SpriteButtonOKText;
        public UISprite m_SpriteButtonOKSweep;

        /// <summary>
        /// Shared background object and this view's height for it. Other views read CommonBGHeight
        /// as a tween target.
        /// </summary>
        public GameObject CommonBG;
        public int CommonBGHeight;
        public GameObject m_LocationName, m_QuestList, m_DeckWindow, m_DeckParts, m_BtnBack, m_BtnOk;
        public Color m_RestrictedLabelColor;
        public Color m_DefaultLabelColor;
        /// <summary>
        /// Rest positions. The title's position is fixed in SetupDefaultPos, and the buttons'
        /// positions are read from the scene there.
        /// </summary>
        private Vector3 m_LocationNamePos;
        private Vector3 m_DeckPartsPos;
        private Vector3 m_BtnBackPos;
        private Vector3 m_BtnOkPos;
        public iTween.EaseType m_EaseTypeListItemOut;
        public iTween.EaseType m_EaseTypeTitleOut;
        public iTween.EaseType m_EaseTypeButtonOut;
        public iTween.EaseType m_EaseTypeListItemIn;
        public iTween.EaseType m_EaseTypeTitleIn;
        public iTween.EaseType m_EaseTypeButtonIn;
        public iTween.EaseType m_EaseTypeDeckIn;
        public iTween.EaseType m_EaseTypeDeckOut;

        public float m_EaseTimeListItemOut;
        public float m_EaseTimeTitleOut;
        public float m_EaseTimeButtonOut;
        public float m_EaseTimeDeckOut;

        public float m_EaseTimeListItemIn;
        public float m_EaseTimeTitleIn;
        public float m_EaseTimeButtonIn;
        public float m_EaseTimeDeckIn;

        public float m_DelayTimeListItem;

        public float m_EaseTitleLeft;
        public float m_EaseDeckRight;
        public float m_EaseDeckLeft;

        public float m_EaseListItemRight;
        public float m_EaseListItemLeft;

        public float m_EaseButtonDown;
        public float m_EaseBGDown;

        /// <summary>
        /// Starts true, so AnimateToBackward calls onComplete immediately without tweening.
        /// </summary>
        private bool m_isShorcutAnimationBackward = true;
        /// <summary>
        /// Scales the title, deck and button durations. A time of 1.0 becomes 0.4 s.
        /// </summary>
        private float timescale = 0.4f;

        /// <summary>
        /// Plays a strict chain. The title slides in, then the deck window unfolds vertically, then
        /// both buttons rise. onComplete is attached to the OK button's tween.
        /// </summary>
        public void AnimateFromBackWard(System.Action onComplete) {
            // From back
            m_BtnBack.transform.localPosition = m_BtnBackPos + Vector3.down * m_EaseButtonDown;
            m_BtnOk.transform.localPosition = m_BtnOkPos + Vector3.down * m_EaseButtonDown;

            // The back and OK buttons start together. Only the OK tween reports completion, so
            // equal button times keep them in step.
            System.Action onCompleteDeck = () => {

                iTween.MoveTo(m_BtnBack, iTween.Hash("position", m_BtnBackPos, "islocal", true, "time", m_EaseTimeButtonIn * timescale, "easetype", m_EaseTypeButtonIn));
                iTween.MoveTo(m_BtnOk, iTween.Hash("position", m_BtnOkPos, "islocal", true, "time", m_EaseTimeButtonIn * timescale, "easetype", m_EaseTypeButtonIn, "oncomplete", onComplete));
            };

            // Kept hidden while the title slides, so the window is not visible at full scale
            // before unfolding.
            m_DeckWindow.SetActive(false);
            System.Action onCompleteTitle = () => {
                m_DeckWindow.SetActive(true);
                // A y scale of 0.001 rather than 0 collapses the window to a line while keeping
                // the scale non-zero. The window then grows to y = 1.
                m_DeckWindow.transform.localScale = new Vector3(1, 0.001f, 1);
                iTween.ScaleTo(m_DeckWindow, iTween.Hash("y", 1, "islocal", true, "time", m_EaseTimeDeckIn * timescale, "easetype", m_EaseTypeDeckIn, "oncomplete", onCompleteDeck));
            };
            // The title is jumped to its rest position minus m_EaseTitleLeft so the slide-in
            // always covers the same distance.
            m_LocationName.transform.localPosition = m_LocationNamePos + Vector3.left * m_EaseTitleLeft;
            iTween.MoveTo(m_LocationName, iTween.Hash("position", m_LocationNamePos, "islocal", true, "time", m_EaseTimeTitleIn * timescale, "easetype", m_EaseTypeTitleIn, "oncomplete", onCompleteTitle));
        }
        /// <summary>
        /// Reverses AnimateFromBackWard with all parts moving at once. The title's tween, delayed
        /// by twice m_DelayTimeListItem, calls onComplete, and the deck window may still be
        /// collapsing at that point.
        /// </summary>
        public void AnimateToBackward(System.Action onComplete) {
            if (m_isShorcutAnimationBackward) {
                onComplete();
                return;
            }
            // Off-screen targets are derived from the stored rest positions, so SetupDefaultPos
            // must have run before this.
            Vector3 dfity = m_LocationNamePos + Vector3.left * m_EaseTitleLeft;
            Vector3 dfitb = m_BtnBackPos + Vector3.down * m_EaseButtonDown;
            Vector3 dfito = m_BtnOkPos + Vector3.down * m_EaseButtonDown;
            iTween.MoveTo(m_LocationName,
                iTween.Hash("delay", (m_DelayTimeListItem * 2),
                "position", dfity, "islocal", true, "time", m_EaseTimeTitleOut * timescale, "easetype", m_EaseTypeTitleOut, "oncomplete", onComplete));
            iTween.MoveTo(m_BtnBack, iTween.Hash("position", dfitb, "islocal", true, "time", m_EaseTimeButtonOut * timescale, "easetype", m_EaseTypeButtonOut));
            iTween.MoveTo(m_BtnOk, iTween.Hash("position", dfito, "islocal", true, "time", m_EaseTimeButtonOut * timescale, "easetype", m_EaseTypeButtonOut));
            // Hides the deck window once it has collapsed, matching the hidden start state of
            // AnimateFromBackWard.
            System.Action onCompleteDeck = () => {
                m_DeckWindow.SetActive(false);
            };
            // Collapses to y = 0.001, the same near-zero scale used as the unfold start.
            iTween.ScaleTo(m_DeckWindow, iTween.Hash("y", 0.001f, "islocal", true, "time", m_EaseTimeDeckOut * timescale, "easetype", m_EaseTypeDeckOut, "oncomplete", onCompleteDeck));

        }
        /// <summary>
        /// The title's rest position is a fixed (-10, 520) rather than its current position. The
        /// button positions come from the scene.
        /// </summary>
        public void SetupDefaultPos() {
            // locations
            m_LocationNamePos = new Vector3(-10, 520);

            // buttons
            m_BtnBackPos = m_BtnBack.transform.localPosition;
            // Must run while the OK button is at rest, since every tween returns it to this value.
            m_BtnOkPos = m_BtnOk.transform.localPosition;
        }

        //InfoDetail1
        public void ShowQuestDetail() {
            // In the PointEvent scene the detail window cannot be opened, and the info window
            // stays as it is.
            if (Singleton<OutGameManager>.I.GetCurrentScene() == OutGameManager.Scene.PointEvent) { return; }
            m_QuestInfoWindow.gameObject.SetActive(false);
            m_QuestInfoDetailWindow.gameObject.SetActive(true);
        }
        public void ShowQuestInfo() {
            m_QuestInfoWindow.gameObject.SetActive(true);
            m_QuestInfoDetailWindow.gameObject.SetActive(false);
        }
        /// <summary>
        /// questCode is only used in the heading. Everything else comes from GlobalDataManager's
        /// current quest, so that quest must be set before calling.
        /// </summary>
        public void SetQuestInfo(string questCode) {
            QuestModel.Param q = Singleton<GlobalDataManager>.I.m_CurrentQuest;
            List<QuestModel.Param.SubMission> subMissions = q.SubMissions;
            m_QuestLabel.text = "Quest " + questCode;
            m_QuestTitle.text = q.name;
            m_QuestClearCondition.text = q.clearRequirement;

            // The restriction line is shown only when a restriction exists with non-empty text.
            // The text is inserted into a localized format message.
            if (q.restrict != null && !string.IsNullOrEmpty(q.restrict.text)) {
                m_QuestRestrict.gameObject.SetActive(true);
                m_QuestRestrict.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.QUEST_RESTRICT_CONDITION), q.restrict.text);
            } else {
                m_QuestRestrict.gameObject.SetActive(false);
            }

            // Sprite i shows sub-mission i. Each crown list must have no more entries than
            // SubMissions, or the list indexer throws.
            foreach (var v in m_Crown.Select((v, i) => new { v, i })) {
                v.v.spriteName = !subMissions[v.i].IsCleared ? "icn_bonus_s_off" : "icn_bonus_s_on";
            }

            foreach (var v in m_CrownShine.Select((v, i) => new { v, i })) {
                v.v.gameObject.SetActive(subMissions[v.i].IsCleared);
            }

            // Runs after the loops, so in PointEvent the first crown and its shine are hidden
            // whatever that sub-mission's state. The detail crowns below are not affected.
            if (Singleton<OutGameManager>.I.GetCurrentScene() == OutGameManager.Scene.PointEvent) {
                m_Crown[0].gameObject.SetActive(false);
                m_CrownShine[0].gameObject.SetActive(false);
            }

            // The detail window's crowns use the same on and off sprites as the info window.
            foreach (var v in m_CrownDetail.Select((v, i) => new { v, i })) {
                v.v.spriteName = !subMissions[v.i].IsCleared ? "icn_bonus_s_off" : "icn_bonus_s_on";
            }

            foreach (var v in m_CrownDetailShaines.Select((v, i) => new { v, i })) {
                v.v.gameObject.SetActive(subMissions[v.i].IsCleared);
            }


            // Sub-mission names have every newline removed before display.
            foreach (var v in m_LabelSubMissions.Select((v, i) => new { v, i })) {
                v.v.text = subMissions[v.i].name.Replace("\n", string.Empty);
            }
        }
    }
    #endregion
}
