/*
 * Request and reply shapes for updating a card's retinues: the send param gives a card id and two
 * retinue ids as strings, and the reply returns retinues, decks and PvP decks.
 */
using System;
using System.Collections.Generic;

public class RetinueUpdateModel : BaseModel
{
    public static string URL = "ajax/retinue/update";
    public Param result = new Param();

    [Serializable]
    public class Param
    {
        public List<RetinueModel.Param> retinues = new List<RetinueModel.Param>();
        public List<DeckModel.Param> decks = new List<DeckModel.Param>();
        public List<PVPModel.PVPItem.Target.Opp_Pvp_Deck> pvp_deck = new List<PVPModel.PVPItem.Target.Opp_Pvp_Deck>();
    }
}

public class RetinueUpdateSendParam
{
    /// <summary>
    /// Each field starts as "-1", which is the text sent for any field the caller leaves unset.
    /// </summary>
    public string cardid = (-1).ToString();
    public string retinue1 = (-1).ToString();
    public string retinue2 = (-1).ToString();
}
