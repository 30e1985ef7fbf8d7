/*
 * Generic CSV table loader. Load with a path requests a TextAsset through NetworkManager; on
 * success it passes the asset to the TextAsset overload, and on error it shows a dialog. The
 * overload reads a header of column keys and builds one T2 per data row. Subclasses supply
 * LoadStrategy, which sets one field from one cell, and PackageStrategy, which inserts the
 * finished row into the dictionary. Rows are added to the caller's dictionary in place.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// 棱镜碎片数据表载入器
/// </summary>
/// <typeparam name="T1">数据Key</typeparam>
/// <typeparam name="T2">数据类</typeparam>
public abstract class DebrisTableLoader <T1, T2> where T2 : new()
{
    protected DebrisTableLoader()
    {
    }

    /// <summary>
    /// 载入
    /// </summary>
    /// <param name="result">传入的数据表</param>
    /// <param name="path">数据表路径</param>
    public void Load(Dictionary<T1, T2> result, string path)
    {
        // The callback captures the caller's dictionary and fills it when the asset arrives.
        Action<AssetModel> action = delegate(AssetModel res)
        {
            if (res.Error == App.Network.Error.NONE)
            {
                var tb = (res.asset as TextAsset);
                Load(result, tb);
            }
            else
            {
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, "Load Debris Data Error.", null);
                result = new Dictionary<T1, T2>();
            }
        };

        Singleton<NetworkManager>.I.RequestAsset(path, action);
    }

    public Dictionary<T1, T2> Load(Dictionary<T1, T2> data, TextAsset rawData)
    {
        if (null == rawData)
        {
            return data;
        }

        using (var reader = new StringReader(rawData.text))
        {
            List<string> header = new List<string>();
            // The first two lines are skipped; the third holds the column keys. Example: a key
            // line "id,cardId" and a row "5,100" set id 5 and cardId 100.
            string line = reader.ReadLine();// message

            line = reader.ReadLine();       // contents
            line = reader.ReadLine();       // key
            string[] tmp = line.Split(',');
            for (int i = 0; i < tmp.Length; ++i)
            {
                header.Add(tmp[i]);
            }

            while ((line = reader.ReadLine()) != null)
            {
                // Every space in the row is removed before the row is split on commas, and quoted
                // commas are not treated specially.
                line = line.Replace(" ", string.Empty);
                tmp = line.Split(',');

                if (line.Length == 0)
                {
                    continue;
                }
                // A row whose first cell contains '#' is treated as a comment.
                if (tmp[0].Contains("#"))
                {
                    continue;
                }

                var t = new T2();
                // A failure in one cell, such as a row with more cells than the header, is
                // swallowed so the remaining cells still parse; cells missing from a short row
                // leave T2's defaults.
                for (int i = 0; i < tmp.Length; ++i)
                {
                    try
                    {
                        LoadStrategy(t, header[i], tmp[i]);
                    }
                    catch (Exception)
                    {
                    }
                }

                // Every non-comment row is packaged, even if none of its columns matched a key.
                PackageStrategy(data, t);
            }
        }

        return data;
    }

    /// <summary>
    /// TryParse 辅助
    /// </summary>
    /// <param name="s">源字符串</param>
    /// <param name="output">输出整型数据</param>
    /// <param name="defaultV">源字符串有误的默认值</param>
    public void TryParseInt(string s, out int output, int defaultV = 0)
    {
        // Example: "12" gives 12, while "", "1.5" or "abc" give defaultV, which is 0 unless the
        // caller passes another value.
        if(!int.TryParse(s, out output))
        {
            output = defaultV;
        }
    }

    /// <summary>
    /// Called once per cell, with the header key for that column and the cell text.
    /// </summary>
    protected abstract void LoadStrategy(T2 result, string key, string element);
    protected abstract void PackageStrategy(Dictionary<T1, T2> result, T2 item);
}
