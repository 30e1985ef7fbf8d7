/*
 * Holds the PvP in-game HUD anchors, grids and start graphics, and on Start derives panelWidth
 * from the parent panel's size.
 */
using UnityEngine;

public class UI_PvpInGame : MonoBehaviour
{
	public UIAnchor selfAnchor;

	public UIAnchor targetAnchor;

	public UIAnchor top;

	public UIAnchor center;

	public GameObject planelParent;

	public UIGrid selfIconParent;

	public UIGrid targetIconParent;

	public UISprite labelTime1;

	public UISprite labelTime2;

	public GameObject startObj;

	public UITexture startTexture;

	public float panelWidth = 600f;

	private void Start()
	{
		UIPanel panel = planelParent.GetComponent<UIPanel>();
		float width = panel.width;
		float height = panel.height;
		// For a 1000x600 panel, ratio = min(0.75, 0.6) = 0.6 and panelWidth = min(1000, 360) =
		// 360. For an 800x1000 panel, ratio = 0.75 and panelWidth = min(800, 750) = 750.
		float ratio = Mathf.Min(0.75f, height / width);
		panelWidth = Mathf.Min(width, height * ratio);
	}

	private void OnButton(GameObject obj)
	{
	}
}
