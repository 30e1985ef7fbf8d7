/*
 * Result screen for a multi-pull weapon gacha. Open swaps the serialized retry button for an
 * appended again-button, fills the icon slots, sets the multi-pull badge and cost digits,
 * refreshes the crystal label and fades in. It may show a notice dialog first. Clicking an icon
 * opens a single-weapon detail view over the list and hides the list and buttons until that view's
 * callback puts them back. The button callbacks report true to pull again and false to go back.
 * Owner must be set before Open.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// ガチャ武器リザルトマルチ結果UI
/// </summary>
public class UI_GachaWeaponResultMulti : MonoBehaviour
{
    #region SerializeField

    /// <summary>
    /// ガチャ武器リザルト情報   
    /// </summary>
    [Serializable]
    public class GachaWeaponResultInfo
    {
        /// <summary>
        /// 武器アイコン
        /// </summary>
        [SerializeField]
        public UI_WeaponEditListItem m_Icon;
    }
    /// <summary>
    /// ガチャ武器リザルト情報リスト    
    /// </summary>
    [SerializeField]
    private List<GachaWeaponResultInfo> m_GachaWeaponResultInfoList;

    /// <summary>
    /// ガチャ 戻るボタン
    /// </summary>
    [SerializeField]
    public UIButton m_ButtonBack;

    /// <summary>
    /// ガチャ武器を引くボタン
    /// </summary>
    [SerializeField]
    public UIButton m_ButtonOnceMore;

    /// <summary>
    /// 武器リストのルートオブジェクト
    /// </summary>
    [SerializeField]
    public GameObject m_WeaponListRoot;

    /// <summary>
    /// ボタンのルートオブジェクト
    /// </summary>
    [SerializeField]
    public GameObject m_ButtonRoot;



    /// <summary>
    /// 数表示
    /// </summary>
    [Serializable]
    public class DigitSprite
    {
        /// <summary>
        /// Pairs a digit sprite with its shadow; Num and Enable apply to both and skip whichever is
        /// null.
        /// </summary>
        [SerializeField]
        public UISprite m_Sprite;
        [SerializeField]
        public UISprite m_SpriteShadow;

        int num;
        bool enable;
        /// <summary>
        /// 表示数
        /// </summary>
        public int Num
        {
            get
            {
                return this.num;
            }
            set
            {
                this.num = value;
                if (m_Sprite != null)
                {
                    // Num 7 selects "txt_7" and "txt_7_shadow".
                    m_Sprite.spriteName = string.Format("txt_{0}", num);
                }
                if (m_SpriteShadow != null)
                {
                    m_SpriteShadow.spriteName = string.Format("txt_{0}_shadow", num);
                }
            }
        }

        public bool Enable
        {
            get
            {
                return this.enable;
            }
            set
            {
                this.enable = value;
                if (m_Sprite != null)
                {
                    m_Sprite.gameObject.SetActive(this.enable);
                }
                if (m_SpriteShadow != null)
                {
                    m_SpriteShadow.gameObject.SetActive(this.enable);
                }
            }
        }
    }
    /// <summary>
    /// 数表示
    /// </summary>
    [Serializable]
    public class NumSprite
    {
        // 表示数
        int num;

        /// <summary>
        /// 表示数
        /// </summary>
        public int Num
        {
            get
            { 
                return this.num;
            }
            set
            {
                this.num = value;
                // Digit 0 is always shown, so a value of 0 reads "0". Higher slots are shown while
                // digits remain, and inner zeros are kept. With four slots, 45 fills slots 0 and 1
                // with 5 and 4 and disables two. Digits beyond the slot count are dropped.
                if (digitList != null)
                {
                    // 整数要素分
                    int tmp = num;
                    int disableCnt = 0;
                    int spriteWidth = 0;
                    for (int i = 0; i < digitList.Count; ++i)
                    {
                        if (i != 0 && tmp == 0)
                        {
                            digitList[i].Enable = false;
                            ++disableCnt;
                        }
                        else
                        {
                            int digit = tmp % 10;
                            digitList[i].Enable = true;
                            digitList[i].Num = digit;
                            tmp = tmp / 10;

                            // Takes the width from the main sprite of the last shown digit, so
                            // every shown digit needs m_Sprite set.
                            spriteWidth = digitList[i].m_Sprite.width;
                        }
                    }

                    // 数値センタリング
                    if (!forceFix && (disableCnt > 0) && (disableCnt < digitList.Count))
                    {
                        Transform transform = digitList[0].m_Sprite.gameObject.transform.parent.transform;
                        if (null == transform)
                        {
                            return;
                        }

                        Vector3 pos = transform.localPosition;
                        float posX = pos.x - (spriteWidth * disableCnt / 2.0f * 1.1f);
                        transform.localPosition = new Vector3(posX, pos.y, pos.z);
                    }
                }
            }
        }

        /// <summary>
        /// Slot 0 holds the ones digit, and each later slot the next higher digit.
        /// </summary>
        [SerializeField]
        public List<DigitSprite> digitList; // 数字表示要素のリスト     
        public bool forceFix; // 強制固定表示(定数表示とかで使う想定)
    }

    [SerializeField]
    private NumSprite m_NumJewel;
    [SerializeField]
    private UISprite m_SpriteRenzoku;
    [SerializeField]
    private UILabel m_LabelCrystalNum;
    #endregion

    /// <summary>
    /// 終了時のコールバック
    /// </summary>
    private Action<bool> completeCallback;

    /// <summary>
    /// Created in Open, where it takes the place of m_ButtonOnceMore.
    /// </summary>
    private UI_GachaAgainButton m_GachaAgainButton;

    /// <summary>
    /// The open single-weapon detail view, or null when none is shown.
    /// </summary>
    private UI_GachaWeaponResult m_WeaponResult;

    public UI_Gacha Owner { get; set; }

    #region Public Methods
    /// <summary>
    /// UIを開く
    /// </summary>
    public void Open(List<WeaponModel.Param> weapons, bool isPresent, bool doNotify, Action<bool> onComplete)
    {
		// Blocks other input until the dialog below closes, or until its action runs directly.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

        completeCallback = onComplete;

        // Hides the serialized button, appends the again-button at its position and rebinds
        // m_ButtonOnceMore to the new button's UIButton.
        m_ButtonOnceMore.gameObject.SetActive(false);
        m_GachaAgainButton = CNFeatureManager.I.AppendUI<UI_GachaAgainButton>("UI_GachaAgainButton", this.transform);
        m_GachaAgainButton.transform.localPosition = m_ButtonOnceMore.gameObject.transform.localPosition;
        m_ButtonOnceMore = m_GachaAgainButton.gameObject.GetComponent<UIButton>();
        
        // The JUWEL_GOD gacha gets the God button style; every other gacha gets Normal.
        UI_GachaBaseButtons.ButtonType buttonType = Owner.LastWeaponGachaId == GachaWeaponInfoModel.Param.Info.GACHA_INDEX.JUWEL_GOD
        ? UI_GachaBaseButtons.ButtonType.God
        : UI_GachaBaseButtons.ButtonType.Normal;

        // Clicks on the again-button go to OnButtonGachaDelegate.
        m_GachaAgainButton.Setup(buttonType, 0, Owner.LastWeaponGachaInfo.crystalNum, OnButtonGachaDelegate);

        // The again-button must have a child named "Renzoku"; otherwise Find returns null and
        // GetComponent throws.
        m_SpriteRenzoku = m_GachaAgainButton.gameObject.transform.Find("Renzoku").GetComponent<UISprite>();

        CreateWeaponList(weapons);
        SetupButtonSprite();
        RefreshCrystalNum();

        Singleton<SoundManager>.I.Play(SoundManager.BGM.Menu);

        float transSpan = 0.3f;
        Singleton<TransitionManager>.I.FadeIn(0, transSpan);

        Action<Dialog.Result> action = (s) => {
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
		};

        // The notice appears only when both doNotify and isPresent are true; otherwise the action
        // runs at once with None to release the input block.
        if (doNotify && isPresent) {
            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GACHA_WEAPON_OVER), action, false);
        } else {
            action(Dialog.Result.None);
        }
    }

    /// <summary>
    /// 武器リスト生成
    /// </summary>
    private void CreateWeaponList(List<WeaponModel.Param> weapons)
    {
        if (m_GachaWeaponResultInfoList == null ) {
            return;
        }

        // 武器リスト
        foreach (var pair in m_GachaWeaponResultInfoList.Select((v, i) => new { v, i }))
        {
            if (weapons.Count <= pair.i)
            {
                pair.v.m_Icon.gameObject.SetActive(false);
            }
            else
            {
                pair.v.m_Icon.gameObject.SetActive(true);

                var weapon = weapons[pair.i];

                UI_WeaponEditListItem item = pair.v.m_Icon;

                if (item != null)
                {
                    item.Open(weapon, true);
                    item.SetEquiped(false);
                    item.LoadWeaponObject();
                    // weapon is declared inside the loop, so each icon's handler opens its own
                    // weapon.
                    item.m_OnClick = (Item) =>
                    {
                        OpenGachaWeaponResult(weapon);
                    };
                }
            }
        }

        // 武器が5つ表示ならばToggle群の位置を中央に
        if (m_WeaponListRoot != null)
        {
            // More than five weapons keep the list root at the origin; five or fewer shift it 160
            // units right, so a 10-pull sits at 0 and a 5-pull at x 160.
            if (5 < weapons.Count)
            {
                m_WeaponListRoot.transform.localPosition = Vector3.zero;
            }
            else
            {
                m_WeaponListRoot.transform.localPosition = new Vector3(160, 0, 0);
            }
        }
    }

    /// <summary>
    /// 武器詳細表示を開く
    /// </summary>
    /// <param name="weapon"></param>
    private void OpenGachaWeaponResult(WeaponModel.Param weapon)
    {
        // 表示中のものを閉じる
        CloseGachaWeaponResult();


        // 各ボタンを非表示にする
        if (m_ButtonRoot != null)
        {
            m_ButtonRoot.gameObject.SetActive(false);
        }

        // 各元素を非表示にする
        if (m_WeaponListRoot != null)
        {
            m_WeaponListRoot.gameObject.SetActive(false);
        }

        m_LabelCrystalNum.gameObject.transform.parent.gameObject.SetActive(false);

        m_GachaAgainButton.gameObject.SetActive(false);

        // 武器リザルトUIを表示    
        string lName = Singleton<GlobalDataManager>.I.m_Player.IsEnableWeaponSkill ?
            "UI/Prefabs/Gacha/UI_GachaWeaponResult_v2" : "UI/Prefabs/Gacha/UI_GachaWeaponResult";

        GameObject lObj = Instantiate(Resources.Load(lName)) as GameObject;

        // Sets the parent first, then resets the local transform so the view sits at this UI's
        // origin with unit scale.
        lObj.transform.parent = this.transform;
        lObj.transform.localPosition = Vector3.zero;
        lObj.transform.localScale = Vector3.one;
        lObj.transform.localRotation = Quaternion.identity;
        
        var result = lObj.GetComponent<UI_GachaWeaponResult>();
        result.Owner = Owner;
        result.ButtonEnable = false;
        // The callback puts back the list, buttons, crystal label and again-button, and destroys
        // the view through m_WeaponResult. That field is set only after Open returns, so the
        // callback must run later than that.
        result.Open(weapon, false, false, (bool ret) =>
        {
            // 各ボタンを表示にする
            if (m_ButtonRoot != null)
            {
                m_ButtonRoot.gameObject.SetActive(true);
            }

            // 各元素を表示にする
            if (m_WeaponListRoot != null)
            {
                m_WeaponListRoot.gameObject.SetActive(true);
            }

            // UI破棄
            Destroy(m_WeaponResult.gameObject);
            m_WeaponResult = null;

            m_LabelCrystalNum.gameObject.transform.parent.gameObject.SetActive(true);
            m_GachaAgainButton.gameObject.SetActive(true);
        });
        
        m_WeaponResult = result;
    }

    /// <summary>
    /// 武器詳細表示を閉じる
    /// </summary>
    private void CloseGachaWeaponResult()
    {
        // With nothing open, the view is not destroyed, but the crystal label and again-button are
        // still shown again.
        if (m_WeaponResult != null)
        {
            Destroy(m_WeaponResult.gameObject);
        }
        m_WeaponResult = null;

        m_LabelCrystalNum.gameObject.transform.parent.gameObject.SetActive(true);
        m_GachaAgainButton.gameObject.SetActive(true);
    }

    /// <summary>
    /// ボタンスプライト設定
    /// </summary>
    private void SetupButtonSprite()
    {
        var currentInfo = Owner.LastWeaponGachaInfo;
        if (currentInfo != null)
        {
            if(m_SpriteRenzoku != null)
            {
                m_SpriteRenzoku.gameObject.SetActive(true);
                // Only 5- and 10-pulls have a badge; MakePixelPerfect resizes it to the sprite's
                // own size, and any other count hides the badge.
                switch (currentInfo.num)
                {
                    case 5:
                        m_SpriteRenzoku.spriteName = "gacha_icn_5ren";
                        m_SpriteRenzoku.MakePixelPerfect();
                        break;
                    case 10:
                        m_SpriteRenzoku.spriteName = "gacha_icn_10ren";
                        m_SpriteRenzoku.MakePixelPerfect();
                        break;
                    default:
            			m_SpriteRenzoku.gameObject.SetActive(false);
                        break;
                }
            }

            if ( m_NumJewel != null )
            {
                // The digit display shows the crystal cost of the last weapon gacha.
                m_NumJewel.Num = currentInfo.crystalNum;
            }
        }
    }
    #endregion

    #region UnityMethods
    // Use this for initialization
    void Start()
    {
      
    }

    // Update is called once per frame
    void Update()
    {

    }
    #endregion

    public void RefreshCrystalNum()
    {
        // Fills the localized message with the player's current crystal count.
        m_LabelCrystalNum.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GACHA_HOLD_CRYSTAL),
            Singleton<GlobalDataManager>.I.m_Player.status.crystal);
    }

    #region callbacks
    /// <summary>
    /// 決定ボタンを押した時のコールバック
    /// </summary>
    private void OnButtonGacha()
    {
        // Reports true, meaning pull again; with no callback set nothing happens.
        if (completeCallback != null)
        {
            completeCallback.Invoke(true);
        }
    }
    /// <summary>
    /// 戻るボタンを押した時のコールバック
    /// </summary>
    private void OnButtonBack()
    {
        // Reports false, meaning leave; with no callback set nothing happens.
        if (completeCallback != null)
        {
            completeCallback.Invoke(false);
        }
    }
    /// <summary>
    /// ガチャを引くボタン押下時コールバック
    /// </summary>
    public void OnButtonGachaDelegate(GameObject obj)
    {
        // Click handler given to the again-button in Open; it ignores the clicked object and
        // reports true.
        if (completeCallback != null)
        {
            completeCallback.Invoke(true);
        }
    }
    #endregion
}
