/*
 * Warp arrow effect. Start makes the arrow's colour fade to transparent and back once a second and
 * spins it 360° on x every 4 seconds. SetupEvil tints the arrow dark purple and adds an EvilWarp
 * prefab as a sibling.
 */
using UnityEngine;

/// <summary>
/// 矢印エミッタ郡
/// </summary>
public class WarpArrow : MonoBehaviour
{
	/// <summary>
	/// 禍々時く
	/// </summary>
	public void SetupEvil()
	{
		// An opaque dark purple, with channels written as fractions of 255.
		renderer.material.color = new Color(47f/255, 0f, 68f/255, 255f/255);
		
		GameObject obj = (GameObject)GameObject.Instantiate(Resources.Load("Common/Prefabs/EvilWarp"));
		// Parenting to this parent makes the prefab a sibling at the parent's origin with unit
		// scale.
		obj.transform.parent = transform.parent;
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localScale = Vector3.one;
	}
	
	void Start()
	{
		// The colour read here sets the fade target, so a tint set earlier is kept while only
		// alpha animates.
		Color color = renderer.material.color;
		iTween.ColorTo(gameObject, iTween.Hash(
			"color", new Color(color.r, color.g, color.b, 0f),
			"time", 1f,
			"looptype", iTween.LoopType.pingPong
		));
		
		iTween.RotateAdd(gameObject, iTween.Hash(
			"x", -360f,
			"time", 4f,
			"looptype", iTween.LoopType.loop,
			"easetype", iTween.EaseType.linear
		));
	}
}
