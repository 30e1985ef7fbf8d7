using UnityEngine;

/// <summary>
/// The camera's blur image effect (cone-tap blur): its shader, the number of passes and how far
/// each pass spreads (0: no blur). Nothing is rendered here, so it only holds its settings for the
/// screens that fade it in and out.
/// </summary>
public class BlurEffect : MonoBehaviour
{
	public int iterations = 3;
	public float blurSpread = 0.6f;
	public Shader blurShader;
}
