/*
 * Static power tables, each loaded by its own Load from a text asset through Resources.Load. Each
 * Load splits the text on '\n', skips the first three lines and the final piece, splits every
 * other line on commas and, except in LeaderSkillPowerTable, keys the values by the integer in the
 * first cell. The tables are shared statics and are empty until Load runs. int.Parse and
 * float.Parse throw on a malformed cell, which stops that Load and keeps only the rows added so
 * far.
 */
using System.Collections.Generic;
using UnityEngine;

public class BasePowerTable
{
    public BasePowerTable() { }
    public static Dictionary<int, float> data = new Dictionary<int, float>();
    //---rarity,value
    public static void Load()
    {
        // Clearing first lets Load run again without Add throwing on keys from an earlier load.
        data.Clear();
        TextAsset table = (TextAsset)Resources.Load("Resources_CN/Table/Power/BasePowerRarity");
        string[] line = table.text.Split('\n');
        // The final piece after the last '\n' is skipped, so the file must end with a newline for
        // its last row to load.
        for (int i = 3; i < line.Length - 1; i++)
        {
            string[] element = line[i].Split(',');

            int rarity = int.Parse(element[0]);
            float basePower = float.Parse(element[1]);

            // A repeated rarity makes Add throw.
            data.Add(rarity, basePower);
        }
    }
}

public class BasePowerWeaponTable
{
    public BasePowerWeaponTable() { }
    public static Dictionary<int, float> data_hp = new Dictionary<int, float>();
    public static Dictionary<int, float> data_sp = new Dictionary<int, float>();
    public static Dictionary<int, float> data_attack = new Dictionary<int, float>();
    public static Dictionary<int, float> data_defence = new Dictionary<int, float>();
    public static Dictionary<int, float> data_critical = new Dictionary<int, float>();
    //---Type:hp,sp,attack,defence,critical
    public static void Load()
    {
        data_hp.Clear();
        data_sp.Clear();
        data_attack.Clear();
        data_defence.Clear();
        data_critical.Clear();
        // Columns after rarity are hp, sp, attack, defence and critical, and each goes into its
        // own dictionary under the same rarity.
        TextAsset table = (TextAsset)Resources.Load("Resources_CN/Table/Power/BasePowerWeaponType");
        string[] line = table.text.Split('\n');
        for (int i = 3; i < line.Length - 1; i++)
        {
            string[] element = line[i].Split(',');
            //---rarity
            int rarity = int.Parse(element[0]);
            //---base value
            float basePower = float.Parse(element[1]);
            data_hp.Add(rarity, basePower);
            basePower = float.Parse(element[2]);
            data_sp.Add(rarity, basePower);
            basePower = float.Parse(element[3]);
            data_attack.Add(rarity, basePower);
            basePower = float.Parse(element[4]);
            data_defence.Add(rarity, basePower);
            basePower = float.Parse(element[5]);
            data_critical.Add(rarity, basePower);
        }
    }
}

public class ComboPowerTable
{
    public ComboPowerTable() { }
    public static Dictionary<int, Dictionary<int, float>> data_combo = new Dictionary<int, Dictionary<int, float>>();
    public static void Load()
    {
        data_combo.Clear();
        TextAsset table = (TextAsset)Resources.Load("Resources_CN/Table/Power/ComboPower");
        string[] line = table.text.Split('\n');
        for (int i = 3; i < line.Length - 1; i++)
        {
            string[] element = line[i].Split(',');
            //---rarity
            int rarity = int.Parse(element[0]);
            //---base value
            float v2 = float.Parse(element[1]);
            float v3 = float.Parse(element[2]);
            float v4 = float.Parse(element[3]);
            float v5 = float.Parse(element[4]);
            // The first row for a rarity creates keys 0 to 5, all set to 0; keys 0 and 1 stay 0,
            // and the four value columns fill keys 2 to 5. Example: the row "3,1.2,1.5,2,3" gives
            // data_combo[3] = {0:0, 1:0, 2:1.2, 3:1.5, 4:2, 5:3}. A later row with the same rarity
            // overwrites these values instead of throwing.
            if (!data_combo.ContainsKey(rarity))
            {
                data_combo.Add(rarity, new Dictionary<int, float>());
                data_combo[rarity].Add(0, 0);
                data_combo[rarity].Add(1, 0);
                data_combo[rarity].Add(2, 0);
                data_combo[rarity].Add(3, 0);
                data_combo[rarity].Add(4, 0);
                data_combo[rarity].Add(5, 0);
            }
            data_combo[rarity][1] = 0;
            data_combo[rarity][2] = v2;
            data_combo[rarity][3] = v3;
            data_combo[rarity][4] = v4;
            data_combo[rarity][5] = v5;
        }
    }
}

public class LeaderSkillPowerTable
{

    public LeaderSkillPowerTable() { }
    /// <summary>
    /// Holds a single value and is not reset by Load.
    /// </summary>
    public static float data = 0.0f;

    public static void Load()
    {
        TextAsset table = (TextAsset)Resources.Load("Resources_CN/Table/Power/LeaderSkillPower");
        string[] line = table.text.Split('\n');
        // Each row overwrites data, so it ends holding the second cell of the last loaded row; the
        // first cell must still parse as an integer, or Load throws.
        for (int i = 3; i < line.Length - 1; i++)
        {
            string[] element = line[i].Split(',');
            //---rarity
            int rarity = int.Parse(element[0]);
            //---base value
            float v1 = float.Parse(element[1]);
            data = v1;
        }
    }
}

public class Skill2PowerTable
{
    public Skill2PowerTable() { }
    public static Dictionary<int, float> data = new Dictionary<int, float>();
    //---rarity,value
    public static void Load()
    {
        // Same format and rules as BasePowerTable: one value per rarity, and a repeated rarity
        // throws.
        data.Clear();
        TextAsset table = (TextAsset)Resources.Load("Resources_CN/Table/Power/Skill2Power");
        string[] line = table.text.Split('\n');
        for (int i = 3; i < line.Length - 1; i++)
        {
            string[] element = line[i].Split(',');

            int rarity = int.Parse(element[0]);
            float basePower = float.Parse(element[1]);

            data.Add(rarity, basePower);
        }
    }
}
