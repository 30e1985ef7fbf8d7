// Part of the engine stand-in: Object.Instantiate. A GameObject is copied with its children and
// components; the copies get the serialized fields of the original (public or [SerializeField], and all
// state of the stand-ins' own components), with references into the copied hierarchy pointed at the
// copies, arrays and lists copied and [Serializable] classes copied deep, as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine.Internal
{
	internal static class Cloner
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

		sealed class RefComparer : IEqualityComparer<Object>
		{
			public bool Equals(Object a, Object b) { return ReferenceEquals(a, b); }
			public int GetHashCode(Object o) { return RuntimeHelpers.GetHashCode(o); }
		}

		internal static Object Instantiate(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
		{
			if ((object)original == null || original.m_Destroyed)
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject;
			if (src == null && original is Component) src = ((Component)original).gameObject;
			if (src == null)
			{
				Object copy = (Object)Create(original.GetType());
				CopyFields(original, copy, original.GetType(), null, 0);
				copy.m_Name = original.m_Name + "(Clone)";
				return copy;
			}

			Dictionary<Object, Object> map = new Dictionary<Object, Object>(new RefComparer());
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			GameObject clone = CloneTree(src, null, map, pairs);
			clone.m_Name = src.m_Name + "(Clone)";
			foreach (KeyValuePair<Component, Component> p in pairs)
				CopyFields(p.Key, p.Value, p.Key.GetType(), map, 0);

			Transform t = clone.m_Transform;
			if (parent != null)
			{
				Engine.RemoveRoot(clone);
				t.m_Parent = parent;
				parent.m_Children.Add(t);
				foreach (Transform d in t.SelfAndDescendants()) d.m_GameObject.m_InWorld = parent.m_GameObject.m_InWorld;
			}
			if (position.HasValue)
			{
				t.position = position.Value;
				t.rotation = rotation.Value;
			}
			else if (src.m_Transform.m_Parent != null && (parent == null || worldSpace))
			{
				t.position = src.m_Transform.position;
				t.rotation = src.m_Transform.rotation;
			}

			foreach (Transform d in t.SelfAndDescendants())
			{
				GameObject g = d.m_GameObject;
				if (!g.m_InWorld || !g.activeInHierarchy) continue;
				foreach (Component c in g.m_Components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null) Engine.Activate(mb);
				}
			}
			Object result;
			return map.TryGetValue(original, out result) ? result : clone;
		}

		static GameObject CloneTree(GameObject src, GameObject parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject go = new GameObject(src.m_Name);
			if (parent != null)
			{
				Engine.RemoveRoot(go);
				go.m_Transform.m_Parent = parent.m_Transform;
				parent.m_Transform.m_Children.Add(go.m_Transform);
			}
			go.tag = src.tag;
			go.layer = src.layer;
			go.isStatic = src.isStatic;
			go.m_ActiveSelf = src.m_ActiveSelf;
			go.m_Placeholder = src.m_Placeholder;
			go.m_FillDepth = src.m_FillDepth;
			go.m_Transform.localPosition = src.m_Transform.localPosition;
			go.m_Transform.localRotation = src.m_Transform.localRotation;
			go.m_Transform.localScale = src.m_Transform.localScale;
			map[src] = go;
			map[src.m_Transform] = go.m_Transform;
			foreach (Component c in src.m_Components)
			{
				if (c is Transform || c.m_Destroyed) continue;
				Component copy = (Component)Create(c.GetType());
				Behaviour b = c as Behaviour;
				if (b != null) ((Behaviour)copy).m_Enabled = b.m_Enabled;
				Engine.Attach(go, copy);
				map[c] = copy;
				pairs.Add(new KeyValuePair<Component, Component>(c, copy));
			}
			foreach (Transform child in src.m_Transform.m_Children.ToArray())
				CloneTree(child.m_GameObject, go, map, pairs);
			return go;
		}

		internal static object Create(Type type)
		{
			try
			{
				return Activator.CreateInstance(type, true);
			}
			catch (MissingMethodException)
			{
				return RuntimeHelpers.GetUninitializedObject(type);
			}
		}

		// The fields that a prefab holds: serialized fields of the game's classes, all state of the stand-ins'.
		internal static FieldInfo[] SerializedFields(Type type)
		{
			FieldInfo[] result;
			if (s_Fields.TryGetValue(type, out result)) return result;
			List<FieldInfo> list = new List<FieldInfo>();
			Assembly engine = typeof(Object).Assembly;
			for (Type t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component)
				&& t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(Fields))
				{
					if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
					if (!IsSerializable(f.FieldType)) continue;
					if (f.IsPublic || f.IsDefined(typeof(SerializeField), false) || t.Assembly == engine) list.Add(f);
				}
			}
			result = list.ToArray();
			s_Fields[type] = result;
			return result;
		}

		internal static bool IsSerializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsPointer || t.IsInterface) return false;
			if (typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && IsSerializable(t.GetElementType());
			if (t.IsGenericType)
				return t.GetGenericTypeDefinition() == typeof(List<>) && IsSerializable(t.GetGenericArguments()[0]);
			// Any struct counts here. Unity serializes one of the game's own structs only when it
			// is marked [Serializable].
			if (t.IsValueType) return true;
			return t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false)
				&& (t.Namespace == null || !t.Namespace.StartsWith("System"));
		}

		static void CopyFields(object src, object dst, Type type, Dictionary<Object, Object> map, int depth)
		{
			foreach (FieldInfo f in SerializedFields(type))
				f.SetValue(dst, CloneValue(f.GetValue(src), map, depth));
		}

		static object CloneValue(object v, Dictionary<Object, Object> map, int depth)
		{
			if (v == null) return null;
			Object o = v as Object;
			if (o != null)
			{
				Object mapped;
				return map != null && map.TryGetValue(o, out mapped) ? mapped : v;
			}
			Type t = v.GetType();
			if (t.IsValueType || v is string) return v;
			Array a = v as Array;
			if (a != null)
			{
				Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) copy.SetValue(CloneValue(a.GetValue(i), map, depth), i);
				return copy;
			}
			IList list = v as IList;
			if (list != null)
			{
				IList copy = (IList)Activator.CreateInstance(t);
				foreach (object e in list) copy.Add(CloneValue(e, map, depth));
				return copy;
			}
			if (depth >= 7) return null;
			object instance = Create(t);
			CopyFields(v, instance, t, map, depth + 1);
			return instance;
		}
	}
}
