// Part of the engine stand-in: levels. Scenes are not files here: the Host registers, for each level
// name, what the level holds (its managers). Loading a level (at the end of the frame, as Unity does)
// destroys the objects not kept by DontDestroyOnLoad (unless additive), builds the level's objects and
// sends OnLevelWasLoaded.
using System;
using System.Collections.Generic;

namespace UnityEngine.Internal
{
	internal static class Scenes
	{
		static readonly List<string> s_Names = new List<string>();
		static readonly Dictionary<string, Action> s_Builders = new Dictionary<string, Action>();
		static readonly List<KeyValuePair<string, bool>> s_Pending = new List<KeyValuePair<string, bool>>();
		static readonly List<AsyncOperation> s_PendingOps = new List<AsyncOperation>();
		internal static string LoadedName = "";

		internal static bool HasPending { get { return s_Pending.Count > 0; } }

		internal static void Reset()
		{
			s_Names.Clear();
			s_Builders.Clear();
			s_Pending.Clear();
			s_PendingOps.Clear();
			LoadedName = "";
		}

		internal static void Register(string name, Action build)
		{
			if (!s_Builders.ContainsKey(name)) s_Names.Add(name);
			s_Builders[name] = build;
		}

		internal static int IndexOf(string name)
		{
			return s_Names.IndexOf(name);
		}

		internal static AsyncOperation Request(string name, bool additive)
		{
			AsyncOperation op = new AsyncOperation();
			if (name == null || !s_Builders.ContainsKey(name))
			{
				Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				return op;
			}
			s_Pending.Add(new KeyValuePair<string, bool>(name, additive));
			s_PendingOps.Add(op);
			return op;
		}

		// Called at the end of each frame.
		internal static void LoadPending()
		{
			while (s_Pending.Count > 0)
			{
				AsyncOperation op = s_PendingOps[0];
				if (!op.allowSceneActivation) return;
				KeyValuePair<string, bool> p = s_Pending[0];
				s_Pending.RemoveAt(0);
				s_PendingOps.RemoveAt(0);
				Load(p.Key, p.Value);
				op.Complete();
			}
		}

		internal static void Load(string name, bool additive)
		{
			if (!additive)
			{
				foreach (GameObject go in Engine.RootObjects())
					if (!go.m_DontDestroy) Engine.DestroyNow(go);
				LoadedName = name;
			}
			s_Builders[name]();
			int index = IndexOf(name);
			foreach (GameObject go in Engine.Objects())
				go.SendMessage("OnLevelWasLoaded", index, SendMessageOptions.DontRequireReceiver);
		}
	}

	public static partial class Engine
	{
		// Registers a level: loading it runs `build`, which makes the level's objects.
		public static void RegisterScene(string name, Action build)
		{
			Scenes.Register(name, build);
		}

		// Builds a level's objects as a scene file would hold them: a root named after the level with one
		// child per script, named after it; all exist before the first Awake. They are placeholders
		// (see Internal/Placeholder.cs): what the scene file would have set up is made when asked for,
		// unless a view describes the object.
		public static GameObject BuildScene(string rootName, params Type[] scripts)
		{
			GameObject root = new GameObject(rootName);
			root.m_Placeholder = true;
			root.m_ActiveSelf = false;
			foreach (Type t in scripts)
			{
				// A script's object described by a view (Assets/Resources/<level>/<script>.prefab.json) is
				// that object as the scene file holds it (a link the scene leaves None stays empty).
				GameObject view = Views.Load(rootName + "/" + t.Name);
				if (view != null)
				{
					GameObject obj = (GameObject)Cloner.Instantiate(view, root.m_Transform, false, null, null);
					obj.m_Name = t.Name;
					obj.m_FillDepth = 0;
					continue;
				}
				GameObject child = Placeholder.MakeChild(root.m_Transform, t.Name);
				child.m_FillDepth = 0;
				AddComponent(child, t);
			}
			root.SetActive(true);
			return root;
		}

		// Loads a level now (as the player loads the first level).
		public static void LoadScene(string name, bool additive = false)
		{
			Scenes.Load(name, additive);
		}
	}
}
