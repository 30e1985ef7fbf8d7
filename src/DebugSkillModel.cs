/*
 * Sends an ids string to the debug skill call and reads back lists of action skills and attacks,
 * which are empty until filled.
 */
using System;
using System.Collections.Generic;

public class DebugSkillSendParam
{
	public String ids;
}

public class DebugSkillModel : BaseModel
{
	public static new string URL = "ajax/debug/skill";
	
	public List<QuestGenerateModel.ActionSkill> actionSkills = new List<QuestGenerateModel.ActionSkill>();
	public List<QuestGenerateModel.Attack> attacks = new List<QuestGenerateModel.Attack>();
}
