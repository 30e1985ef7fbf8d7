// Stand-in for NGUI's UIRect: the common base of widgets and panels, something with an alpha that
// sits in a hierarchy of such rectangles.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	public abstract float alpha { get; set; }

	/// <summary>The nearest rectangle above this one.</summary>
	public UIRect parent
	{
		get { return transform.parent != null ? NGUITools.FindInParents<UIRect>(transform.parent.gameObject) : null; }
	}

	/// <summary>Brings what is drawn up to date at once (nothing is drawn here).</summary>
	public void Update() { }
}
