// Part of the engine stand-in: blank assets for missing art (textures, materials, clips, fonts...,
// and NGUI's atlases, components on prefabs of their own),
// and the concrete component for an abstract one (a Collider gets a BoxCollider, a Renderer a MeshRenderer).
using System;

namespace UnityEngine.Internal
{
	internal static class Assets
	{
		internal static bool IsArt(Type t)
		{
			return typeof(Object).IsAssignableFrom(t) && t != typeof(GameObject)
				&& (!typeof(Component).IsAssignableFrom(t) || t == typeof(UIAtlas));
		}

		internal static Object Blank(Type t, string name)
		{
			if (t == typeof(UIAtlas))
			{
				GameObject prefab = new GameObject(name);
				Engine.MakeAsset(prefab);
				prefab.m_Placeholder = true;
				return prefab.AddComponent(t);
			}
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
