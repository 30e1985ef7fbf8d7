/*
 * Sends a card id and an exceed type, and reads back the updated card and items.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DeckExceedSendParam
{
    public String ucId;
    public int exceedType;
}

public class DeckExceedModel : BaseModel
{
    [Serializable]
    public class Param
    {
        /// <summary>
        /// No initializer, so it stays null until the response fills it.
        /// </summary>
        public CardModel.Param card;
		public List<ItemModel.Param> items = new List<ItemModel.Param>();
    }

    public Param result = new Param();
    public static new string URL = "ajax/deck/exceed";
}
