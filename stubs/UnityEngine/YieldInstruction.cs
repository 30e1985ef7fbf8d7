// Stand-in for UnityEngine.YieldInstruction and the waits a coroutine yields (Coroutine, WaitForSeconds,
// WaitForEndOfFrame, WaitForFixedUpdate); Internal/Coroutines.cs runs them on simulated time.
using System.Collections;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Routine;
		internal string m_MethodName;
		internal object m_Wait;
		internal float m_ResumeTime;
		internal int m_YieldFrame;
		internal Coroutine m_Parent;
		internal bool m_Done;

		internal Coroutine()
		{
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;

		public WaitForSeconds(float seconds)
		{
			m_Seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}
}
