using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// An action as it is stored: its steps (actionObjects) played in turn, and the steps a tap during
/// the action may play instead (tapActionObjects). currentActionObj is the step playing now.
/// </summary>
public class ActionObjectTable : ScriptableObject
{
	public List<ActionObject> actionObjects = new List<ActionObject>();
	public List<ActionObject> tapActionObjects = new List<ActionObject>();

	[System.NonSerialized]
	public ActionObject currentActionObj;

	public List<ActionObject> ActionObjects
	{
		get { return actionObjects; }
	}

	/// <summary>An action from its JSON text.</summary>
	public static ActionObjectTable FromText(string json)
	{
		ActionObjectTable table = (ActionObjectTable)ScriptableObject.CreateInstance(typeof(ActionObjectTable));
		JsonConvert.PopulateObject(json, table);
		return table;
	}
}
