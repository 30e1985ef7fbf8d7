using System;
using UnityEngine;

/// <summary>
/// The game's save data on the device: each kind of data under its own key in PlayerPrefs, as
/// JSON text. GetData throws when nothing is saved under the key, so the caller makes new data.
/// </summary>
public static class SaveData
{
	public enum Key
	{
		Config,
		CommonSaveData,
		AccountCommonSaveDatas,
		InGame
	}

	public static T GetData<T>(Key key)
	{
		string name = key.ToString();
		if (!PlayerPrefs.HasKey(name))
		{
			throw new InvalidOperationException("No save data under " + name);
		}
		return JSONSerializer.Deserialize<T>(PlayerPrefs.GetString(name));
	}

	public static void SetData<T>(Key key, T data)
	{
		PlayerPrefs.SetString(key.ToString(), JSONSerializer.Serialize<T>(data));
	}

	public static void DeleteKey(Key key)
	{
		PlayerPrefs.DeleteKey(key.ToString());
	}

	public static void Save()
	{
		PlayerPrefs.Save();
	}
}
