using UnityEngine;

/// <summary>
/// The HP bar over a stage object: its fill is the HP rate, it shows for a while after a hit and
/// carries the object's level and state icon.
/// </summary>
public class UI_Life : MonoBehaviour
{
	public enum IconType
	{
		None,
		Leader,
		Target,
	}

	[System.NonSerialized]
	public StageObject parent;
	public UISprite gauge;
	public UISprite icon;
	public UILabel levelLabel;

	public Color color = Color.white;
	public float fillAmount = 1.0f;
	public IconType iconType = IconType.None;

	float dispTime;

	public void DispOn(float displayTime)
	{
		gameObject.SetActive(true);
		dispTime = displayTime;
	}

	public void DispOff()
	{
		dispTime = 0.0f;
		gameObject.SetActive(false);
	}

	public void SetupIcon(IconType icon)
	{
		iconType = icon;
		if (this.icon != null)
		{
			this.icon.enabled = icon != IconType.None;
			this.icon.spriteName = icon.ToString();
		}
	}

	public void SetupLevel(bool isVisible, int level)
	{
		if (levelLabel != null)
		{
			levelLabel.enabled = isVisible;
			levelLabel.text = "Lv" + level;
		}
	}

	void Update()
	{
		if (gauge != null)
		{
			gauge.fillAmount = fillAmount;
			gauge.color = color;
		}
		if (parent != null)
		{
			transform.position = parent.transform.position;
		}
		if (dispTime > 0.0f)
		{
			dispTime -= Time.deltaTime;
			if (dispTime <= 0.0f)
			{
				DispOff();
			}
		}
	}
}
