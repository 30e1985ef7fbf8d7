using System.Collections.Generic;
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
}
