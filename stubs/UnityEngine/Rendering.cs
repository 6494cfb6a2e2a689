// Stands in for Unity's meshes, materials, textures and the scene's render components.
// Nothing is drawn: these keep the data that the scripts hand to the engine.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Mesh : Object
	{
		private Vector3[] vertexArray = new Vector3[0];
		private int[] triangleArray = new int[0];

		public UnityEngine.Rendering.IndexFormat indexFormat { get; set; }

		public Vector3[] vertices
		{
			get => (Vector3[])vertexArray.Clone();
			set
			{
				// As the engine does, vertices fewer than the triangles reference are refused and the mesh keeps its old ones.
				if (triangleArray.Length > 0 && triangleArray.Max() >= value.Length)
				{
					Debug.LogError("Mesh.vertices: " + value.Length + " vertices are too few for the triangles the mesh holds.");
					return;
				}
				vertexArray = (Vector3[])value.Clone();
			}
		}

		public int[] triangles
		{
			get => (int[])triangleArray.Clone();
			set => triangleArray = (int[])value.Clone();
		}

		public int vertexCount => vertexArray.Length;

		public void Clear()
		{
			vertexArray = new Vector3[0];
			triangleArray = new int[0];
		}

		// Normals only serve drawing, which the stand-in does not do.
		public void RecalculateNormals()
		{
		}
	}

	public class MeshFilter : Component
	{
		private Mesh ownMesh;

		public Mesh mesh
		{
			// Unity returns a copy of a mesh that was assigned, while this stub returns the same
			// object; only when none is set does it create and keep an empty mesh, as Unity does.
			get => ownMesh ??= new Mesh();
			set => ownMesh = value;
		}

		public Mesh sharedMesh => ownMesh;

		internal override Component Clone()
		{
			MeshFilter clone = (MeshFilter)base.Clone();
			clone.ownMesh = null;
			return clone;
		}
	}

	public class MeshCollider : Component
	{
		public Mesh sharedMesh { get; set; }
	}

	public class Renderer : Component
	{
		private Material assigned;
		private bool instanced;

		public Material sharedMaterial
		{
			get => assigned;
			set
			{
				assigned = value;
				instanced = false;
			}
		}

		public Material material
		{
			get
			{
				if (!instanced && assigned != null)
				{
					assigned = new Material(assigned);
					instanced = true;
				}
				return assigned;
			}
			set => sharedMaterial = value;
		}

		internal override Component Clone()
		{
			Renderer clone = (Renderer)base.Clone();
			clone.instanced = false;
			return clone;
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class Material : Object
	{
		private readonly Dictionary<string, object> properties = new Dictionary<string, object>();

		public Material(string name)
		{
			this.name = name;
		}

		public Material(Material source)
		{
			name = source.name + " (Instance)";
			properties = new Dictionary<string, object>(source.properties);
		}

		public Texture mainTexture
		{
			get => GetTexture("_MainTex");
			set => SetTexture("_MainTex", value);
		}

		public void SetInt(string name, int value) => properties[name] = value;

		public void SetFloat(string name, float value) => properties[name] = value;

		public void SetTexture(string name, Texture value) => properties[name] = value;

		public Texture GetTexture(string name) => properties.TryGetValue(name, out object value) ? value as Texture : null;

		public float GetFloat(string name) => properties.TryGetValue(name, out object value) ? System.Convert.ToSingle(value) : 0;
	}

	public enum FilterMode
	{
		Point,
		Bilinear
	}

	public class Texture : Object
	{
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
	}

	public class Texture2D : Texture
	{
		private Color[] pixels;

		public int width { get; }
		public int height { get; }

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
			pixels = new Color[width * height];
		}

		// Row after row from the bottom: pixel (x, y) is colors[y * width + x].
		public void SetPixels(Color[] colors)
		{
			// This stub accepts an array of any length, while Unity refuses one whose length is
			// not width times height.
			pixels = (Color[])colors.Clone();
		}

		public Color GetPixel(int x, int y) => pixels[y * width + x];

		/// <summary>
		/// Unity uploads changed pixels to the graphics card here, but this stub does nothing,
		/// since GetPixel reads the array directly.
		/// </summary>
		public void Apply()
		{
		}
	}

	public class Camera : Component
	{
		public Color backgroundColor { get; set; }
	}

	public class Light : Component
	{
		public float range { get; set; }
		public float intensity { get; set; }
	}

	public class Animator : Component
	{
	}

	public enum FogMode
	{
		Linear = 1
	}

	public static class RenderSettings
	{
		public static bool fog { get; set; }
		public static Color fogColor { get; set; } = new Color(0.5f, 0.5f, 0.5f);
		public static float fogDensity { get; set; }
		public static FogMode fogMode { get; set; }
		public static float fogStartDistance { get; set; }
		public static float fogEndDistance { get; set; }
	}

	public static class Gizmos
	{
		public static void DrawCube(Vector3 center, Vector3 size)
		{
		}
	}
}

namespace UnityEngine.Rendering
{
	public enum IndexFormat
	{
		UInt32
	}
}
