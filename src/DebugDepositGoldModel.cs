/*
 * Sends an item id to the debug gold deposit call and reads back a message string.
 */
using System;

public class DebugDepositGoldSendParam
{
	public String itemId = string.Empty;
}

public class DebugDepositGoldModel : BaseModel
{
	public static new String URL = "ajax/debug/depositgold";
	public String message = string.Empty;
}
