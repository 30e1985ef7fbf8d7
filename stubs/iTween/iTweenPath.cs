// Stands in for iTweenPath, iTween's named path component: it holds a list of nodes under a path
// name, and iTweenPath.GetPath(name) hands the nodes of the enabled path of that name to a tween.
using System;
using System.Collections.Generic;
using UnityEngine;

public class iTweenPath : MonoBehaviour
{
	static readonly Dictionary<string, iTweenPath> paths = new Dictionary<string, iTweenPath>(StringComparer.OrdinalIgnoreCase);

	// The name a prefab gives its path; the game's map prefab names its one path "Path".
	public string pathName = "Path";
	public List<Vector3> nodes = new List<Vector3>();

	void OnEnable()
	{
		paths[pathName] = this;
	}

	void OnDisable()
	{
		iTweenPath found;
		if (paths.TryGetValue(pathName, out found) && found == this)
		{
			paths.Remove(pathName);
		}
	}

	public static Vector3[] GetPath(string requestedName)
	{
		iTweenPath path;
		if (requestedName != null && paths.TryGetValue(requestedName, out path) && path != null)
		{
			return path.nodes.ToArray();
		}
		Debug.Log("No path with the name " + requestedName + " exists");
		return null;
	}
}
