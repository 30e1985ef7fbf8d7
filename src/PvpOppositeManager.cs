/*
 * Keeps a square table of PvP attack multipliers indexed by two job numbers, filled from CSV text.
 * Clear resets every cell to the neutral 1.0, and Load then overwrites only the pairs listed, so
 * Clear runs first when a fresh table is wanted.
 */
using System;
using MiniJSON;

public class PvpOppositeManager
{
    /// <summary>
    /// Sized once, when the class is first used, from the player's jobNum, so jobs 0 to jobNum are
    /// valid indices; a later change to jobNum does not resize it.
    /// </summary>
    static public float[,] VecAttack = new float[GlobalDataManager.I.m_Player.status.jobNum + 1, GlobalDataManager.I.m_Player.status.jobNum + 1];

    public static void Clear()
    {
        for (int i = 0; i < GlobalDataManager.I.m_Player.status.jobNum + 1; ++i)
        {
            for (int j = 0; j < GlobalDataManager.I.m_Player.status.jobNum + 1; ++j)
            {
                VecAttack[i, j] = 1.0f;
            }
        }
    }

    public static void Load(string content)
    {
        string[] lines = content.Split('\n');

        // The first three lines and the last line are skipped, so the text needs three header rows
        // and a trailing line, such as the empty one after a final newline.
        for (int i = 3; i < lines.Length - 1; ++i)
        {
            string[] elements = lines[i].Split(',');
            int front = int.Parse(elements[1]);
            int back = int.Parse(elements[2]);
            // Column 3 raises the forward rate and column 4 lowers the reverse one, both in
            // ten-thousandths: 2500 gives 1.25 and 2000 gives 0.8.
            float frontRate = float.Parse(elements[3]) / 10000f + 1.0f;
            float reverseRate = 1.0f - float.Parse(elements[4]) / 10000f;
            // Both directions are written per row, so a later row naming the same pair in either
            // order overwrites an earlier one; a job above jobNum throws IndexOutOfRangeException.
            VecAttack[front, back] = frontRate;
            VecAttack[back, front] = reverseRate;
        }
    }

   
}
