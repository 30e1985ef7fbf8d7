/*
 * Loads weapon stats from a comma-separated text resource into the static Datas dictionary, keyed
 * by weapon id. Load rebuilds the dictionary on each call. It reads column names from the third
 * line and maps each later row's cells to Data fields by column position. Callers read Datas
 * afterwards, and keys holds the header of the most recent load.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System;

public class WeaponTable
{
	public static Dictionary<int, Data> Datas 	= new Dictionary<int, Data>();
    private static List<string> keys = new List<string>();

	public class Data
	{
		public int weaponId;
		public string weaponName;
		public int rarity;
        public int ability;
		public int attack;
		public int defense;
		public int hit;
		public int agi;
        public int rank;
        public int prevId;
		/// <summary>
		/// Gets the type of the weapon.
		/// </summary>
		/// <value>The type of the weapon.</value>

		public Refer.WeaponType WeaponType
		{
			get
			{
				// Integer division takes the ten-thousands part of the id: e.g. 30512 / 10000 = 3,
				// which is then cast to Refer.WeaponType.
				return (Refer.WeaponType)(weaponId /10000);
			}
		}
	}
	/// <summary>
	/// Load the specified path.
	/// </summary>
	/// <param name="path">Path.</param>
	public static void Load(string path)
	{
        // Cleared first, so a missing resource leaves the table empty rather than holding the
        // previous load.
        Datas.Clear();
        // The as-cast gives null when the resource is absent or is not a TextAsset, and Load then
        // returns.
        TextAsset txtFile = Resources.Load(path) as TextAsset;
        if (txtFile == null)
        {
            return;
        }
        using (StringReader reader = new StringReader(txtFile.text))
        {
            // The first two lines are discarded; the third supplies the column names that index
            // each row's cells.
            string line = reader.ReadLine();
            line = reader.ReadLine();
            line = reader.ReadLine();
            string[] splits = line.Split(',');
            keys.Clear();
            for (int i = 0; i < splits.Length; i++)
            {
                keys.Add(splits[i]);
            }
            while ((line = reader.ReadLine()) != null)
            {
                // All spaces are removed before splitting, including those inside weapon names.
                line = line.Replace(" ", string.Empty);
                string[] linesValue = line.Split(',');
                Data data = new Data();
                // Blank lines and rows whose first cell contains '#' are skipped.
                if (line.Length == 0 || linesValue[0].Contains("#"))
                    continue;
                for (int i = 0; i < linesValue.Length; i++)
                {
                    string key = keys[i];
                    // Empty cells are skipped, leaving the field at its default (0 or null);
                    // columns with names not in the switch fall to default and are ignored.
                    if (linesValue[i].Length == 0)
                        continue;
                    switch (key)
                    {
                        case "id":
                            data.weaponId = int.Parse(linesValue[i]);
                            break;
                        case "name":
                            data.weaponName = linesValue[i];
                            break;
                        case "rarity":
                            data.rarity = int.Parse(linesValue[i]);
                            break;
                        case "atk":
                            data.attack = int.Parse(linesValue[i]);
                            break;
                        case "def":
                            data.defense = int.Parse(linesValue[i]);
                            break;
                        case "hit":
                            data.hit = int.Parse(linesValue[i]);
                            break;
                        case "agi":
                            data.agi = int.Parse(linesValue[i]);
                            break;
                        case "ability":
                            data.ability = int.Parse(linesValue[i]);
                            break;
                        case "rank":
                            data.rank = int.Parse(linesValue[i]);
                            break;
                        case "prevId":
                            data.prevId = int.Parse(linesValue[i]);
                            break;
                        default:
                            break;
                    }
                }
                // A repeated weaponId makes Add throw ArgumentException, which is swallowed, so
                // the first row with that id is kept.
                try
                {
                    Datas.Add(data.weaponId, data);
                }
                catch (System.ArgumentException)
                {
                }   
            }
        }
	}
}
