// Part of the engine stand-in: placeholder prefabs, for the prefabs and scene objects whose files are
// not here. A placeholder prefab is named after the last part of its path and carries the game's
// MonoBehaviour of that name, if the game has one. On objects made from a placeholder (and their
// children) GetComponent<T> adds a missing T, Find of a missing child makes a blank child (not one
// named after a clone or a game screen, which the game itself makes from their prefabs), and a
// component added (but by the game's code to a live object: see Fill) gets, in its null serialized
// fields, what a loaded prefab would hold: blank child
// objects for GameObject/Component fields (a game script's type that an object above already carries
// links to that one), a few blank elements for arrays and lists of them (and for the empty slots of
// an array of them the code made itself), empty
// arrays and lists, empty strings and new instances of [Serializable] classes, whose own null fields
// are filled alike (also in instances the code made itself). A stand-in's script (NGUI's) gets only
// its missing art, since its empty object fields mean its own object or one found when used (and a
// field of its own type, as an atlas's replacement, is a link, not art); the engine's own components
// get nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Internal
{
	internal static class Placeholder
	{
		// How many levels of blank children the fields of blank children get.
		internal const int MaxFillDepth = 3;
		// How many blank elements an array or list of objects gets.
		internal const int ListCount = 3;

		internal static GameObject MakePrefab(string path)
		{
			string name = path.Substring(path.LastIndexOf('/') + 1);
			GameObject go = new GameObject(name);
			Engine.MakeAsset(go);
			go.m_Placeholder = true;
			Type script = TypeIndex.Find(name, typeof(MonoBehaviour));
			if (script != null && !script.IsAbstract) Engine.AddComponent(go, script);
			return go;
		}

		// Whether the path's last part names one of the game's screens (a UIController): the game
		// makes a screen from its prefab, so, like a "(Clone)", it is never a missing part to make.
		internal static bool IsScreen(string path)
		{
			Type t = TypeIndex.Find(path.Substring(path.LastIndexOf('/') + 1), typeof(MonoBehaviour));
			for (; t != null; t = t.BaseType)
				if (t.Name == "UIController") return true;
			return false;
		}

		internal static Transform MakeChildPath(Transform parent, string path)
		{
			Transform t = parent;
			foreach (string part in path.Split('/'))
			{
				if (part.Length == 0) continue;
				Transform next = t.FindExisting(part);
				t = next != null ? next : MakeChild(t, part).m_Transform;
			}
			return t;
		}

		internal static GameObject MakeChild(Transform parent, string name)
		{
			GameObject go = new GameObject(name);
			go.m_Placeholder = true;
			go.m_FillDepth = parent.m_GameObject.m_FillDepth + 1;
			go.layer = parent.m_GameObject.layer;
			go.m_Transform.SetParent(parent, false);
			return go;
		}

		// leave: fields the prefab holds empty (a view's null), which stay so.
		// noLinks: a script the game's code adds to a live object, whose links to other objects stay
		// null as Unity's AddComponent leaves them (its other fields are filled).
		internal static void Fill(Component c, ICollection<string> leave = null, bool noLinks = false)
		{
			GameObject go = c.m_GameObject;
			bool standIn = c.GetType().Assembly == typeof(Object).Assembly;
			if (go.m_FillDepth >= MaxFillDepth || standIn && !(c is MonoBehaviour)) return;
			FillFields(c, c.GetType(), go, 0, standIn, leave, noLinks);
		}

		static bool IsLink(Type t)
		{
			if (t.IsArray) return IsObjectType(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsObjectType(t.GetGenericArguments()[0]);
			return IsObjectType(t);
		}

		static void FillFields(object target, Type type, GameObject owner, int depth, bool artOnly, ICollection<string> leave = null, bool noLinks = false)
		{
			foreach (FieldInfo f in Cloner.SerializedFields(type))
			{
				if (leave != null && leave.Contains(f.Name)) continue;
				object current = f.GetValue(target);
				if (current != null && !artOnly && depth < 7 && current.GetType().IsClass && !(current is Object || current is string || current is IList))
					FillFields(current, current.GetType(), owner, depth + 1, false, null, noLinks);
				Array array = current as Array;
				if (array != null && !artOnly && !noLinks && IsObjectType(array.GetType().GetElementType()))
					for (int i = 0; i < array.Length; i++)
						if (array.GetValue(i) == null) array.SetValue(Blank(array.GetType().GetElementType(), f.Name + i, owner, depth), i);
				if (current != null || artOnly && (!Assets.IsArt(f.FieldType) || f.FieldType == type)) continue;
				if (noLinks && IsLink(f.FieldType)) continue;
				object value = Blank(f.FieldType, f.Name, owner, depth, noLinks);
				if (value != null) f.SetValue(target, value);
			}
		}

		static bool IsObjectType(Type t)
		{
			return t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t);
		}

		static object Blank(Type t, string name, GameObject owner, int depth, bool noLinks = false)
		{
			if (t == typeof(string)) return "";
			if (t == typeof(GameObject)) return MakeChild(owner.m_Transform, name);
			if (Assets.IsArt(t)) return Assets.Blank(t, name);
			if (typeof(Component).IsAssignableFrom(t)) return BlankComponent(t, name, owner);
			if (t.IsArray)
			{
				Type e = t.GetElementType();
				int n = IsObjectType(e) ? ListCount : 0;
				Array a = Array.CreateInstance(e, n);
				for (int i = 0; i < n; i++) a.SetValue(Blank(e, name + i, owner, depth), i);
				return a;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				Type e = t.GetGenericArguments()[0];
				IList list = (IList)Activator.CreateInstance(t);
				if (IsObjectType(e))
					for (int i = 0; i < ListCount; i++) list.Add(Blank(e, name + i, owner, depth));
				return list;
			}
			if (t.IsClass && depth < 7)
			{
				object instance = Cloner.Create(t);
				FillFields(instance, t, owner, depth + 1, false, null, noLinks);
				return instance;
			}
			return null;
		}

		static Component BlankComponent(Type t, string name, GameObject owner)
		{
			// A field of a game script's type that the owner or an object above it carries (an
			// "Owner" back to the screen) links to it, as a prefab wires it, rather than a second one.
			if (typeof(MonoBehaviour).IsAssignableFrom(t) && t.Assembly != typeof(Object).Assembly)
				for (Transform p = owner.m_Transform; p != null; p = p.m_Parent)
					foreach (Component c in p.m_GameObject.m_Components)
						if (!c.m_Destroyed && t.IsInstanceOfType(c)) return c;
			Transform child = MakeChild(owner.m_Transform, name).m_Transform;
			if (t.IsAssignableFrom(typeof(Transform))) return child;
			Type concrete = Assets.Concrete(t);
			return concrete == null ? null : Engine.AddComponent(child.m_GameObject, concrete);
		}
	}
}
