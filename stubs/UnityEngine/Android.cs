// Stand-in for UnityEngine.AndroidJavaObject and AndroidJavaClass: there is no Java here, so a call does
// nothing and answers the default of its type (null, 0, false), unless a stand-in for that Java class is
// registered in StandIns (the native SDKs' stand-ins in stubs/). No licence or purchase check can pass
// through it.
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
		public ReturnType Call<ReturnType>(string methodName, params object[] args)
		{
			object answer = Answer(methodName, args);
			return answer is ReturnType ? (ReturnType)answer : default(ReturnType);
		}
		public void CallStatic(string methodName, params object[] args) { }
		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) { return default(ReturnType); }
		public FieldType Get<FieldType>(string fieldName) { return default(FieldType); }
		public void Set<FieldType>(string fieldName, FieldType val) { }
		public FieldType GetStatic<FieldType>(string fieldName) { return default(FieldType); }
		public void SetStatic<FieldType>(string fieldName, FieldType val) { }
		public IntPtr GetRawObject() { return IntPtr.Zero; }
		public IntPtr GetRawClass() { return IntPtr.Zero; }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className)
		{
		}
	}
}
