// Part of the engine stand-in: blank assets for missing art (textures, materials, clips, fonts...),
// and the concrete component for an abstract one (a Collider gets a BoxCollider, a Renderer a MeshRenderer).
using System;

namespace UnityEngine.Internal
{
	internal static class Assets
	{
		internal static Object Blank(Type t, string name)
		{
			if (t.IsAbstract || t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t)) return null;
			Object o = typeof(ScriptableObject).IsAssignableFrom(t) ? ScriptableObject.CreateInstance(t) : (Object)Cloner.Create(t);
			o.m_Name = name;
			return o;
		}

		internal static Type Concrete(Type t)
		{
			if (!t.IsAbstract) return t;
			if (t == typeof(Collider)) return typeof(BoxCollider);
			if (t == typeof(Renderer)) return typeof(MeshRenderer);
			return null;
		}
	}
}
