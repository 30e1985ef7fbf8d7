using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// One step of an action: the motion it plays, how long it lasts, and the calls it makes on the
/// character on its way (an attack area, a shot, a move), each at its time, with its arguments.
/// </summary>
[System.Serializable]
public class ActionObject
{
	/// <summary>
	/// A call at a time of the step. Each argument is written with its kind: "f:1.5", "i:3",
	/// "s:2,5", "b:true", "v:0,1,0"; one argument is passed alone, several as an object[].
	/// </summary>
	/// <summary>The effect a call shows (0: none).</summary>
	[System.Serializable]
	public class EffectInfo
	{
		public int id;
	}

	[System.Serializable]
	public class Event
	{
		public float time;
		public string function;
		public List<string> args = new List<string>();
		public EffectInfo effect = new EffectInfo();

		public object GetArgument()
		{
			if (args == null || args.Count == 0)
			{
				return null;
			}
			if (args.Count == 1)
			{
				return Parse(args[0]);
			}
			object[] values = new object[args.Count];
			for (int i = 0; i < args.Count; ++i)
			{
				values[i] = Parse(args[i]);
			}
			return values;
		}

		static object Parse(string arg)
		{
			int colon = arg.IndexOf(':');
			string kind = colon < 0 ? "s" : arg.Substring(0, colon);
			string text = colon < 0 ? arg : arg.Substring(colon + 1);
			switch (kind)
			{
			case "f":
				return float.Parse(text, CultureInfo.InvariantCulture);
			case "i":
				return int.Parse(text, CultureInfo.InvariantCulture);
			case "b":
				return bool.Parse(text);
			case "v":
				string[] xyz = text.Split(',');
				return new Vector3(float.Parse(xyz[0], CultureInfo.InvariantCulture), float.Parse(xyz[1], CultureInfo.InvariantCulture), float.Parse(xyz[2], CultureInfo.InvariantCulture));
			default:
				return text;
			}
		}
	}

	public string animeName;
	public bool isLoop;
	public float length = 0.5f;
	public List<Event> events = new List<Event>();
}
