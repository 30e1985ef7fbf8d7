using UnityEngine;

/// <summary>How two stage objects stand to each other, and the colour each team's sensor area shows.</summary>
public class Relationship
{
	public enum Type
	{
		Friend,
		Enemy,
	}

	public class Info
	{
		public Color color;

		public Info(Color color)
		{
			this.color = color;
		}
	}

	/// <summary>By team id: the user's team red, the other blue.</summary>
	public static Info[] Infos = new Info[] {
		new Info(new Color(1.0f, 0.0f, 0.0f, 0.5f)),
		new Info(new Color(0.0f, 0.0f, 1.0f, 0.5f)),
	};
}
