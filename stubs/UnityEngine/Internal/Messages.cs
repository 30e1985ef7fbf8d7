// Part of the engine stand-in: finds and calls the game's message methods (Awake, Update, OnClick...)
// by reflection, as Unity does, whatever their access.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Internal
{
	internal static class Messages
	{
		static readonly Dictionary<(Type, string, int), MethodInfo> s_Cache = new Dictionary<(Type, string, int), MethodInfo>();
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		// The instance method of that name with that many parameters (0 or 1), looked up the class chain.
		internal static MethodInfo FindMethod(Type type, string name, int parameterCount)
		{
			(Type, string, int) key = (type, name, parameterCount);
			MethodInfo found;
			if (s_Cache.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(Flags))
				{
					if (m.Name == name && m.GetParameters().Length == parameterCount && !m.IsGenericMethodDefinition)
					{
						found = m;
						break;
					}
				}
				if (found != null) break;
			}
			s_Cache[key] = found;
			return found;
		}

		// Calls the parameterless message method if the script has one; an IEnumerator result runs as a coroutine.
		internal static bool Call(MonoBehaviour target, string name)
		{
			MethodInfo m = FindMethod(target.GetType(), name, 0);
			if (m == null) return false;
			Call(target, m, null);
			return true;
		}

		internal static void Call(MonoBehaviour target, MethodInfo m, object[] args)
		{
			try
			{
				object result = m.Invoke(target, args);
				IEnumerator routine = result as IEnumerator;
				if (routine != null && !target.m_Destroyed) target.StartCoroutine(routine);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			catch (ArgumentException e)
			{
				Debug.LogException(e);
			}
		}

		// SendMessage: every script of a live object that has the method gets it. True if one had it.
		internal static bool Send(GameObject go, string name, object value)
		{
			bool received = false;
			if (!go.activeInHierarchy) return false;
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.m_Destroyed) continue;
				Type type = mb.GetType();
				MethodInfo one = FindAccepting(type, name, value);
				MethodInfo none = FindMethod(type, name, 0);
				if (one != null && (value != null || none == null) && Accepts(one, value))
				{
					Call(mb, one, new object[] { value });
					received = true;
				}
				else if (none != null)
				{
					Call(mb, none, null);
					received = true;
				}
			}
			return received;
		}

		// Of the one-parameter methods of that name, the first that takes the value (else the first).
		static MethodInfo FindAccepting(Type type, string name, object value)
		{
			MethodInfo first = FindMethod(type, name, 1);
			if (first == null || Accepts(first, value)) return first;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(Flags))
					if (m.Name == name && m.GetParameters().Length == 1 && !m.IsGenericMethodDefinition && Accepts(m, value)) return m;
			return first;
		}

		static bool Accepts(MethodInfo m, object value)
		{
			Type p = m.GetParameters()[0].ParameterType;
			if (value == null) return !p.IsValueType;
			return p.IsInstanceOfType(value);
		}
	}
}
