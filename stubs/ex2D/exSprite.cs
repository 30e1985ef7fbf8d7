// Stands in for ex2D's sprite components (exSpriteBase, exSprite, exSpriteBorder): they hold the
// sprite's atlas and index, its colour and its 2D scale. Nothing is drawn.
using UnityEngine;

public class exSpriteBase : MonoBehaviour
{
	public Color color = Color.white;
	public Vector2 scale = Vector2.one;
}

public class exSprite : exSpriteBase
{
	[SerializeField] exAtlas m_Atlas;
	public int index = -1;

	/// <summary>The sprite's atlas; a sprite whose art is missing has a blank one.</summary>
	public exAtlas atlas
	{
		get
		{
			if (m_Atlas == null)
			{
				m_Atlas = ScriptableObject.CreateInstance<exAtlas>();
			}
			return m_Atlas;
		}
	}

	public void SetSprite(exAtlas newAtlas, int newIndex, bool resize = true)
	{
		m_Atlas = newAtlas;
		index = newIndex;
	}

	/// <summary>ex2D rebuilds the sprite's mesh here; with nothing drawn there is nothing to rebuild.</summary>
	public void Commit()
	{
	}
}

public class exSpriteBorder : exSpriteBase
{
}
