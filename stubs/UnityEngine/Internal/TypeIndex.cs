// Part of the engine stand-in: finds a class by its name over the loaded assemblies, as Unity finds a
// script by its class name. The game's own classes come before the stand-ins'.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Internal
{
	internal static class TypeIndex
	{
		static readonly Dictionary<string, Type> s_Cache = new Dictionary<string, Type>();

		internal static void Reset()
		{
			s_Cache.Clear();
		}

		internal static Type Find(string name, Type baseType)
		{
			string key = baseType.FullName + ":" + name;
			Type found;
			if (s_Cache.TryGetValue(key, out found)) return found;
			Assembly engine = typeof(Object).Assembly;
			int best = int.MaxValue;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (a.IsDynamic || a.FullName.StartsWith("System") || a.FullName.StartsWith("Microsoft")) continue;
				Type[] types;
				try { types = a.GetTypes(); }
				catch (ReflectionTypeLoadException e) { types = e.Types; }
				foreach (Type t in types)
				{
					if (t == null || t.Name != name || !baseType.IsAssignableFrom(t)) continue;
					int rank = (a == engine ? 2 : 0) + (string.IsNullOrEmpty(t.Namespace) ? 0 : 1);
					if (rank < best) { best = rank; found = t; }
				}
			}
			s_Cache[key] = found;
			return found;
		}
	}
}
