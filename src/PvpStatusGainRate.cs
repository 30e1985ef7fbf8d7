/*
 * Keeps a PvP gain multiplier for each status number below 105, read from CSV text and looked up
 * by GetRate.
 */
using System;
using MiniJSON;

public class PvpStatusGainRateManager
{
    /// <summary>
    /// Starts as all zeros; unless Clear runs before Load, GetRate returns 0 for every status the
    /// text does not list.
    /// </summary>
    static float[] vec_Rate = new float[105];

    public static float GetRate(Refer.Status status)
    {
        int statusNum = (int)status;

        // Status numbers of 105 or more have no slot and count as neutral 1.0.
        if (statusNum >= 105)
        {
            return 1.0f;
        }
        
        return vec_Rate[statusNum];
    }


    public static void Clear()
    {
        for (int i = 0; i < 105; ++i)
		{
            vec_Rate[i] = 1.0f;
        }
    }

    public static void Load(string content)
    {
        string[] lines = content.Split('\n');

        // Skips three header lines and the last line, as PvpOppositeManager.Load does.
        for (int i = 3; i < lines.Length - 1; ++i)
        {
            string[] elements = lines[i].Split(',');

            int statusId = int.Parse(elements[0]);

            // Rates are percentages, so 120 becomes 1.2; a status ID of 105 or more throws
            // IndexOutOfRangeException.
            float rate = float.Parse(elements[1]) / 100.0f;

            vec_Rate[statusId] = rate;
        }
    }
}

 
public class UserActivitySdk : Singleton<UserActivitySdk>
{
    public void ActivityRegister(string userId)
    {
    }

    public void ActivityLogin(string userId)
    {
    }

    public void ActivityCreateRole(string roleName)
    {
    }

}
