/*
 * Flickers a list of radiation lights. Start gives each light random Perlin noise coordinates in
 * the range 0 to 1 and records its material colour. Update moves along the noise and sets each
 * light's alpha to its start alpha times the noise times the shared alpha field.
 */
using UnityEngine;
using System.Collections.Generic;

public class Sunlight : MonoBehaviour
{
	[System.Serializable]
	public class LightTex
	{
		public RadiationPrimitive radiation;
		public Vector2 noiseScale = Vector2.zero;
		public Vector2 noiseAlpha = Vector2.zero;
		public Color startColor;
	};
	
	public List<LightTex> lights = new List<LightTex>();
	
	/// <summary>
	/// The shared multiplier for every light's alpha, so setting it to 0 hides all of them.
	/// </summary>
	public float alpha = 1.0f;

	void Start()
	{
		if (CameraManager.I.root3D != null)
		{
		}
		foreach (LightTex l in lights)
		{
			l.noiseScale = new Vector2(Random.Range(0f, 1.0f), Random.Range(0f, 1.0f));
			// Each light gets a different noise position, so the lights flicker independently.
			l.noiseAlpha = new Vector2(Random.Range(0f, 1.0f), Random.Range(0f, 1.0f));
			// The colour is recorded once at Start, and later Updates scale only its alpha.
			l.startColor = l.radiation.renderer.material.color;
		}
	}

	void Update()
	{
		foreach (LightTex l in lights)
		{
			// Only y advances with game time, moving along a line through the noise.
			l.noiseAlpha.y += TimeManager.I.DeltaTime3D;
			// For example, a start alpha of 0.8, noise of 0.5 and alpha of 1 give 0.4.
			l.radiation.renderer.material.color = 
				new Color(l.startColor.r, l.startColor.g, l.startColor.b, 
				l.startColor.a * Mathf.PerlinNoise(l.noiseAlpha.x, l.noiseAlpha.y) * this.alpha);
		}
	}
}
