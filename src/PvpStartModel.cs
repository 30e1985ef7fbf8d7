/*
 * Reply shape for starting a PvP fight: action skills and attacks in QuestGenerateModel form, the
 * map id, and a globalBattleId string.
 */
using System.Collections.Generic;

public class PvpStartModel : BaseModel
{
    public static string URL = "ajax/pvp/beginfight";
    public Param result;

    public class Param
    {
        public List<QuestGenerateModel.ActionSkill> action_skill = new List<QuestGenerateModel.ActionSkill>();
        public List<QuestGenerateModel.Attack> attack = new List<QuestGenerateModel.Attack>();
        public int map_id;
        public string globalBattleId;
    }
}
