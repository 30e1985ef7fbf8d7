/*
 * Decides whether units and decks meet a quest's party restriction. mainType selects the rule,
 * checkVal holds a numeric limit, and subType holds hyphen-separated tokens that each check parses
 * again on every call. IsUnitRestricted sends a unit to one Available check and negates the
 * answer, and IsDeckRestricted applies that to every hand unit. Each Available method returns true
 * when the restriction is of another type. In four-player coop, reported by CoopManager, the cost
 * check and unique-weapon check stop looking at the whole deck.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class QuestRestrict
{
    /// <summary>
    /// Separator between subType tokens, as in "1-3-5".
    /// </summary>
    private char SUB_TYPE_SEPARATE = '-';

    public enum RestrictMainType
    {
        NONE = 0,
        // 武器制限
        WEAPON_ONLY = 1,
        // コスト制限
        COST = 2,
        // レアリティ制限
        RARITY = 3,
        // 被写体の種族でカードレベル制限
        CARD_LEVEL_ONLY = 4,
        // 被写体の種族限定
        TRIBE_ONLY = 5,
        // 武器が被らない限定
        WEAPON_UNIQUE_ONLY = 6,
        // 被写体の種族と武器の組み合わせ限定
        WEAPON_TRIBE_ONLY = 7,
    }

    public int id;

    public int mainType;

    public string subType = string.Empty;

    public int checkVal;

    public string text = string.Empty;

    public RestrictMainType MainType
    {
        get
        {
            return (RestrictMainType)this.mainType;
        }
    }

    /// <summary>
    /// Empty unless the type is WEAPON_ONLY. Tokens that are not integers are skipped, so "1-x-4"
    /// yields weapon types 1 and 4.
    /// </summary>
    public List<Refer.WeaponType> AvailableWeaponTypes
    {
        get
        {
            var typeList = new List<Refer.WeaponType>();
            // 武器指定の場合
            if (MainType == RestrictMainType.WEAPON_ONLY)
            {
                // 合言葉から指定武器タイプ取得する
                string[] subTypeArray = this.subType.Split(this.SUB_TYPE_SEPARATE);
                foreach (string str in subTypeArray)
                {
                    int intType = 0;
                    // 変換成功なら
                    if (int.TryParse(str, out intType))
                    {
                        // 武器タイプのリストに追加
                        typeList.Add((Refer.WeaponType)intType);
                    }
                }
            }
            return typeList;
        }
    }

    /// <summary>
    /// Returns true when the unit breaks the rule; NONE and unlisted types restrict nothing.
    /// </summary>
    public bool IsUnitRestricted(UnitModel.Param unit, DeckModel.Param deck)
    {
        switch (this.MainType)
        {
            case RestrictMainType.WEAPON_ONLY:
                return !this.AvailableWeaponTypes.Contains(unit.Card.WeaponType);
            case RestrictMainType.COST:
                return !this.AvailableCost(unit, deck);
            case RestrictMainType.RARITY:
                return !this.AvailableRarity(unit);
            case RestrictMainType.CARD_LEVEL_ONLY:
                return !this.AvailableCardLevel(unit);
            case RestrictMainType.TRIBE_ONLY:
                return !this.AvailableTribe(unit);
            case RestrictMainType.WEAPON_UNIQUE_ONLY:
                return !this.AvailableWeaponUnique(unit, deck);
            case RestrictMainType.WEAPON_TRIBE_ONLY:
                return !this.AvailableWeaponTribe(unit);
        }
        return false;
    }

    // コスト制限
    public bool AvailableCost(UnitModel.Param unit, DeckModel.Param deck)
    {
        if(this.MainType != RestrictMainType.COST)
        {
            return true;
        }
        // In four-player coop only this unit's cost is checked; otherwise all hand unit costs are
        // summed. For example, a checkVal of 30 with hand costs 10, 12 and 9 (total 31) fails.
        int restrictedCost = 0;

        // 4人協力プレイの場合
        if ( CoopManager.I.IsCoop4 )
        {
            restrictedCost = unit.Card.cost;
        }
        else
        {
            // 選択されているカードの合計コストを計算
            foreach(UnitModel.Param item in deck.HandUnits)
            {
                restrictedCost += item.Card.cost;
            }
        }
        bool available = this.checkVal >= restrictedCost;
        return available;
    }

    // レアリティ制限
    public bool AvailableRarity(UnitModel.Param unit)
    {
        if(this.MainType != RestrictMainType.RARITY)
        {
            return true;
        }
        // Rarity passes at or below checkVal: a limit of 4 admits rarity 4 but not 5.
        bool available = this.checkVal >= unit.Card.rarity;
        return available;
    }

    // 被写体の種族でカードレベル制限
    public bool AvailableCardLevel(UnitModel.Param unit)
    {
        if(this.MainType != RestrictMainType.CARD_LEVEL_ONLY)
        {
            return true;
        }

        var cardList = new List<CardLevel>();

        var cardIds = new List<int>();
        var cardLevels = new List<int>();


        // subType alternates card id and minimum level, so "101-20-102-30" pairs card 101 with
        // level 20 and card 102 with level 30.
        string[] subTypeArray = this.subType.Split(this.SUB_TYPE_SEPARATE);

        int count = 0;
        // カード種類、レベル制限値、が交互に入っている
        foreach(var str in subTypeArray)
        {
            int intType = 0;
            // カードIDと制限レベルをリストに分けて入れる
            if (int.TryParse(str, out intType))
            {
                switch(count % 2)
                {
                    // カードID
                    case 0:
                        cardIds.Add(intType);
                        break;
                    // 制限レベル
                    case 1:
                        cardLevels.Add(intType);
                        break;
                }
            }
            // count advances even for tokens that fail to parse, so a bad token shifts later
            // tokens between the id list and the level list.
            ++count;
        }

        // カードとレベルの数が異なる場合（ほとんどあり得ないはず...）
        if(cardIds.Count != cardLevels.Count)
        {
            // Unequal counts lift the restriction entirely.
            return true;
        }

        // カードIDとレベルをくっつけてオブジェクト化する
        for(int i = 0; i < cardIds.Count; ++i)
        {
            var card = new CardLevel();
            card.card = cardIds[i];
            card.level = cardLevels[i];
            cardList.Add(card);
        }
        // ユニットのカードIDとレベルが指定カードと一致すか
        var result = (cardList.Find(o => o.card == unit.Card.cId && o.level <= unit.Level) == null) ? false : true;
        // A unit passes only if its card id is listed and its level reaches that card's value.
        // With card 102 at 30, a level-35 copy passes and a level-25 copy fails. An empty or
        // unparsable subType leaves the list empty, so every unit fails.
        return result;
    }

    /// <summary>
    /// Passes when the card has at least one tribe listed in subType; an empty list fails every
    /// unit.
    /// </summary>
    public bool AvailableTribe(UnitModel.Param unit)
    {
        if (this.MainType != RestrictMainType.TRIBE_ONLY)
        {
            return true;
        }
        var tribeList = new List<int>();

        string[] tribeTypeArray = subType.Split(this.SUB_TYPE_SEPARATE);

        foreach ( var str in tribeTypeArray )
        {
            int tribeType = 0;
            // 変換成功なら
            if (int.TryParse(str, out tribeType))
            {
                tribeList.Add(tribeType);
            }
        }
        foreach(int tribe in tribeList)
        {
            // カードが種族を持っているか調べる
            if ( unit.Card.IsTribe( tribe ) )
            {
                return true;
            }
        }
        return false;
    }

    // 武器が被らない限定
    public bool AvailableWeaponUnique(UnitModel.Param unit, DeckModel.Param deck)
    {
        if (this.MainType != RestrictMainType.WEAPON_UNIQUE_ONLY)
        {
            return true;
        }

        bool available = true;

        // 4人協力プレイの場合はチェックしない
        if (CoopManager.I.IsCoop4)
        {
        }
        else
        {
            // Fails when any other hand card with a different card id shares this unit's weapon
            // type. Cards with the same id, including the unit itself, are ignored.
            foreach(var u in deck.HandUnits)
            {
                if(u.Card.cId != unit.Card.cId
                    && u.Card.WeaponType == unit.Card.WeaponType)
                {
                    available = false;
                }
            }
        }
        return available;
    }

    /// <summary>
    /// subType mixes keywords and numbers. "weapon" sends the following numbers to the weapon list
    /// and "tribe" to the tribe list, and any other word drops numbers until the next keyword. So
    /// "weapon-1-2-tribe-5" allows weapon type 1 or 2 together with tribe 5, and numbers before the
    /// first keyword are lost.
    /// </summary>
    public bool AvailableWeaponTribe(UnitModel.Param unit)
    {
        if(this.MainType != RestrictMainType.WEAPON_TRIBE_ONLY)
        {
            return true;
        }

        var typeList = new List<Refer.WeaponType>();
        var tribeList = new List<int>();
        bool switchWeapon = false;
        bool switchTribe = false;

        string[] subTypeArray = subType.Split(this.SUB_TYPE_SEPARATE);

        foreach (string typeStr in subTypeArray)
        {
            int intType = 0;
            // 変換成功なら
            if (int.TryParse(typeStr, out intType))
            {
                // スイッチがオンだったら武器の種類
                if (switchWeapon)
                {
                    typeList.Add((Refer.WeaponType)intType);
                }
                // スイッチがオンだったら種族
                else if (switchTribe)
                {
                    tribeList.Add(intType);
                }
            }
                // 武器タイプ指定かテーマ指定
            else
            {
                switch (typeStr)
                {
                    // 武器のスイッチだったら
                    case ("weapon"):
                        switchWeapon = true;
                        switchTribe = false;
                        break;
                    case ("tribe"):
                        switchWeapon = false;
                        switchTribe = true;
                        break;
                    default:
                        switchWeapon = false;
                        switchTribe = false;
                        break;
                }
            }
        }

        // 対象の武器がリストにあるかどうか
        bool available = false;
        // Both must match: the weapon type must be listed and the card must have one of the listed
        // tribes.
        if (typeList.Contains(unit.Card.WeaponType))
        {
            // 対象の種族がリストにあるかどうか
            foreach (int tribeId in tribeList)
            {
                if (unit.Card.IsTribe(tribeId))
                {
                    available = true;
                    break;
                }
            }
        }
        return available;
    }

    /// <summary>
    /// Returns true at the first hand unit that breaks the rule; types at or below zero never
    /// restrict.
    /// </summary>
    public bool IsDeckRestricted(DeckModel.Param deck)
    {
        // 制限の種類がある場合
        if((int)MainType > 0)
        {
            foreach(var u in deck.HandUnits)
            {
                if(this.IsUnitRestricted(u, deck))
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Pairs a card id with its minimum level for AvailableCardLevel.
    /// </summary>
    private class CardLevel
    {
        public int card;
        public int level;
    }
}
