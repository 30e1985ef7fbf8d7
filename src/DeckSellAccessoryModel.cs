/*
 * Sends up to ten accessory ids to sell, in ten fixed fields, and reads back the sale money, the
 * current money and the accessory list. Fields not filled keep the string "-1".
 */
using System;
using System.Collections.Generic;

public class DeckSellAccessorySendParam
{
	public String uaid0 = (-1).ToString();
	public String uaid1 = (-1).ToString();
	public String uaid2 = (-1).ToString();
	public String uaid3 = (-1).ToString();
	public String uaid4 = (-1).ToString();
	public String uaid5 = (-1).ToString();
	public String uaid6 = (-1).ToString();
	public String uaid7 = (-1).ToString();
	public String uaid8 = (-1).ToString();
	public String uaid9 = (-1).ToString();
	
	/// <summary>
	/// Copies uaId values in list order into uaid0 to uaid9. Entries past the tenth are dropped,
	/// and a null list throws on Count. With 3 accessories, uaid0 to uaid2 are set and uaid3 to
	/// uaid9 keep their old values, which are "-1" on a new object but stay from any earlier call.
	/// </summary>
	public void SetMaterialUaIds(List<AccessoryModel.Param> accessories)
	{
		int len = accessories.Count;
		if (len >0 ) uaid0 = accessories[0].uaId;
		if (len >1 ) uaid1 = accessories[1].uaId;
		if (len >2 ) uaid2 = accessories[2].uaId;
		if (len >3 ) uaid3 = accessories[3].uaId;
		if (len >4 ) uaid4 = accessories[4].uaId;
		if (len >5 ) uaid5 = accessories[5].uaId;
		if (len >6 ) uaid6 = accessories[6].uaId;
		if (len >7 ) uaid7 = accessories[7].uaId;
		if (len >8 ) uaid8 = accessories[8].uaId;
		if (len >9 ) uaid9 = accessories[9].uaId;
	}
}

public class DeckSellAccessoryModel : BaseModel
{
	[Serializable]
	public class Param
	{
		public int sellMoney;
		public int money;
		public List<AccessoryModel.Param> accessories = new List<AccessoryModel.Param>();
	}
	
	public Param result = new Param();
	public static new string URL = "ajax/deck/sellaccessory";
}
