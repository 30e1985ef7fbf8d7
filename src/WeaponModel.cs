/*
 * Describes a weapon record (Param) and builds resource names from it. Static helpers turn a
 * weapon id into zero-padded prefab and thumbnail paths, fetch a default weapon for a type from
 * the global environment list, and copy skill details for four skill slots onto an existing
 * record. Param derives its type from the ten-thousands digit of wId and its evolution step from
 * the last digit. It maps type, element, rarity and status-ailment codes to sprite names or
 * localized text through MessageManager, and gathers animation clip paths for action skills by
 * walking ActionSkillTable, AttackTable and the action objects loaded by CharacterManager.
 * Instance methods mostly forward to static overloads that take the raw code, so both can be used
 * without a record.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Message;

///<summary>
///武器決定
///</summary>
public class WeaponModel : BaseModel
{
    /// <summary>
    /// Unlike the other models here, result has no initializer and stays null until assigned.
    /// </summary>
    public Param result;

    public enum WEAPON_ID
    {
        /// <summary>
        /// No weapon set (an enemy of this id takes the default weapon of its model's type).
        /// </summary>
        NONE = 0,
    }

    /// <summary>
    /// Pads the id to eight digits: 1234 gives Weapon/Prefabs/wep_00001234.prefab. With isSub, the
    /// suffix goes before the extension, giving wep_00001234_sub.prefab.
    /// </summary>
    public static string GetModelPath(int weaponId, bool isSub = false)
    {
        string path = string.Format("Weapon/Prefabs/wep_{0:D8}", weaponId);

        if (isSub)
        {
            path += "_sub";
        }

        path += ".prefab";

        return path;
    }

    public static string GetImagePath(int weaponId)
    {
        // Same eight-digit padding as GetModelPath: 1234 gives wep_00001234.png under the
        // thumbnail folder.
        return string.Format("Weapon/ThumbnailTextures/wep_{0:D8}.png", weaponId);
    }

    public static WeaponModel.Param GetDefaultWeapon(Refer.WeaponType weaponType)
    {
        GlobalDataManager gdm = Singleton<GlobalDataManager>.I;
        // Weapon types are numbered from 1, so type 1 maps to list index 0. The clamp sends
        // out-of-range types to the first or last default weapon instead of throwing.
        int index = (int)weaponType - 1;
        index = Mathf.Clamp(index, 0, gdm.m_Environment.defaultWeapons.weapons.Count - 1);
        // Returns the list's own instance, not a copy, so changing the result changes the stored
        // default for every later caller.
        WeaponModel.Param _param = gdm.m_Environment.defaultWeapons.weapons[index];
        return _param;
    }

    /// <summary>
    /// 武器スキルの詳細情報を反映する
    /// </summary>
    public static WeaponModel.Param AddDetails(WeaponModel.Param p, DeckUserCardDetailWeaponSkillModel.WeaponDetail detail)
    {
        // A null detail leaves the record untouched; otherwise p is changed in place and the same
        // reference is returned.
        if (detail == null)
        {
            return p;
        }

        // Per slot, only the id, description, SP, range, cancel, recast and hit flag are copied;
        // names, types, powers and the wsNum values keep what p already had.
        p.wsId1 = detail.wsId1;
        p.wsDesc1 = detail.wsDesc1;
        p.wsSp1 = detail.wsSp1;
        p.wsRange1 = detail.wsRange1;
        p.wsCancel1 = detail.wsCancel1;
        p.wsRecast1 = detail.wsRecast1;
        p.wsHitFlg1 = detail.wsHitFlg1;

        p.wsId2 = detail.wsId2;
        p.wsDesc2 = detail.wsDesc2;
        p.wsSp2 = detail.wsSp2;
        p.wsRange2 = detail.wsRange2;
        p.wsCancel2 = detail.wsCancel2;
        p.wsRecast2 = detail.wsRecast2;
        p.wsHitFlg2 = detail.wsHitFlg2;

        // Slots 3 and 4 store ids as XorInt, hence the explicit casts, while slots 1 and 2 are
        // plain ints.
        p.wsId3 = (XorInt)detail.wsId3;
        p.wsDesc3 = detail.wsDesc3;
        p.wsSp3 = detail.wsSp3;
        p.wsRange3 = detail.wsRange3;
        p.wsCancel3 = detail.wsCancel3;
        p.wsRecast3 = detail.wsRecast3;
        p.wsHitFlg3 = detail.wsHitFlg3;

        p.wsId4 = (XorInt)detail.wsId4;
        p.wsDesc4 = detail.wsDesc4;
        p.wsSp4 = detail.wsSp4;
        p.wsRange4 = detail.wsRange4;
        p.wsCancel4 = detail.wsCancel4;
        p.wsRecast4 = detail.wsRecast4;
        p.wsHitFlg4 = detail.wsHitFlg4;

        return p;
    }

    [Serializable]
    public class Param
    {
        private const string motionPath = "Character/Animations/Player/";
        private const string motionExtention = ".anim";

        public int wId;
        public string uwId = 0.ToString();
        public string name = string.Empty;
        public int rar;
        public int level;
        public int levelMax;
        public int cMoney;
        public int sMoney;
        public List<ItemModel.Param> itemCost = new List<ItemModel.Param>();
        public int eMoney;
        public int evolMax;
        public int evolve;
        public string evolveName;
        public bool favorite;
        public int abil;
        public int elem;
        public int elemAtk;
        public int knockBack;
        public int faint;
        public int stat;
        public int statLv;
        public int statGain;
        public int statVal1;
        public int statVal2;
        public int atk;
        public int def;
        public int hit;
        public int agi;
        public int wsType1;
        public int wsId1;
        public string wsName1;
        public string wsDesc1;
        public int wsDType1;
        public XorInt wsPType1;
        public XorInt wsNum11;
        public XorInt wsNum21;
        public XorInt wsNum31;
        public XorInt wsNum41;
        public int wsSp1;
        public float wsRange1;
        public int wsCancel1;
        public int wsRecast1;
        public int wsHitFlg1;					//!< 武器スキルのヒットフラグ AT_RAW or 0
        public float wsPower1;					//!< 武器スキルの攻撃倍率
        public int weaponSkillCategory1 = -1;	//!< 武器スキルの分類(無印, SR, SSRを区別)
        public int wsType2;
        public int wsId2;
        public string wsName2;
        public string wsDesc2;
        public int wsDType2;
        public XorInt wsPType2;
        public XorInt wsNum12;
        public XorInt wsNum22;
        public XorInt wsNum32;
        public XorInt wsNum42;
        public int wsSp2;
        public float wsRange2;
        public int wsCancel2;
        public int wsRecast2;
        public int wsHitFlg2;
        public float wsPower2;					//!< 同上(以下同様)
        public int wsType3;
        public XorInt wsId3;
        public string wsName3;
        public string wsDesc3;
        public int wsDType3;
        public XorInt wsPType3;
        public XorInt wsNum13;
        public XorInt wsNum23;
        public XorInt wsNum33;
        public XorInt wsNum43;
        public int wsSp3;
        public float wsRange3;
        public int wsCancel3;
        public int wsRecast3;
        public int wsHitFlg3;
        public float wsPower3;					//!< 同上(以下同様)
        public int wsType4;
        public XorInt wsId4;
        public string wsName4;
        public string wsDesc4;
        public int wsDType4;
        public XorInt wsPType4;
        public XorInt wsNum14;
        public XorInt wsNum24;
        public XorInt wsNum34;
        public XorInt wsNum44;
        public XorInt wsNum51 = (XorInt)(-1);
        public XorInt wsNum61 = (XorInt)(-1);
        public XorInt wsNum52 = (XorInt)(-1);
        public XorInt wsNum62 = (XorInt)(-1);
        public XorInt wsNum53 = (XorInt)(-1);
        public XorInt wsNum63 = (XorInt)(-1);
        public XorInt wsNum54 = (XorInt)(-1);
        public XorInt wsNum64 = (XorInt)(-1);
        public int wsSp4;
        public float wsRange4;
        public int wsCancel4;
        public int wsRecast4;
        public int wsHitFlg4;
        public float wsPower4;					//!< 同上(以下同様)
        public int tradeType;					//!< 交換の可否 (0: 対象外, 1: 交換対象, 2: 選択済み)

        public Param()
        {
            // wId starts at -1, so a fresh record gives WeaponType 0 and evolStep -1, because C#
            // remainders keep the sign of the dividend.
            this.wId = -1;
        }

		public ulong UwId
		{
			get
			{
				// ulong.Parse throws on empty or non-numeric text; the field starts as "0", so a
				// fresh record parses to 0.
				return ulong.Parse(this.uwId);
			}
			set
			{
				this.uwId = value.ToString();
			}
		}

        /// <summary>
        /// Last decimal digit of wId: 123456 gives 6.
        /// </summary>
        public int evolStep { get { return this.wId % 10; } }

        /// <summary>
        /// True if any of the four slots has a nonzero type, wherever it sits.
        /// </summary>
        public bool HasWewponSkill
        {
            get { return (wsType1 != 0 || wsType2 != 0 || wsType3 != 0 || wsType4 != 0); }
        }

        public int SkillCount
        {
            get
            {
                // Counts only leading filled slots and stops at the first zero type, so types 1,
                // 0, 1, 0 give 1 even though HasWewponSkill is true.
                int wskCnt = 0;
                if (wsType1 == 0) return wskCnt;
                wskCnt++;
                if (wsType2 == 0) return wskCnt;
                wskCnt++;
                if (wsType3 == 0) return wskCnt;
                wskCnt++;
                if (wsType4 == 0) return wskCnt;
                wskCnt++;
                return wskCnt;
            }
        }

        public enum TradeType
        {
            NotCovered = 0, //交換対象外
            IsTarget,       //交換対象
            IsExchanged,    //選択済み
        }

        public TradeType mTradeType { 
            get {
                // Only 1 and 2 map to named states; 0 and any unknown code read as NotCovered.
                switch (this.tradeType) {
                case 1:
                    return TradeType.IsTarget;
                case 2:
                    return TradeType.IsExchanged;
                default:
                    return TradeType.NotCovered;
                }
            } 
        }

        public bool IsValidDetail()
        {
            // Returns true without inspecting any field.
            return true;
        }

        public int weaponId { get { return this.wId; } set { this.wId = value; } }
        public int rarity { get { return this.rar; } set { this.rar = value; } }
        public int attack { get { return this.atk; } set { this.atk = value; } }
        public int defense { get { return this.def; } set { this.def = value; } }

        public Refer.WeaponType WeaponType
        {
            // Ten-thousands digit of wId: 123456 / 10000 = 12, and 12 % 10 = 2, so the type is the
            // enum value 2.
            get{ return (Refer.WeaponType)(this.wId / 10000 % 10); }
        }

        public Refer.WeaponAttribute WeaponAttribute
        {
            get
            {
                return (Refer.WeaponAttribute)this.abil;
            }
        }

        public Refer.WeaponAttribute AttackType
        {
            get
            {
                // Same value as WeaponAttribute under another name.
                return WeaponAttribute;
            }
        }

        public string GetModelPath( bool isSub = false )
        {
            return WeaponModel.GetModelPath(wId, isSub);
        }

        public string GetImagePath()
        {
            return WeaponModel.GetImagePath(wId);
        }

        public string GetSpriteBGName()
        {
            return GetSpriteBGName(WeaponType);
        }

        public string GetOccupationName()
        {
            return GetOccupationName(WeaponType);
        }

        public static string GetOccupationName(Refer.WeaponType weaponType)
        {
            // Starts with the sword text, so types without a case, including DoubleSword and
            // RiderLance, return the sword name.
            string name = Singleton<MessageManager>.I.GetMessage(Common_msg.CMN_SWORD);

            switch (weaponType)
            {
            case Refer.WeaponType.Axe:
                name = Singleton<MessageManager>.I.GetMessage(Common_msg.CMN_AXE);
                break;
            case Refer.WeaponType.Bow:
                name = Singleton<MessageManager>.I.GetMessage(Common_msg.CMN_ARROW);
                break;
            case Refer.WeaponType.Glove:
                name = Singleton<MessageManager>.I.GetMessage(Common_msg.CMN_GLOVE);
                break;
            case Refer.WeaponType.Rod:
                name = Singleton<MessageManager>.I.GetMessage(Common_msg.CMN_ROD);
                break;
            case Refer.WeaponType.Spear:
                name = Singleton<MessageManager>.I.GetMessage(Common_msg.CMN_LANCE);
                break;
            case Refer.WeaponType.Sword:
                name = Singleton<MessageManager>.I.GetMessage(Common_msg.CMN_SWORD);
                break;
            }

            return name;
        }

        /// <summary>
        /// 武器タイプごとに背景スプライト名を返す
        /// </summary>
        /// <returns>背景スプライト名</returns>
        /// <param name="type">Type.</param>
        public static string GetSpriteBGName(Refer.WeaponType type)
        {
            // The default label shares the Sword branch, so any unlisted type gets the sword
            // frame.
            switch (type)
            {
            default:
            case Refer.WeaponType.Sword:
                return "pl_weaponframe_swd";
            case Refer.WeaponType.Glove:
                return "pl_weaponframe_glv";
            case Refer.WeaponType.Axe:
                return "pl_weaponframe_axe";
            case Refer.WeaponType.Spear:
                return "pl_weaponframe_lnc";
            case Refer.WeaponType.Bow:
                return "pl_weaponframe_bow";
            case Refer.WeaponType.Rod:
                return "pl_weaponframe_rod";
			case Refer.WeaponType.DoubleSword:
				return "pl_weaponframe_wswd";
			case Refer.WeaponType.RiderLance:
				return "pl_weaponframe_ride";
            }
        }

        /// <summary>
        /// 武器タイプごとに武器スプライト名を返す
        /// </summary>
        /// <returns>武器スプライト名</returns>
        public string GetSpriteElmName()
        {
            return GetSpriteElmName(WeaponType);
        }

        /// <summary>
        /// 武器タイプごとに武器スプライト名を返す
        /// </summary>
        /// <returns>武器スプライト名</returns>
        /// <param name="type">Type.</param>
        public static string GetSpriteElmName(Refer.WeaponType type)
        {
            // Same fallback as GetSpriteBGName: unlisted types get the sword sprite.
            switch (type)
            {
            default:
            case Refer.WeaponType.Sword:
                return "elm_swd";
            case Refer.WeaponType.Glove:
                return "elm_glv";
            case Refer.WeaponType.Axe:
                return "elm_axe";
            case Refer.WeaponType.Spear:
                return "elm_lnc";
            case Refer.WeaponType.Bow:
                return "elm_bow";
            case Refer.WeaponType.Rod:
                return "elm_rod";
			case Refer.WeaponType.DoubleSword:
				return "elm_wswd";
			case Refer.WeaponType.RiderLance:
				return "elm_ride";
            }
        }

        public string GetRarityStarSpriteName(bool isLargeSize = false)
        {
            // Rarity is padded to two digits: 3 gives icn_raritystar_03, or icn_raritystar_m_03
            // for the large size.
            return (isLargeSize) ? string.Format("icn_raritystar_m_{0:00}", this.rarity) : string.Format("icn_raritystar_{0:00}", this.rarity);
        }

        public string GetRarityFrameSpriteName()
        {
            // Rarity 4 and below, including 0 and negatives, uses the normal frame; 5 and up uses
            // the rare one.
            return (this.rarity <= 4) ? "pl_weaponframe_normal" : "pl_weaponframe_rare";
        }

        public string GetSpriteElementName()
        {
            return GetSpriteElementName(elem);
        }

        public static string GetSpriteElementName(int value)
        {
            // Codes 1 to 5 map to element text sprites, and 0 or anything else gives an empty
            // name, matching the range HasElementDamage accepts.
            switch (value)
            {
            case 1:
                return "txt_fire";
            case 2:
                return "txt_water";
            case 3:
                return "txt_thunder";
            case 4:
                return "txt_dark";
            case 5:
                return "txt_light";
            default:
                return string.Empty;
            }
        }

        public bool HasElementDamage()
        {
            return HasElementDamage(elem);
        }

        public static bool HasElementDamage(int value)
        {
            // True only for 1 through 5, the codes that GetSpriteElementName names.
            return (0 < value && value <= 5);
        }

        public string GetBadStatusLvText()
        {
            return GetBadStatusLvText(this.statLv);
        }

        public static string GetBadStatusLvText(int _statLv)
        {
            string levelString = Singleton<MessageManager>.I.GetMessage(Common_msg.CMN_LV);
            // The level is right-aligned to width 2, so 5 becomes the prefix followed by a space
            // and 5, while 12 fills both places.
            return string.Format("{0}{1,2}", levelString, _statLv);
        }

        public string GetBadStatusName()
        {
            return GetBadStatusName(this.stat);
        }

        public static string GetBadStatusName(int value)
        {
            // LoaderManager破棄後にアクセスする場合があるため抜ける
            if (!Singleton<MessageManager>.IsValid())
            {
                return string.Empty;
            }

            // DarkPoison and Sleep have sprite names in GetSpriteBadStatusName but no case here,
            // so they fall to the none text along with unknown codes.
            switch (value)
            {
                case (int)Refer.StatusAilment.Burning:
                    return Singleton<MessageManager>.I.GetMessage(Common_msg.WEAPON_ADDEFFECT_BURNING);
                case (int)Refer.StatusAilment.Slowdown:
                    return Singleton<MessageManager>.I.GetMessage(Common_msg.WEAPON_ADDEFFECT_SLOWDOWN);
                case (int)Refer.StatusAilment.Shock:
                    return Singleton<MessageManager>.I.GetMessage(Common_msg.WEAPON_ADDEFFECT_SHOCK);
                case (int)Refer.StatusAilment.Poison:
                    return Singleton<MessageManager>.I.GetMessage(Common_msg.WEAPON_ADDEFFECT_POISON);
                case (int)Refer.StatusAilment.Darkness:
                    return Singleton<MessageManager>.I.GetMessage(Common_msg.WEAPON_ADDEFFECT_DARKNESS);
                case (int)Refer.StatusAilment.Freeze:
                    return Singleton<MessageManager>.I.GetMessage(Common_msg.WEAPON_ADDEFFECT_FREEZE);
                case (int)Refer.StatusAilment.DevilFreeze:
                    return Singleton<MessageManager>.I.GetMessage(Common_msg.WEAPON_ADDEFFECT_DEVIL_FREEZE);
                default:
                    return Singleton<MessageManager>.I.GetMessage(Common_msg.WEAPON_ADDEFFECT_NONE);
            }
        }

        public string GetSpriteBadStatusName()
        {
            return GetSpriteBadStatusName(this.stat);
        }

        public static string GetSpriteBadStatusName(int value)
        {
            switch (value)
            {
                case (int)Refer.StatusAilment.Burning:
                    return "txt_burning";
                case (int)Refer.StatusAilment.Slowdown:
                    return "txt_slow";
                case (int)Refer.StatusAilment.Shock:
                    return "txt_shock";
                case (int)Refer.StatusAilment.Poison:
                    return "txt_poison";
                case (int)Refer.StatusAilment.Darkness:
                    return "txt_darkness";
                case (int)Refer.StatusAilment.Freeze:
                    return "txt_freeze";
                // DarkPoison reuses the plain poison sprite.
                case (int)Refer.StatusAilment.DarkPoison:
                    return "txt_poison";
                case (int)Refer.StatusAilment.Sleep:
                    return "txt_sleep";
                case (int)Refer.StatusAilment.DevilFreeze:
                    return "txt_devil_freeze";
                default:
                    return string.Empty;
            }
        }

        public bool HasBadStatus()
        {
            return HasBadStatus(this.stat);
        }

        public static bool HasBadStatus(int value)
        {
            // Any positive code counts, even one with no name or sprite mapping.
            return (0 < value);
        }

        public System.Collections.Generic.List<string> GetMotionPathInGame()
        {
            // This local list hides the motionPath folder constant inside this method only;
            // AddActionSkillMotionPath still sees the constant.
            List<string> motionPath = new List<string>();

            // Only slots with type 1 contribute. Paths are appended in slot order 1 to 4, and
            // duplicates across slots are kept.
            if (this.wsType1 == 1)
            {
                AddActionSkillMotionPath(this.wsId1, motionPath);
            }

            if (this.wsType2 == 1)
            {
                AddActionSkillMotionPath(this.wsId2, motionPath);
            }

            if (this.wsType3 == 1)
            {
                AddActionSkillMotionPath((int)this.wsId3, motionPath);
            }

            if (this.wsType4 == 1)
            {
                AddActionSkillMotionPath((int)this.wsId4, motionPath);
            }

            return motionPath;
        }

        private void AddActionSkillMotionPath(int actionSkillId, List<string> list)
        {
            // Unknown skill ids add nothing, and unknown attack ids and actions that fail to load
            // are skipped one by one.
            if (ActionSkillTable.Datas.ContainsKey(actionSkillId))
            {
                ActionSkillTable.Data actionSkill = ActionSkillTable.Datas[actionSkillId];

                foreach (int attackId in actionSkill.attackIds)
                {
                    if (AttackTable.Datas.ContainsKey(attackId) == false)
                    {
                        continue;
                    }

                    // Loads through CharacterManager once per attack, and the loaded object is
                    // cast to ActionObjectTable.
                    UnityEngine.Object loadObject = Singleton<CharacterManager>.I.LoadAction(AttackTable.Datas[attackId].actionId);

                    if (loadObject != null)
                    {
                        ActionObjectTable actActionTable = (ActionObjectTable)loadObject;

                        foreach (ActionObject actionObject in actActionTable.actionObjects)
                        {
                            // Entries without an animation name add neither the base path nor tap
                            // variants.
                            if (string.IsNullOrEmpty(actionObject.animeName))
                            {
                                continue;
                            }

                            // Base clip path: an animeName of atk01 gives
                            // Character/Animations/Player/atk01.anim.
                            list.Add(motionPath + actionObject.animeName + motionExtention);

                            if (actionSkill.Touchable && actionObject != null)
                            {
                                // Touchable skills add their tap clips right after each base clip;
                                // a TouchActionLength of 0 or less adds none.
                                for (int i = 0; i < actionSkill.TouchActionLength; i++)
                                {
                                    // Tap variant paths use the same folder and extension,
                                    // indexed from 0 to TouchActionLength - 1.
                                    string path = motionPath + actionObject.animeName + "_tap_" + i + motionExtention;
                                    list.Add(path);
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
