/*
 * Shows a paged, filterable grid of weapon fragments, a detail panel with a 3D preview for the
 * selected one, and sends the request that combines fragments into a weapon. Open stores the
 * fragment list and the synthesis callback, collects the item components and opens the base page.
 * UpdateItems filters and sorts by the saved settings and fills the slots for the current page.
 * Picking an item refreshes the right-hand panel and loads its model asynchronously, keeping the
 * loaded paths so that a repeat selection reuses the model. The Decide button opens a detail panel
 * whose confirm action is PlaceDebrisSynthesis; on success, the caller's callback gets an action
 * that applies the returned player state and reloads the fragment data.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static ConfigModel;
using App.Network;
using Assets.Scripts.OutGame;
using Refer;
using Debug = UnityEngine.Debug;
using Assets.Scripts.Common.util;
using Assets.Scripts.Common.vo.launcher;

public class UI_WeaponDebrisPage : UI_SelectPageList
{
    /// <summary>
    /// Highlight that is moved to the selected item's local position and is hidden when nothing is
    /// selected.
    /// </summary>
    [SerializeField]
    private GameObject m_ItemSelectedMask;

    /// <summary>
    /// Activated in UpdateSelectedDebris when the selected fragment's CanSynthesis returns true.
    /// </summary>
    [SerializeField]
    private GameObject m_DecideButton;

    [SerializeField]
    private Transform m_WeaponModelParent;

    /// <summary>
    /// Detail panel for the combine step; if not assigned in the inspector, it is created from a
    /// prefab the first time it is needed.
    /// </summary>
    [SerializeField]
    private UI_WeaponDebrisSynthesis m_WeaponSynthesisDetail;
    /// <summary>
    /// Rarity stars, one per rarity level: Open resets every sprite name, and SetupWeaponParam
    /// shows the first rarity-count entries.
    /// </summary>
    [SerializeField]
    private UISprite[] m_RaritySprites;

    /// <summary>
    /// Evolution frames; SetupWeaponParam shows as many as the weapon's evolMax.
    /// </summary>
    [SerializeField]
    protected UISprite[] m_SpriteEvolFrame;

    /// <summary>
    /// Evolution icons; SetupWeaponParam shows indices 0 through evolStep inclusive.
    /// </summary>
    [SerializeField]
    protected UISprite[] m_SpriteEvolIcon;

    // 所持金額.
    [SerializeField]
	private UILabel m_GoldOwned;

    [SerializeField]
    private UILabel m_WeaponName;

    [SerializeField]
    private UILabel m_WeaponLevel;

    [SerializeField]
    private UILabel m_AtkValue;

    [SerializeField]
    private UILabel m_DefValue;

    [SerializeField]
    private UILabel m_HitValue;

    [SerializeField]
    private UILabel m_BadValue;

    [SerializeField]
    private UISprite m_BadSpriteName;

    [SerializeField]
    private UISprite m_BadSpriteBg;

    [SerializeField]
    private UILabel m_LabelWeaponSkill;

    [SerializeField]
    private UILabel m_ElmValue;

    [SerializeField]
    private UISprite m_ElmSpriteName;

    [SerializeField]
    private UISprite m_ElmSpriteBg;

    /// <summary>
    /// m_BtnDecide and m_BtnDecideDisable are always set to opposite states: enabled with a
    /// selection, disabled without one.
    /// </summary>
    [SerializeField]
    private GameObject m_BtnDecide;

    [SerializeField]
    private GameObject m_BtnDecideDisable;

    /// <summary>
    /// Full unfiltered list given to Open; it is kept as it is when Open receives null.
    /// </summary>
    private List<DebrisWeaponModel> m_WeaponDebris = new List<DebrisWeaponModel>();
    /// <summary>
    /// Item components in slot order, rebuilt on every Open; index i is slot i of the current page.
    /// </summary>
    private List<UI_DebrisWeaponItem> m_WeaponListItems = new List<UI_DebrisWeaponItem>();
    /// <summary>
    /// Number of fragments left after filtering, returned by GetDisplayCount.
    /// </summary>
    private int m_DisplayCount;
    /// <summary>
    /// Currently selected grid item, or null when nothing is selected; cleared whenever the list is
    /// refilled.
    /// </summary>
    private UI_DebrisWeaponItem m_SelectedWeaponDebris;

    // ユニット一覧ダイアログ閉じた時に呼ばれる.
    public System.Action m_OnClose;
    /// <summary>
    /// Preview instances, with the asset paths they came from; the paths are reset to empty on
    /// close or deselect so that the next selection loads again.
    /// </summary>
    private Transform m_WeaponModel = null;
    private Transform m_WeaponSubModel = null;
    private string m_LastPathMain = null;
    private string m_LastPathSub = null;
    /// <summary>
    /// Caller-supplied handler that gets the fragment, the present flag and the action that applies
    /// the result.
    /// </summary>
    private System.Action<DebrisWeaponModel, bool, System.Action> m_OnDebrisSynthesis;

    /// <summary>
    /// Sort and filter choices are read from and written to the common save data, so they persist
    /// across openings of this page.
    /// </summary>
    protected override Param.SortTypeCharacter SortType
    {
        get { return GlobalDataManager.I.m_CommonSaveData.sort_v2.weaponEditType_debris; }
        set { GlobalDataManager.I.m_CommonSaveData.sort_v2.weaponEditType_debris = value; }
    }

    protected override Param.SortOrder SortOrder
    {
        get { return GlobalDataManager.I.m_CommonSaveData.sort_v2.weaponEditOrder_debris; }
        set { GlobalDataManager.I.m_CommonSaveData.sort_v2.weaponEditOrder_debris = value; }
    }

    protected override List<Param.FilterTypeCharacter> FilterTypes
    {
        get { return GlobalDataManager.I.m_CommonSaveData.filter.weaponEditFilterTypes_debris; }
        set { GlobalDataManager.I.m_CommonSaveData.filter.weaponEditFilterTypes_debris = value; }
    }

    /// <summary>
    /// Passes the preview parent to UI_Debris.PlaceWeaponRotation on every frame.
    /// </summary>
    void Update()
    {
        UI_Debris.PlaceWeaponRotation(m_WeaponModelParent.gameObject);
    }

	// リスト設定
    public override void ConfigPageList()
    {
        // Three items per line and three per column.
        m_ItemNumParLine = 3;
        m_ItemNumParColumn = 3;
        m_ItemUIPath = "Resources_CN/UI/Prefabs/Debris/UI_DebrisWeaponItem";
    }

	// リスト内のアイテム更新
    public override void UpdateItems()
    {
        // Clears the selection before refilling, because the selected item's slot may now hold a
        // different fragment or be hidden.
        m_SelectedWeaponDebris = null;
        UpdateSelectedDebris();
        if (m_WeaponDebris != null && m_WeaponDebris.Count > 0)
        {
            // Maps the sort type to a key: Rare sorts by rarity, Num by count, and any other type
            // by obtainTime.
            System.Func<Param.SortTypeCharacter, System.Func<DebrisWeaponModel, int>> sortToFunc = s =>
            {
                switch (s)
                {                  
                    case Param.SortTypeCharacter.Rare:
                        return (DebrisWeaponModel u) => u.rarity;
                    case Param.SortTypeCharacter.Num:
                        return (DebrisWeaponModel u) => u.num;
                    default:
                        return (DebrisWeaponModel u) => u.obtainTime;
                }
            };
            var sortFunc = sortToFunc.Invoke(this.SortType);
            // Fragments are filtered by weapon type and rarity before ordering, so m_DisplayCount
            // counts only the matching ones.
            var q = SortOrder == Param.SortOrder.ASC ?
                m_WeaponDebris.Where(u => FilterUnit(u.m_Weapon.WeaponType, u.rarity)).OrderBy(u => sortFunc(u)) :
                m_WeaponDebris.Where(u => FilterUnit(u.m_Weapon.WeaponType, u.rarity)).OrderByDescending(u => sortFunc(u));
            var weaponList = q.ToList<DebrisWeaponModel>();
            m_DisplayCount = weaponList.Count;
            if (weaponList != null && weaponList.Count > 0)
            {
                for (int i = 0; i < m_WeaponListItems.Count; i++)
                {
                    UI_DebrisWeaponItem deibrisItem = m_WeaponListItems[i];
                    if (deibrisItem == null)
                    {
                        continue;
                    }
                    // Index into the sorted list, e.g. with 9 items per page, slot 0 on page 2
                    // gets entry 9.
                    var n = i + (m_Page - 1) * m_ItemNumParPage;
                    // Slots past the end are hidden; e.g. 11 matches on page 2 fill slots 0 and 1
                    // only.
                    if (n < weaponList.Count)
                    {
                        deibrisItem.Open(weaponList[n], OnSelectItem);
                        deibrisItem.gameObject.SetActive(true);
                    }
                    else
                    {
                        deibrisItem.gameObject.SetActive(false);
                    }
                }
            }
            else
            {
                // Fragments exist but the filter matched none, so every slot is hidden and the "no
                // match" hint is shown.
                for (int i = 0; i < m_WeaponListItems.Count; i++)
                {
                    m_WeaponListItems[i].gameObject.SetActive(false);
                }
                ShowNoItemHint(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.DEBRIS_CHIP_NO_2));
            }
        }
        else
        {
            // There are no fragments at all, so a different hint is shown.
            ShowNoItemHint(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.DEBRIS_CHIP_NO_4));
        }
    }

	// 開く
    public void Open(List<DebrisWeaponModel> weaponDebris, System.Action<DebrisWeaponModel, bool, System.Action> onSynthesis)
    {
        // Init runs first because m_ListItems is read below.
        Init();
        if (weaponDebris != null)
        {
            m_WeaponDebris = weaponDebris;
        }
        // Null slots in m_ListItems are skipped, so every later component moves down one index.
        m_WeaponListItems.Clear();
        m_SelectedWeaponDebris = null;
        UpdateSelectedDebris();
        m_OnDebrisSynthesis = onSynthesis;      

        // Resets every star sprite; SetupWeaponParam later applies the rarity-specific sprite.
        foreach(UISprite rangeSprite in m_RaritySprites)
        {
            rangeSprite.spriteName = "icn_raritystar_01";
        }


        for (int i = 0; i < m_ListItems.Count; i++)
        {
            var item = m_ListItems[i];
            if (item == null)
            {
                continue;
            }
            var deibrisItem = item.GetComponent<UI_DebrisWeaponItem>();
            m_WeaponListItems.Add(deibrisItem);
        }
        // 所持金額
		m_GoldOwned.text = GlobalDataManager.I.m_Player.status.gold.ToString();

        // The base page opens only after the slot components and state above are ready.
        base.Open();
    }

    /// <summary>
    /// y selects the column, at 235 units per step along x, and x selects the row, at 115 units
    /// down; e.g. (2,3) gives (470, -115, -1).
    /// </summary>
    public override Vector3 PositionAt(int x, int y)
    {
        float itemx = (y - 1) * 235f;
        float itemy = (x - 1) * -115f;

        Vector3 pos = new Vector3(itemx, itemy, -1);
        return pos;
    }

    public override int GetDisplayCount()
    {
        return m_DisplayCount;
    }

	// ボタンイベント共通処理
    public override void OnButton(GameObject buttonObj)
    {
        // Buttons are told apart by their GameObject name; every press is then also passed to the
        // base handler.
        switch (buttonObj.name)
        {
            case "Button Cancel":
                ClosePage();
                break;
            case "Button Decide":
                // Decide does nothing while no item is selected.
                if (m_SelectedWeaponDebris != null)
                {
                    ShowSynthesisDetail(m_SelectedWeaponDebris.m_WeaponDebris);
                }
                break;
        }

        base.OnButton(buttonObj);
    }

    /// <summary>
    /// Invokes m_OnClose before destroying the preview models, then clears the path cache so the
    /// next preview loads afresh.
    /// </summary>
    public override void ClosePage()
    {
        m_SelectedWeaponDebris = null;
        m_ItemSelectedMask.SetActive(false);
        if (m_OnClose != null)
        {
            m_OnClose.Invoke();
        }
        if (m_WeaponModel != null)
        {
            Destroy(m_WeaponModel.gameObject);
        }        
        if (m_WeaponSubModel != null)
        {
            Destroy(m_WeaponSubModel.gameObject);
        }
        m_LastPathMain = m_LastPathSub = string.Empty;
        base.ClosePage();
    }

	// アイテム選択
    private void OnSelectItem(UI_DebrisWeaponItem debrisItem)
    {
        m_SelectedWeaponDebris = debrisItem;
        UpdateSelectedDebris();
    }

	// 右枠の再描画処理
    private void UpdateSelectedDebris()
    {
        // 武器名, 攻撃力等のパラメータは未選択なら非表示
        if (m_SelectedWeaponDebris == null)
        {
			m_WeaponName.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.Debris_SEL_WEAPON_HINT);
			m_AtkValue.text = string.Empty;
            m_DefValue.text = string.Empty;
            m_HitValue.text = string.Empty;
            m_WeaponLevel.text = string.Empty;
            m_ElmValue.text = string.Empty;
            m_ElmSpriteBg.gameObject.SetActive(false);
            m_BadValue.text = string.Empty;
            m_BadSpriteBg.gameObject.SetActive(false);

            // Here the selection is null, so Decide is hidden and its disabled variant is shown.
            m_BtnDecide.SetActive(m_SelectedWeaponDebris != null);
            m_BtnDecideDisable.SetActive(m_SelectedWeaponDebris == null);

            m_ItemSelectedMask.SetActive(false);
            if (m_WeaponModel != null)
            {
                m_WeaponModel.gameObject.SetActive(false);
                Destroy(m_WeaponModel.gameObject);
            }
            if (m_WeaponSubModel != null)
            {
                m_WeaponSubModel.gameObject.SetActive(false);
                Destroy(m_WeaponSubModel.gameObject);
            }            
            m_LastPathMain = m_LastPathSub = string.Empty;
            m_LabelWeaponSkill.text = string.Empty;
            m_RaritySprites[0].gameObject.SetActive(false);
            m_SpriteEvolFrame[0].gameObject.SetActive(false);
        }
        else
        {
            if(m_SelectedWeaponDebris.m_WeaponDebris.CanSynthesis())
            {
                m_DecideButton.SetActive(true);
            }
            // Starts the asynchronous model load; the stats below are filled without waiting for
            // it.
            ShowWeaponModelPreview(m_SelectedWeaponDebris.m_WeaponDebris);
            SetupWeaponParam(m_SelectedWeaponDebris.m_WeaponDebris);
            m_ItemSelectedMask.SetActive(true);
            m_ItemSelectedMask.transform.localPosition = m_SelectedWeaponDebris.transform.localPosition;
            m_BtnDecide.SetActive(m_SelectedWeaponDebris != null);
            m_BtnDecideDisable.SetActive(m_SelectedWeaponDebris == null);
        }
    }

    /// <summary>
    /// An empty model path leaves the current preview unchanged; a path equal to the cached one
    /// reuses the existing instance and only re-shows it and resets its rotation.
    /// </summary>
    private void ShowWeaponModelPreview(DebrisWeaponModel weaponDebris)
    {
        string pathMain = weaponDebris.GetModelPath(false);
        if(string.IsNullOrEmpty(pathMain))
        {
            return;
        }
        if (m_LastPathMain == pathMain)
        {
            m_WeaponModelParent.gameObject.SetActive(true);
            m_WeaponModelParent.localRotation = Quaternion.identity;
            return;
        }
        List<string> listPath = new List<string>();
        listPath.Add(pathMain);
        string pathSub = string.Empty;
        // Double swords also load a second model; the sub path is added only when it is not empty.
        if (weaponDebris.WeaponType == WeaponType.DoubleSword)
        {
            pathSub = WeaponModel.GetModelPath(weaponDebris.weaponId, true);
            if (!string.IsNullOrEmpty(pathSub))
            {
                listPath.Add(pathSub);
            }
        }
        // Old instances are destroyed only when the new assets arrive, so the previous preview
        // stays visible during the load; a null result leaves everything as it was.
        StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(listPath, this, (assets) =>
        {
            if (assets == null)
            {
                return;
            }
            if (m_WeaponModel != null)
            {
                Destroy(m_WeaponModel.gameObject);
                m_WeaponModel = null;
            }
            if (m_WeaponSubModel != null)
            {
                Destroy(m_WeaponSubModel.gameObject);
                m_WeaponSubModel = null;
            }
            var asset = assets.results[pathMain].asset;
            if (asset == null)
            {
                return;
            }
            m_WeaponModel = ((GameObject)Instantiate(asset)).transform;
            m_WeaponModel.parent = m_WeaponModelParent;
            Util.SetLayerInChildren(m_WeaponModel, "SystemGUI");
            m_WeaponModel.localPosition = UI_Debris.GetWeaponPosition(weaponDebris.WeaponType);
            m_WeaponModel.localScale = UI_Debris.GetWeaponScale(weaponDebris.WeaponType);
            m_WeaponModel.localRotation = UI_Debris.GetWeaponRotation(weaponDebris.WeaponType);
            // The previous main asset is unloaded only after the new one is instantiated, and only
            // when its path differs.
            if (!string.IsNullOrEmpty(m_LastPathMain) && pathMain != m_LastPathMain)
            {
                Singleton<ResourceManager>.I.Unload(m_LastPathMain, this);
            }
            m_LastPathMain = pathMain;

            switch (weaponDebris.WeaponType)
            {
                case WeaponType.DoubleSword:
                    var assetSub = assets.results[pathSub].asset;
                    if (assetSub != null)
                    {
                        m_WeaponSubModel = ((GameObject)Instantiate(assetSub)).transform;
                        m_WeaponSubModel.parent = m_WeaponModelParent;
                        Util.SetLayerInChildren(m_WeaponSubModel, "SystemGUI");
                        m_WeaponSubModel.localPosition = UI_Debris.GetWeaponSubPosition(weaponDebris.WeaponType);
                        m_WeaponSubModel.localScale = UI_Debris.GetWeaponSubScale(weaponDebris.WeaponType);
                        m_WeaponSubModel.localRotation = UI_Debris.GetWeaponSubRotation(weaponDebris.WeaponType);
                    }
                    break;
            }
            // For weapon types other than DoubleSword, pathSub is empty, so an earlier sub asset
            // is unloaded and the cached sub path becomes empty.
            if (!string.IsNullOrEmpty(m_LastPathSub) && pathSub != m_LastPathSub)
            {
                Singleton<ResourceManager>.I.Unload(m_LastPathSub, this);
            }
            m_LastPathSub = pathSub;
            m_WeaponModelParent.gameObject.SetActive(true);
            m_WeaponModelParent.localRotation = Quaternion.identity;

        }, true, false, true));
    }

    // カケラが素材に使用された処理
    private void ShowSynthesisDetail(DebrisWeaponModel weaponDebris)
    {
        if (m_WeaponSynthesisDetail == null)
        {
            GameObject obj = CNFeatureManager.I.InstantiateWithParent("Resources_CN/UI/Prefabs/Debris/UI_WeaponSynthesisDetail", this.transform);
            m_WeaponSynthesisDetail = obj.GetComponent<UI_WeaponDebrisSynthesis>();
        }
        m_WeaponSynthesisDetail.Open(weaponDebris, m_WeaponModel == null ? null : m_WeaponModel.gameObject, m_WeaponSubModel == null ? null : m_WeaponSubModel.gameObject, PlaceDebrisSynthesis, () =>
        {
            // With no model loaded (none, or its load still running) there is none to give back.
            if (m_WeaponModel == null)
            {
                return;
            }
            // Setting parent keeps the world position, so posFrom is where the detail panel left
            // the model; MoveFrom then animates from there to the default slot in 0.5 seconds.
            Vector3 posFrom;
            m_WeaponModel.parent = m_WeaponModelParent;
            posFrom = m_WeaponModel.position;
            m_WeaponModel.localScale = UI_Debris.GetWeaponScale(weaponDebris.WeaponType);
            m_WeaponModel.localRotation = UI_Debris.GetWeaponRotation(weaponDebris.WeaponType);
            m_WeaponModel.localPosition = UI_Debris.GetWeaponPosition(weaponDebris.WeaponType);
            iTween.MoveFrom(m_WeaponModel.gameObject, iTween.Hash("position", posFrom, "time", 0.5f));

            // The sub model, if any, is given back the same way, with the sub placement values.
            if (m_WeaponSubModel != null)
            {
                m_WeaponSubModel.parent = m_WeaponModelParent;
                posFrom = m_WeaponSubModel.position;
                m_WeaponSubModel.localPosition = UI_Debris.GetWeaponSubPosition(weaponDebris.WeaponType);
                m_WeaponSubModel.localScale = UI_Debris.GetWeaponSubScale(weaponDebris.WeaponType);
                m_WeaponSubModel.localRotation = UI_Debris.GetWeaponSubRotation(weaponDebris.WeaponType);
                iTween.MoveFrom(m_WeaponSubModel.gameObject, iTween.Hash("position", posFrom, "time", 0.5f));
            }
        });
    }

    /// <summary>
    /// A null fragment leaves the panel as it was.
    /// </summary>
    private void SetupWeaponParam(DebrisWeaponModel weaponDebris)
    {
        if (weaponDebris == null) return;
        m_WeaponName.text = weaponDebris.m_Weapon.name;
        m_AtkValue.text = weaponDebris.m_Weapon.atk.ToString();
        m_DefValue.text = weaponDebris.m_Weapon.def.ToString();
        m_HitValue.text = weaponDebris.m_Weapon.hit.ToString();
        // Shown as current over maximum level, e.g. "5/20".
        m_WeaponLevel.text = weaponDebris.m_Weapon.level + "/" + weaponDebris.m_Weapon.levelMax;
        if (weaponDebris.m_Weapon.HasBadStatus())
        {
            // With a bad status, shows the level message followed by statLv, plus the status icon.
            m_BadValue.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_LV) + weaponDebris.m_Weapon.statLv;
            m_BadSpriteName.spriteName = weaponDebris.m_Weapon.GetSpriteBadStatusName();
            m_BadSpriteBg.gameObject.SetActive(true);
        }
        else
        {
            m_BadValue.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_ADDEFFECT_NONE);
            m_BadSpriteBg.gameObject.SetActive(false);
        }
        if (weaponDebris.m_Weapon.HasElementDamage())
        {
            // "#,0" adds group separators and drops decimals, e.g. 1234 becomes "1,234" under a
            // comma-grouping culture.
            m_ElmValue.text = weaponDebris.m_Weapon.elemAtk.ToString("#,0");
            m_ElmSpriteName.spriteName = weaponDebris.m_Weapon.GetSpriteElementName();
            m_ElmSpriteBg.gameObject.SetActive(true);
        }
        else
        {
            m_ElmValue.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_ATTRIBUTE_EFFECT_NONE);
            m_ElmSpriteBg.gameObject.SetActive(false);
        }

        string neutralSpriteName = CNFeatureManager.I.GetRarityStarSpriteName(weaponDebris.rarity, false);

        // E.g. rarity 3 with five sprites: entries 0–2 are shown with the rarity sprite and 3–4
        // are hidden.
        for (int j = 0; j < m_RaritySprites.Length; j++)
        {
            UISprite rangeSprite = m_RaritySprites[j];
            m_RaritySprites[j].gameObject.SetActive(j < weaponDebris.rarity);

            if (j < weaponDebris.rarity)
            {
                rangeSprite.spriteName = neutralSpriteName;
            }
        }
        for (int j = 0; j < m_SpriteEvolFrame.Length; j++)
        {
            UISprite sprite = m_SpriteEvolFrame[j];
            sprite.gameObject.SetActive(j < weaponDebris.m_Weapon.evolMax);
        }

        // Uses <= so that evolStep 0 already shows one icon, and evolStep 2 shows three.
        for (int j = 0; j < m_SpriteEvolIcon.Length; j++)
        {
            UISprite sprite = m_SpriteEvolIcon[j];
            sprite.spriteName = weaponDebris.m_Weapon.GetSpriteElmName();
            sprite.gameObject.SetActive(j <= weaponDebris.m_Weapon.evolStep);
        }

        var ws_noSkillName = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.HUD_NOSKILL_L);
        // Shows the no-skill message when the first skill name is null or empty.
        m_LabelWeaponSkill.text = !string.IsNullOrEmpty(weaponDebris.m_Weapon.wsName1) ? weaponDebris.m_Weapon.wsName1 : ws_noSkillName;
    }

    /// <summary>
    /// Sends the combine request for this fragment. Player state changes only when the completion
    /// action handed to m_OnDebrisSynthesis runs, so nothing is applied if that callback is null.
    /// </summary>
    public void PlaceDebrisSynthesis(DebrisWeaponModel weaponDebris)
    {
        var param = new WeaponSynthesisResultModel.SendParam();
        param.fragment = weaponDebris.id;

        // 連打対策.
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
        // The front collider blocks input from request until response, so repeated taps cannot
        // send duplicate requests; it is lifted first in the response handler.
        Singleton<UIManager>.I.CommonUI.FrontalColliderSpriteVisible = true;
        Singleton<NetworkManager>.I.Request<WeaponSynthesisResultModel.SendParam, WeaponSynthesisResultModel>("ajax/fragment/weaponcombine", param, delegate(WeaponSynthesisResultModel ret) {

            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
            Singleton<UIManager>.I.CommonUI.FrontalColliderSpriteVisible = false;

            switch (ret.Error)
            {
                case Error.None:
                    m_WeaponSynthesisDetail.Close();
                    if (m_OnDebrisSynthesis != null)
                    {

                        // The status must be replaced before fragment_info is set, because the
                        // assignment overwrites the whole status object.
                        System.Action onCompleteAction = () =>
                        {
                            // ステータス更新.
                            GlobalDataManager.I.m_Player.status = ret.result.user_status;
                            // 武器欠片リストを更新
                            GlobalDataManager.I.m_Player.status.fragment_info = ret.result.fragment_info;

                            // When present_flag is set, the new weapon is not added to the weapon
                            // stock here.
                            if (!ret.result.present_flag)
                            {
                                GlobalDataManager.I.m_Player.stockWeapons.Add(ret.result.weapon);
                            }

                            // アイテムリストを更新
                            GlobalDataManager.I.m_Player.stockItems = ret.result.item;

                            // デッキリストから、武器リストを削除
                            GlobalDataManager.I.m_Player.RefreshDecks();

                            // ステータスウィンドウ更新
                            Singleton<OutGameManager>.I.Menu.RefreshTopMenu();

                            if (m_SelectedWeaponDebris != null)
                            {
                                // Lowers the local count by the amount used per combine, e.g. 12
                                // with a limit of 10 leaves 2, so the selected item looks right
                                // until the reload below finishes.
                                weaponDebris.num = weaponDebris.num - weaponDebris.synthesisLimitNum;
                                m_SelectedWeaponDebris.Open(weaponDebris, OnSelectItem);
                            }

                            // Reloads the fragment data and reopens the page; this clears the
                            // selection and rebuilds the grid.
                            StartCoroutine(RefreshAfterSynthesis());
                        };

                        m_OnDebrisSynthesis(weaponDebris, ret.result.present_flag, onCompleteAction);
                    }

                    break;

                // The combine-specific error shows an OK dialog with fixed text and stays on the
                // page.
                case Error.ERROR_FRAGMENT_WEAPON_COMBINE:
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, "Synthesis Failed", null, false);
                    break;

                default:
                    // Any other error shows its dialog, then changes to the out-game debris scene
                    // when it is closed.
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, (sel) => {
                        SceneManager.ChangeOutGame(OutGameManager.Scene.Debris);
                    });
                    break;
            }



        }, string.Empty, 0);
    }

    /// <summary>
    /// Waits for the cached fragment data to finish its Setup, then reopens the page with that list
    /// and the same synthesis callback.
    /// </summary>
    private IEnumerator RefreshAfterSynthesis()
    {
        yield return StartCoroutine(GAME_GLOBAL.I.CachedDebrisData.Setup(this));
        Open(GAME_GLOBAL.I.CachedDebrisData.m_WeaponDebris, m_OnDebrisSynthesis);
    }
}
