/*
 * Request and reply shapes for upgrading a retinue: the send param names the card, the order id,
 * the crystals to use and the crystals held now; the reply returns retinues, items and crystal,
 * which starts at -1.
 */
using System;
using System.Collections.Generic;

public class RetinueUpgradeModel : BaseModel
{
    public static string URL = "ajax/retinue/upgrade";
    public Param result = new Param();

    [Serializable]
    public class Param
    {
        public List<RetinueModel.Param> retinues = new List<RetinueModel.Param>();
        public List<ItemModel.Param> items = new List<ItemModel.Param>();
        public int crystal = -1;
    }
}

public class RetinueUpgradeSendParam
{
    public string cardid = (-1).ToString();
    public int orderid = -1;
    public int useCrystal = -1;
    public int nowCrystal = -1;
}
