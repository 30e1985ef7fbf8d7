/*
 * Sends an action id to the debug action call and reads back one action skill and a list of
 * attacks.
 */
using System;
using System.Collections.Generic;

public class DebugActionSendParam
{
	public String actionId;
}

public class DebugActionModel : BaseModel
{
	public static new string URL = "ajax/debug/action";
	
	public QuestGenerateModel.ActionSkill actionSkill;
	public List<QuestGenerateModel.Attack> attacks = new List<QuestGenerateModel.Attack>();
}
