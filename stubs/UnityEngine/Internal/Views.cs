// Part of the engine stand-in: prefab views. A prefab whose file is not here may be described by a view
// that ships with the game, Assets/Resources/<path>.prefab.json: the objects of the prefab (each with its
// name, its tag, whether it is active, its local position {"x":..,"y":..}, its components and children) and the values of the components' fields (or
// public properties, such as enabled), as the prefab file would hold them. A value is a number, text (an
// enum by name), an object {"x":..} for a struct, the path of an object in the prefab ("" the root,
// "Anchor/Button OK") for a GameObject or Component field (a list of paths for an array or list of them;
// null for one the prefab leaves empty, which then stays empty),
// or {"target": path, "method": name} for a delegate such as EventDelegate (a list of them for a list).
// A [Serializable] class field takes an object of its own fields' values. The prefab is then a
// placeholder (Internal/Placeholder.cs): whatever the view leaves out is made when asked for; with
// "exact": true at its top, the objects the view describes hold what it says and no more (a missing
// component or child is not made when asked for), as a prefab file's objects do.
//
//   { "active": true, "components": [ { "type": "UI_Dialog", "m_AnchorObject": "Anchor" } ],
//     "children": [ { "name": "Anchor", "components": [ { "type": "TweenScale" } ] } ] }
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace UnityEngine.Internal
{
	internal static class Views
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		// The prefab the view at the path describes, or null when there is no view.
		internal static GameObject Load(string path)
		{
			string file = Find(Engine.ResourcesFolder, path.Replace('\\', '/') + ".prefab.json");
			if (file == null) return null;
			JObject view = JObject.Parse(File.ReadAllText(file));
			GameObject root = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
			Engine.MakeAsset(root);
			List<KeyValuePair<Component, JObject>> components = new List<KeyValuePair<Component, JObject>>();
			Build(root, view, components);
			foreach (KeyValuePair<Component, JObject> c in components)
				foreach (JProperty p in c.Value.Properties())
					if (p.Name != "type") SetField(c.Key, p.Name, p.Value, root);
			bool exact = view["exact"] != null && (bool)view["exact"];
			foreach (Transform t in root.m_Transform.SelfAndDescendants())
				t.m_GameObject.m_Placeholder = !exact;
			foreach (KeyValuePair<Component, JObject> c in components)
				Placeholder.Fill(c.Key, c.Value.Properties().Where(p => p.Value.Type == JTokenType.Null).Select(p => p.Name).ToList());
			return root;
		}

		// The file at the path below the folder, its parts matched without regard to case, as the engine's
		// resource paths are ("guild/UI_Guild_MemberDetail" finds Guild/UI_Guild_MemberDetail).
		static string Find(string folder, string path)
		{
			string found = folder;
			foreach (string part in path.Split('/'))
			{
				if (part.Length == 0) continue;
				if (!Directory.Exists(found)) return null;
				string next = Path.Combine(found, part);
				if (!File.Exists(next) && !Directory.Exists(next))
				{
					next = null;
					foreach (string entry in Directory.EnumerateFileSystemEntries(found))
						if (string.Equals(Path.GetFileName(entry), part, StringComparison.OrdinalIgnoreCase)) { next = entry; break; }
					if (next == null) return null;
				}
				found = next;
			}
			return File.Exists(found) ? found : null;
		}

		static void Build(GameObject go, JObject node, List<KeyValuePair<Component, JObject>> components)
		{
			JToken active = node["active"];
			if (active != null) go.m_ActiveSelf = (bool)active;
			JToken tag = node["tag"];
			if (tag != null) go.tag = (string)tag;
			JToken position = node["position"];
			if (position != null) go.m_Transform.localPosition = (Vector3)Value(typeof(Vector3), position, go);
			foreach (JObject c in Items(node["components"]))
			{
				string name = (string)c["type"];
				Type type = TypeIndex.Find(name, typeof(Component));
				if (type == null) throw new InvalidDataException("view: no component " + name);
				components.Add(new KeyValuePair<Component, JObject>(go.AddComponent(type), c));
			}
			foreach (JObject child in Items(node["children"]))
			{
				GameObject c = new GameObject((string)child["name"]);
				c.layer = go.layer;
				c.m_Transform.SetParent(go.m_Transform, false);
				Build(c, child, components);
			}
		}

		static IEnumerable<JObject> Items(JToken list)
		{
			if (list == null) yield break;
			foreach (JToken t in list) yield return (JObject)t;
		}

		static void SetField(Component c, string name, JToken value, GameObject root)
		{
			FieldInfo f = null;
			for (Type t = c.GetType(); t != null && f == null; t = t.BaseType)
				f = t.GetField(name, Fields | BindingFlags.DeclaredOnly);
			if (f != null)
			{
				f.SetValue(c, Value(f.FieldType, value, root));
				return;
			}
			PropertyInfo p = c.GetType().GetProperty(name, BindingFlags.Instance | BindingFlags.Public);
			if (p == null || !p.CanWrite) throw new InvalidDataException("view: no field " + c.GetType().Name + "." + name);
			p.SetValue(c, Value(p.PropertyType, value, root));
		}

		static object Value(Type type, JToken value, GameObject root)
		{
			if (value.Type == JTokenType.Null) return null;
			if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				Transform t = Find(root, (string)value);
				return type == typeof(GameObject) ? t.m_GameObject : t.m_GameObject.GetComponent(type);
			}
			Type element = type.IsArray ? type.GetElementType()
				: type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
			if (element != null && value.Type == JTokenType.Array)
			{
				List<object> items = new List<object>();
				foreach (JToken v in value) items.Add(Value(element, v, root));
				IList list = type.IsArray ? Array.CreateInstance(element, items.Count) : (IList)Activator.CreateInstance(type);
				for (int i = 0; i < items.Count; i++)
				{
					if (type.IsArray) list[i] = items[i];
					else list.Add(items[i]);
				}
				return list;
			}
			if (value.Type == JTokenType.Object && value["method"] != null)
			{
				GameObject target = Find(root, (string)value["target"] ?? "").m_GameObject;
				string method = (string)value["method"];
				MonoBehaviour handler = null;
				foreach (Component c in target.m_Components)
					if (c is MonoBehaviour && c.GetType().GetMethod(method, Fields) != null) { handler = (MonoBehaviour)c; break; }
				if (handler == null) throw new InvalidDataException("view: no " + method + " on " + target.name);
				return Activator.CreateInstance(type, handler, method);
			}
			if (value.Type == JTokenType.Object && type.IsClass && type != typeof(string))
			{
				object instance = Cloner.Create(type);
				foreach (JProperty p in ((JObject)value).Properties())
				{
					FieldInfo f = type.GetField(p.Name, Fields);
					if (f == null) throw new InvalidDataException("view: no field " + type.Name + "." + p.Name);
					f.SetValue(instance, Value(f.FieldType, p.Value, root));
				}
				return instance;
			}
			return value.ToObject(type);
		}

		static Transform Find(GameObject root, string path)
		{
			Transform t = root.m_Transform;
			foreach (string part in path.Split('/'))
			{
				if (part.Length == 0) continue;
				Transform next = t.FindExisting(part);
				if (next == null) throw new InvalidDataException("view: no object " + path + " in " + root.name);
				t = next;
			}
			return t;
		}
	}
}
