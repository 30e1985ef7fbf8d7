/*
 * Singleton that owns six dictionaries of fragment master data: card, weapon and rune fragments
 * plus a synthesis receipt table for each. Setup creates the instance once, and its constructor
 * calls LoadData, which passes each dictionary and a path under Data/ to the matching table
 * loader. Each loader asks NetworkManager for the asset and fills the dictionary inside the
 * request callback, so the contents appear when those callbacks run rather than being built by the
 * constructor itself.
 */
using System.Collections.Generic;

public class DebrisMasterData
{
    private const string BASE_PATH = "Data/";

    /// <summary>
    /// Stays null until Setup is called.
    /// </summary>
    public static DebrisMasterData I;

    private DebrisMasterData()
    {
        LoadData();
    }

    public static void Setup()
    {
        // Later calls keep the existing instance, so the tables are requested only once.
        if(null == I)
        {
            I = new DebrisMasterData();
        }
    }

    //------------------------------------------------------------- Public Variable
    public Dictionary<int,DebrisCardModel.CardParam> CardData = new Dictionary<int,DebrisCardModel.CardParam>();
    /// <summary>
    /// Receipt dictionaries are keyed by the receipt row's own id column.
    /// </summary>
    public Dictionary<int,SynthesisReceiptModel> CardReceiptData = new Dictionary<int,SynthesisReceiptModel>();
    public Dictionary<int,DebrisWeaponModel.WeaponParam> WeaponData = new Dictionary<int, DebrisWeaponModel.WeaponParam>();
    public Dictionary<int,SynthesisReceiptModel> WeaponReceiptData = new Dictionary<int,SynthesisReceiptModel>();
    /// <summary>
    /// Unlike the others, this dictionary is keyed by fragmentRarity, because DebrisRuneTableLoader
    /// packages rows by rarity.
    /// </summary>
    public Dictionary<int,DebrisRuneModel.RuneParam> RuneData = new Dictionary<int,DebrisRuneModel.RuneParam>();
    public Dictionary<int,SynthesisReceiptModel> RuneReceiptData = new Dictionary<int,SynthesisReceiptModel>();

    //------------------------------------------------------------- Private Function
    private void LoadData()
    {
        // cardFragment
        {
            var loader = new DebrisCharaTableLoader();
            loader.Load(CardData, BASE_PATH + "CardFragment.csv");
        }

        // cardFragmentReceipt
        {
            // The same loader class serves all three receipt tables, since they share the same
            // columns.
            var loader = new DebrisReceiptTableLoader();
            loader.Load(CardReceiptData, BASE_PATH + "CardCombinedReceipt.csv");
        }

        // weaponFragment
        {
            var loader = new DebrisWeaponTableLoader();
            loader.Load(WeaponData, BASE_PATH + "WeaponFragment.csv");
        }

        // weaponFragmentReceipt
        {
            var loader = new DebrisReceiptTableLoader();
            loader.Load(WeaponReceiptData, BASE_PATH + "WeaponCombinedReceipt.csv");
        }

        // runeFragment
        {
            var loader = new DebrisRuneTableLoader();
            loader.Load(RuneData, BASE_PATH + "RuneRainbowCardFragment.csv");
        }

        // runeFragmentReceipt
        {
            var loader = new DebrisReceiptTableLoader();
            loader.Load(RuneReceiptData, BASE_PATH + "RainbowRuneCombinedReceipt.csv");
        }
    }
}
