/*
 * Request body sent when a PvP fight ends: the opponent, their rank, win and revenge flags, the
 * battle id, and one Param of fight statistics for each side, built from a PvpManager.Result.
 */
using System;
using System.Collections.Generic;

public class PvpCompleteSender
{
    public int fight_user_id;
    public int fight_user_rank;
    public int win;
    public int revenge;
    public string globalBattleId;

    public PvpCompleteSender.Param selfParam;
    public PvpCompleteSender.Param enemyParam;

    [Serializable]
    public class Param
    {
        public int TotalDamageCount;
        public int TotalDamageAmount;
        public int TotalDeadCount;
        public int TotalBadStatusCount;
        public int TotalUseActionSkillNum;
        public int TotalUseHealActionSkillNum;
        public int MaxChainNum;
        public int PlayingTime;
        public int RestTime;

        public List<string> DeadTimeList = new List<string>();

        /// <summary>
        /// Converts each counter of the result to int and flattens the DeadTime pairs into strings;
        /// for example, key 5 gives "5_" followed by the text of that pair's value, in the pairs'
        /// enumeration order.
        /// </summary>
        public Param(PvpManager.Result result)
        {
            TotalDamageCount = (int)result.TotalDamageCount;
            TotalDamageAmount = (int)result.TotalDamageAmount;
            TotalDeadCount = (int)result.TotalDeadCount;
            TotalBadStatusCount = (int)result.TotalBadStatusCount;
            TotalUseActionSkillNum = (int)result.TotalUseActionSkillNum;
            TotalUseHealActionSkillNum = (int)result.TotalUseHealActionSkillNum;
            MaxChainNum = (int)result.MaxChainNum;
            PlayingTime = (int)result.PlayingTime;
            RestTime = (int)result.RestTime;

            foreach (KeyValuePair<ulong, XorInt> tmp in result.DeadTime)
            {
                string str = tmp.Key.ToString() + "_" + tmp.Value.ToString();
                DeadTimeList.Add(str);
            }
        }
    }
}
