/*
 * Wraps master-data rows for card, weapon and rune fragments in models that expose their fields,
 * synthesis cost and checks against the player's stock. Each model keeps its raw row, falling back
 * to a default row when given null, and owns a SythesisCost that the loaders fill with receipt
 * rows and then total. SynthesisReceiptModel is one such row, and SythesisCost sums its gold and
 * soul amounts. Card and weapon models also hold the preview card or weapon linked after the
 * server reply.
 */
using System;
using System.Linq;
using System.Collections.Generic;

public class DebrisCardModel
{
    public class CardParam
    {
        public int id;
        public string fragmentName;
        public int cardId;
        public int rarity;
        /// <summary>
        /// Defaults to 1, so a card fragment with no row can be synthesized from a single piece.
        /// </summary>
        public int combindNeedCount = 1;
        public int receipt;
        public int rainbowExp;
    }

    CardParam m_DebrisRaw = new CardParam();
    public SythesisCost m_SythesisCost = new SythesisCost();
    public int num;
    public int obtainTime;
    public CardModel.Param m_Card = new CardModel.Param();

    private UnitModel.Param m_FakeUnit;

    /// <summary>
    /// A null row keeps the default CardParam, so every getter returns default values instead of
    /// failing.
    /// </summary>
    public DebrisCardModel(CardParam rawData = null)
    {
        if (rawData != null)
        {
            m_DebrisRaw = rawData;
        }
    }

    //CopyConstructor
	public DebrisCardModel(DebrisCardModel rawDebris)
    {
		// Takes the source's raw row and SythesisCost object by reference, so cost changes show in
		// both; the fake unit is left null and built on first read of Unit. A null source leaves
		// every field at its default.
		if (rawDebris != null)
		{
			m_DebrisRaw 	= rawDebris.m_DebrisRaw;
	        m_SythesisCost 	= rawDebris.m_SythesisCost;
	        m_Card 			= rawDebris.m_Card;
	        num 			= rawDebris.num;
	        obtainTime 		= rawDebris.obtainTime;
		}
    }

	public int id
	{
		get{return m_DebrisRaw.id;}
	}
    public int cardId
    {
        get { return m_DebrisRaw.cardId; }
    }
    public int modelId
    {
        // Falls back to model id 1 when m_Card is null.
        get { return m_Card != null ? m_Card.modelId : 1; }
    }
    public int motionType
    {
        get { return (int)m_Card.motionType; }
    }
    public string debrisName
    {
        get { return m_DebrisRaw.fragmentName; }
    }
    public int rarity
    {
        get { return m_DebrisRaw.rarity; }
    }
    public int synthesisLimitNum
    {
        get { return m_DebrisRaw.combindNeedCount; }
    }

    public int RainbowExp
    {
        get
        {
            return m_DebrisRaw.rainbowExp;
        }
    }

    public int receiptId
    {
        get { return m_DebrisRaw.receipt; }
    }
    
	/// <summary>
	/// Built once on first read from whatever m_Card is at that moment; a later change of m_Card
	/// does not update it.
	/// </summary>
	public UnitModel.Param Unit
	{
		get
		{
			if (m_FakeUnit == null)
			{
				SetupDebrisUnit();
			}
			return m_FakeUnit;
		}
	}
	
	private void SetupDebrisUnit()
	{
		m_FakeUnit =  new UnitModel.Param();
		m_FakeUnit.Card = m_Card;
		// The unit carries the default weapon for the card's weapon type.
		m_FakeUnit.Weapon = WeaponModel.GetDefaultWeapon(m_FakeUnit.Card.WeaponType);
	}

    public string GetImagePath()
    {
        return CardModel.Param.GetImagePath(
            CardModel.Param.ImageKind.Icon, 
            cardId);
    }

    public string GetWeaponIconSpriteName()
    {
        return CardModel.Param.GetWeaponIconSpriteName(cardId);
    }
	
	public string GetModelPath()
	{
		return CardModel.Param.GetModelPath(modelId, CardModel.Param.JobStyleScene.None);
	}

    public bool IsCardExist()
    {
        var cards = GlobalDataManager.I.m_Player.stockCards.FindAll(card =>
        {
            // Ignores the last digit of the id when matching, e.g. 10523 and 10527 both reduce to
            // 10520, so any stocked variant counts.
            return (card.cardId - (card.cardId % 10)) == (cardId - (cardId % 10));
        });
        return cards.Count > 0;
    }

    public bool CanSynthesis()
    {
        // Example: 3 pieces against a needed count of 3 is enough; 2 is not.
        return num >= synthesisLimitNum;
    }
}

public class DebrisWeaponModel
{
    public class WeaponParam
    {
        public int id;
        public string fragmentName;
        public int weaponId;
        public int rarity;
        public int needCount;
        public int receipt;
    }

    WeaponParam m_DebrisRaw = new WeaponParam();
    public SythesisCost m_SythesisCost = new SythesisCost();
    public int num;
    public int obtainTime;
    public WeaponModel.Param m_Weapon = new WeaponModel.Param();

    public DebrisWeaponModel(WeaponParam rawData = null)
    {
        if (rawData != null)
        {
            m_DebrisRaw = rawData;
        }
    }

	public int id
	{
		get{return m_DebrisRaw.id;}
	}
    public string debrisName
    {
        get { return m_DebrisRaw.fragmentName; }
    }
    public int weaponId
    {
        get { return m_DebrisRaw.weaponId; }
    }
    public int rarity
    {
        get { return m_DebrisRaw.rarity; }
    }
    public int synthesisLimitNum
    {
        get { return m_DebrisRaw.needCount; }
    }
    public int receiptId
    {
        get { return m_DebrisRaw.receipt; }
    }

    public Refer.WeaponType WeaponType
    {
        // Takes the fifth digit from the right of the weapon id, e.g. 123456 / 10000 = 12, and 12
        // % 10 = 2.
        get { return (Refer.WeaponType)((weaponId / 10000) % 10); }
    }
    
	public string GetElmIconSpriteName()
    {
        return WeaponModel.Param.GetSpriteElmName(WeaponType);
    }
   
    public string GetModelPath(bool isSub = false)
    {
        return WeaponModel.GetModelPath(weaponId, isSub);
    }

    public string GetImagePath()
    {
        return WeaponModel.GetImagePath(weaponId);
    }

    public bool CanSynthesis()
    {
        return num >= synthesisLimitNum;
    }

    public bool IsWeaponExist()
    {
        var weapons = GlobalDataManager.I.m_Player.stockWeapons.FindAll(weapon =>
        {
            // Unlike the card check, this matches the exact weapon id.
            return weapon.wId == weaponId;
        });
        return weapons.Count > 0;
    }
}

public class DebrisRuneModel
{
    public class RuneParam
    {
        public int id;
        public int runeId;
        public int fragmentRarity;
        public int needCount;
        public int receiptId;
    }

    RuneParam m_RuneRaw = new RuneParam();
    public SythesisCost m_SythesisCost = new SythesisCost();

    public DebrisRuneModel(RuneParam rawData = null)
    {
        if (rawData != null)
        {
            m_RuneRaw = rawData;
        }
    }

	public int id
	{
		get{return m_RuneRaw.id;}
	}
    public int runeId
    {
        get { return m_RuneRaw.runeId; }
    }

    public int receiptId
    {
        get { return m_RuneRaw.receiptId; }
    }

    public int rarity
    {
        get { return m_RuneRaw.fragmentRarity; }
    }
    public int synthesisLimitExp
    {
        get { return m_RuneRaw.needCount; }
    }
    
}

/// <summary>
/// One cost row of a recipe; resourceType is compared with item type values to decide which total
/// it adds to.
/// </summary>
public class SynthesisReceiptModel
{
    public int id;
    public int receiptId;
    public int resourceType;
    public int resourceId;
    public int resourceCount;
}

public class SythesisCost
{
    /// <summary>
    /// Set only by SetupSythesisCost.
    /// </summary>
    public int GoldCost { get; private set; }
    public int SoulCost { get; private set; }
    List<SynthesisReceiptModel> m_ReceiptRaw = new List<SynthesisReceiptModel>();

    /// <summary>
    /// Recomputes both totals from zero, so calling it again after more AddReceipt calls gives the
    /// full sum. Example: rows gold 100, gold 50 and soul 3 give GoldCost 150 and SoulCost 3; null
    /// rows and rows of other types add nothing.
    /// </summary>
    public void SetupSythesisCost()
    {
        GoldCost = 0;
        SoulCost = 0;
        // With no rows both costs stay 0.
        if (m_ReceiptRaw.Count <= 0)
            return ;
        
        for (int i = 0; i < m_ReceiptRaw.Count; i++)
        {
            SynthesisReceiptModel receipt = m_ReceiptRaw[i];
            
            if (receipt == null)
            {
                continue;
            }
            
            if (receipt.resourceType == (int)ItemModel.Param.ItemType.InfoGold)
                GoldCost += receipt.resourceCount;
            else if (receipt.resourceType == (int)ItemModel.Param.ItemType.InfoSoul)
                SoulCost += receipt.resourceCount;
        }
    }

    public void AddReceipt(SynthesisReceiptModel receipt)
    {
        // Rows are kept in the order added, and a row added twice is counted twice.
        m_ReceiptRaw.Add(receipt);
    }
}
