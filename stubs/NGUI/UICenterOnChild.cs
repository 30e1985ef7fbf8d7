// Stand-in for NGUI's UICenterOnChild: scrolls the scroll view above it so that one of its children
// sits in the middle of the view; onStart is told which child when a centring starts.
using UnityEngine;

public class UICenterOnChild : MonoBehaviour
{
	const float springStrength = 8f;
	public System.Action<GameObject> onStart;

	GameObject mCenteredObject;

	public GameObject centeredObject { get { return mCenteredObject; } }

	void Start()
	{
		Recenter();
	}

	/// <summary>Centres on the active child nearest to the middle of the view.</summary>
	public void Recenter()
	{
		UIScrollView sv = NGUITools.FindInParents<UIScrollView>(gameObject);
		if (sv == null) return;
		Vector3 centre = ViewCentre(sv);
		Transform closest = null;
		float best = float.MaxValue;
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform t = transform.GetChild(i);
			if (!t.gameObject.activeInHierarchy) continue;
			float d = (t.position - centre).sqrMagnitude;
			if (d < best) { best = d; closest = t; }
		}
		if (closest != null) CenterOn(sv, closest, false);
	}

	public void CenterOnImmediate(Transform target)
	{
		UIScrollView sv = NGUITools.FindInParents<UIScrollView>(gameObject);
		if (sv != null && target != null) CenterOn(sv, target, true);
	}

	void CenterOn(UIScrollView sv, Transform target, bool immediate)
	{
		Transform pt = sv.transform;
		Vector3 offset = pt.InverseTransformPoint(target.position) - pt.InverseTransformPoint(ViewCentre(sv));
		if (!sv.canMoveHorizontally) offset.x = 0f;
		if (!sv.canMoveVertically) offset.y = 0f;
		offset.z = 0f;
		mCenteredObject = target.gameObject;
		if (immediate)
		{
			sv.MoveRelative(-offset);
			return;
		}
		SpringPanel.Begin(sv.gameObject, pt.localPosition - offset, springStrength);
		if (onStart != null) onStart(mCenteredObject);
	}

	static Vector3 ViewCentre(UIScrollView sv)
	{
		Vector4 clip = sv.panel.finalClipRegion;
		return sv.transform.TransformPoint(new Vector3(clip.x, clip.y, 0f));
	}
}
