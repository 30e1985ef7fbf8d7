// Stand-in for UnityEngine.ScriptableObject: a data object outside the scene.
using System;
using UnityEngine.Internal;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject o = (ScriptableObject)Cloner.Create(type);
			MethodInfoCall(o, "Awake");
			MethodInfoCall(o, "OnEnable");
			return o;
		}

		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}

		static void MethodInfoCall(ScriptableObject o, string name)
		{
			System.Reflection.MethodInfo m = o.GetType().GetMethod(name, System.Reflection.BindingFlags.Instance
				| System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			if (m == null) return;
			try { m.Invoke(o, null); }
			catch (System.Reflection.TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
		}
	}
}
