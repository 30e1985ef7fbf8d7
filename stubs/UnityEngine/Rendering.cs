// Stand-in for Unity's rendering types. Nothing is drawn here: renderers, meshes, materials, shaders,
// textures, lights and particle systems only hold the state the game sets and reads.
using System.Collections.Generic;
using UnityEngine.Internal;

namespace UnityEngine
{
	public enum TextureFormat
	{
		Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, RGBA4444 = 13
	}

	public enum RenderTextureFormat
	{
		ARGB32 = 0, Depth = 1, ARGBHalf = 2, RGB565 = 4, ARGB4444 = 5, Default = 7
	}

	public enum ColorSpace
	{
		Uninitialized = -1, Gamma = 0, Linear = 1
	}

	public enum LightmapsMode
	{
		NonDirectional = 0, CombinedDirectional = 1, SeparateDirectional = 2
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

		/// <summary>
		/// Any name gives a shader here, made on first request and then reused. Unity's Find
		/// returns null for a shader it does not have.
		/// </summary>
		public static Shader Find(string name)
		{
			Shader s;
			if (!s_Shaders.TryGetValue(name, out s) || !s)
			{
				s = new Shader();
				s.m_Name = name;
				s_Shaders[name] = s;
			}
			return s;
		}

		public static void SetGlobalColor(string propertyName, Color color) { }
		public static void SetGlobalFloat(string propertyName, float value) { }
		public static void SetGlobalVector(string propertyName, Vector4 vec) { }
		public static void WarmupAllShaders() { }
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> m_Properties = new Dictionary<string, object>();

		public Material(Shader shader)
		{
			this.shader = shader;
			m_Name = shader != null ? shader.name : "";
		}

		internal Material()
		{
		}

		public Shader shader { get; set; }

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

		T Get<T>(string name, T fallback)
		{
			object v;
			return m_Properties.TryGetValue(name, out v) && v is T ? (T)v : fallback;
		}

		/// <summary>
		/// This always returns true here, whatever the shader. Unity returns false when the shader
		/// lacks the property.
		/// </summary>
		public bool HasProperty(string propertyName) { return true; }
		public void SetColor(string propertyName, Color color) { m_Properties[propertyName] = color; }
		public Color GetColor(string propertyName) { return Get(propertyName, Color.white); }
		public void SetFloat(string propertyName, float value) { m_Properties[propertyName] = value; }
		public float GetFloat(string propertyName) { return Get(propertyName, 0f); }
		public void SetVector(string propertyName, Vector4 vector) { m_Properties[propertyName] = vector; }
		public void SetTexture(string propertyName, Texture texture) { m_Properties[propertyName] = texture; }
		public Texture GetTexture(string propertyName) { return Get<Texture>(propertyName, null); }
		public void SetTextureOffset(string propertyName, Vector2 offset) { m_Properties[propertyName + "_ST.offset"] = offset; }
		public void SetTextureScale(string propertyName, Vector2 scale) { m_Properties[propertyName + "_ST.scale"] = scale; }
	}

	public class Texture : Object
	{
		internal int m_Width = 2;
		internal int m_Height = 2;

		public virtual int width { get { return m_Width; } set { m_Width = value; } }
		public virtual int height { get { return m_Height; } set { m_Height = value; } }
	}

	public class Texture2D : Texture
	{
		Color[] m_Pixels;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true)
		{
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			m_Width = width;
			m_Height = height;
			this.format = format;
		}

		internal Texture2D()
		{
		}

		public TextureFormat format { get; private set; }

		Color[] Pixels
		{
			get
			{
				if (m_Pixels == null || m_Pixels.Length != m_Width * m_Height) m_Pixels = new Color[m_Width * m_Height];
				return m_Pixels;
			}
		}

		public Color GetPixel(int x, int y)
		{
			if (m_Width == 0 || m_Height == 0) return Color.clear;
			x = Mathf.Clamp(x, 0, m_Width - 1);
			y = Mathf.Clamp(y, 0, m_Height - 1);
			return Pixels[y * m_Width + x];
		}

		// Samples between the four nearest pixels at texture coordinates (0..1), edges clamped.
		public Color GetPixelBilinear(float u, float v)
		{
			float x = u * m_Width - 0.5f, y = v * m_Height - 0.5f;
			int x0 = Mathf.FloorToInt(x), y0 = Mathf.FloorToInt(y);
			Color bottom = Color.Lerp(GetPixel(x0, y0), GetPixel(x0 + 1, y0), x - x0);
			Color top = Color.Lerp(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), x - x0);
			return Color.Lerp(bottom, top, y - y0);
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x >= 0 && y >= 0 && x < m_Width && y < m_Height) Pixels[y * m_Width + x] = color;
		}

		public void Apply() { }
	}

	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth)
		{
			m_Width = width;
			m_Height = height;
			this.depth = depth;
		}

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth)
		{
			this.format = format;
		}

		internal RenderTexture()
		{
		}

		public int depth { get; set; }
		public RenderTextureFormat format { get; set; }
		public bool isCreated { get; private set; }

		public void Release() { isCreated = false; }
	}

	public class Cubemap : Texture
	{
	}

	public class Mesh : Object
	{
		public Mesh()
		{
			vertices = new Vector3[0];
			triangles = new int[0];
			uv = new Vector2[0];
			colors = new Color[0];
		}

		public Vector3[] vertices { get; set; }
		public Vector2[] uv { get; set; }
		public Color[] colors { get; set; }
		public int[] triangles { get; set; }
	}

	public abstract class Renderer : Component
	{
		Material[] m_Materials = new Material[] { new Material(Shader.Find("Diffuse")) };

		public bool enabled { get; set; }

		public Renderer()
		{
			enabled = true;
		}

		public Material material
		{
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; }
		}

		/// <summary>
		/// This is the same object as material here. In Unity, reading material gives this renderer
		/// its own copy, while sharedMaterial stays the shared one.
		/// </summary>
		public Material sharedMaterial
		{
			get { return material; }
			set { material = value; }
		}

		public Material[] materials
		{
			get { return m_Materials; }
			set { m_Materials = value ?? new Material[0]; }
		}

		public Material[] sharedMaterials
		{
			get { return m_Materials; }
			set { m_Materials = value ?? new Material[0]; }
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
		public Bounds localBounds { get; set; }
	}

	public sealed class ParticleSystemRenderer : Renderer
	{
	}

	public sealed class LODGroup : Component
	{
		public void ForceLOD(int index) { }
	}

	public sealed class MeshFilter : Component
	{
		Mesh m_Mesh;

		public Mesh mesh
		{
			get { if (m_Mesh == null) m_Mesh = new Mesh(); return m_Mesh; }
			set { m_Mesh = value; }
		}
	}

	public sealed class ParticleSystem : Component
	{
		bool m_Playing;
		float m_StartTime;

		/// <summary>
		/// Setting time is ignored here. In Unity it moves playback to the given time.
		/// </summary>
		public float time { get { return m_Playing ? Time.s_Time - m_StartTime : 0f; } set { } }

		public void Play() { Play(true); }
		public void Play(bool withChildren)
		{
			m_Playing = true;
			m_StartTime = Time.s_Time;
			if (withChildren) foreach (ParticleSystem p in Children()) p.Play(false);
		}
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren)
		{
			m_Playing = false;
			if (withChildren) foreach (ParticleSystem p in Children()) p.Stop(false);
		}

		IEnumerable<ParticleSystem> Children()
		{
			foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true))
				if (p != this) yield return p;
		}
	}

	public sealed class RenderSettings
	{
		public static bool fog { get; set; }
	}

	public sealed class LightmapData
	{
		public Texture2D lightmapFar { get; set; }
		public Texture2D lightmapNear { get; set; }
	}

	public sealed class LightmapSettings
	{
		public static LightmapData[] lightmaps { get; set; }
		public static LightmapsMode lightmapsMode { get; set; }
		public static ColorSpace bakedColorSpace { get; set; }
	}

	public sealed class Gizmos
	{
		public static Color color { get; set; }
		public static void DrawLine(Vector3 from, Vector3 to) { }
	}
}
