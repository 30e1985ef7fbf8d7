/*
 * Base component for features: a subclass overrides AppendFeature to add its content under the
 * given parent; the base method does nothing.
 */
using UnityEngine;
using System.Collections;
using UnityTools;

public class FeatureBase : MonoBehaviour 
{
	public const string UI_PATH_ROOT = "Resources_CN/UI/Prefabs";
	
	public string featureName = "WChat China";
	
	public virtual void AppendFeature(Transform parent, Hashtable ht = null)
	{
		
	}
}
