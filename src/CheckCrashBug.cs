/*
 * Builds a Java object through Unity's Android bridge, keeps it in a static field, and calls its
 * CheckBug method.
 */
using UnityEngine;

public class CheckCrashBug : MonoBehaviour
{
	private static AndroidJavaObject m_MTOperator;
	
	public static void registerCheckCrashBug()
	{
		m_MTOperator = new AndroidJavaObject("com.dalvivia.wcat.vk.MyCrashHandler");
		m_MTOperator.Call("CheckBug");
	}
	
}
