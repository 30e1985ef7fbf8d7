// Stand-in for UnityEngine.AndroidJavaObject: there is no Java here, so a call does nothing, unless a
// stand-in for that Java class is registered in StandIns (the native SDKs' stand-ins in stubs/). No
// licence or purchase check can pass through it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		/// <summary>Stand-ins of Java classes by class name: a call's method name and arguments in, its answer out.</summary>
		public static readonly Dictionary<string, Func<string, object[], object>> StandIns = new Dictionary<string, Func<string, object[], object>>();

		readonly string m_ClassName;

		public AndroidJavaObject(string className, params object[] args)
		{
			m_ClassName = className;
		}

		object Answer(string methodName, object[] args)
		{
			Func<string, object[], object> standIn;
			return m_ClassName != null && StandIns.TryGetValue(m_ClassName, out standIn) ? standIn(methodName, args) : null;
		}

		public void Call(string methodName, params object[] args) { Answer(methodName, args); }
		public void Dispose() { }
	}
}
