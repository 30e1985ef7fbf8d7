using UnityEngine;

/// <summary>
/// The figure of a hit, drawn on the 2D layer where it struck: it rises from its start, fades and
/// goes back to its pool.
/// </summary>
public class DamageFont : MonoBehaviour
{
	public enum ColorType
	{
		ToEnemy,
		ToUser,
	}

	public UILabel label;
	public float panelWidth = 600.0f;

	public int value;
	public DamageData.Efficacy efficacy;
	public ColorType colorType;

	protected float lifeTime = 1.0f;
	float elapsed;

	/// <summary>The width of the figure on the panel.</summary>
	public float GetWidth()
	{
		return label != null ? label.width : 0.0f;
	}

	public void SetColor(Color color)
	{
		if (label != null)
		{
			label.color = color;
		}
	}

	public void Setup(bool isPlus, int damageValue, Vector3 s2dpos, Vector3 attackerPos, Vector3 offset2D, DamageData.Efficacy damageEfficacy, ColorType fontColorType)
	{
		value = damageValue;
		efficacy = damageEfficacy;
		colorType = fontColorType;
		Show((isPlus ? "+" : "") + damageValue, fontColorType == ColorType.ToUser ? Color.red : Color.white);
	}

	protected void Show(string text, Color color)
	{
		elapsed = 0.0f;
		gameObject.SetActive(true);
		if (label != null)
		{
			label.text = text;
			label.color = color;
		}
	}

	void Update()
	{
		elapsed += Time.deltaTime;
		transform.localPosition += Vector3.up * Time.deltaTime * 40.0f;
		if (elapsed >= lifeTime)
		{
			gameObject.SetActive(false);
		}
	}
}

/// <summary>An HP heal's figure, in green.</summary>
public class HealFont : DamageFont
{
	public void ReSetup(int healValue, Vector3 position)
	{
		value = healValue;
		transform.position = position;
		Show("+" + healValue, Color.green);
	}
}

/// <summary>An SP heal's figure.</summary>
public class SpHealFont : DamageFont
{
	public void Setup(int num, Vector3 position)
	{
		value = num;
		transform.position = position;
		Show("+" + num, Color.cyan);
	}
}

/// <summary>SP taken away.</summary>
public class SpDamageFont : DamageFont
{
	public void Setup(int damageValue, Vector3 position, Vector3 attackerVec)
	{
		value = damageValue;
		transform.position = position;
		Show("-" + damageValue, Color.magenta);
	}
}

/// <summary>SP handed to another member.</summary>
public class SpDistributeFont : DamageFont
{
	public void Setup(int distributeValue, Vector3 position)
	{
		value = distributeValue;
		transform.position = position;
		Show("-" + distributeValue, Color.blue);
	}
}
