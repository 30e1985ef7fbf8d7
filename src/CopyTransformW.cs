/*
 * Each frame copies a target's world rotation, world position and local scale onto this object;
 * with no target it does nothing.
 */
using UnityEngine;

public class CopyTransformW : MonoBehaviour
{
	[SerializeField]
	Transform m_Target;

	public Transform TargetTransform
	{
		get
		{
			return m_Target;
		}
		set
		{
			m_Target = value;
		}
	}
	
	void Update()
	{
		if( m_Target == null )
		{
			return;
		}
		transform.rotation = m_Target.rotation;
		transform.localScale = m_Target.localScale;
		transform.position = m_Target.position;
	}
}
