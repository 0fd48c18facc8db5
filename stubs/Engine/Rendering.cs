// Stand-in for Unity's rendering (UnityEngine.Renderer, SpriteRenderer, MeshRenderer, MeshFilter, Mesh, Material, LineRenderer, ParticleSystem, Sprite): nothing is drawn, values are held.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		Material mMaterial;

		public bool enabled { get; set; } = true;
		public int sortingOrder { get; set; }

		// The renderer's own copy, made on first use as in Unity.
		public Material material => mMaterial ?? (mMaterial = new Material());

		// Inside the main camera's view, from the renderer's position.
		public bool isVisible
		{
			get
			{
				Camera camera = Camera.main;
				if (!enabled || !gameObject.activeInHierarchy || camera == null)
				{
					return false;
				}
				Vector3 p = camera.WorldToViewportPoint(transform.position);
				return p.x >= 0 && p.x <= 1 && p.y >= 0 && p.y <= 1;
			}
		}
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
	}

	public class MeshRenderer : Renderer
	{
	}

	public class MeshFilter : Component
	{
		Mesh mMesh;

		// Like Unity, `mesh` gives this filter its own instance (a clone's filter copies the shared one).
		public Mesh mesh
		{
			get
			{
				if (mMesh == null || mMesh.mOwner != this)
				{
					mMesh = mMesh == null ? new Mesh() : new Mesh(mMesh);
					mMesh.mOwner = this;
				}
				return mMesh;
			}
		}
	}

	public class Mesh : Object
	{
		internal MeshFilter mOwner;

		public Vector3[] vertices { get; set; } = new Vector3[0];
		public int[] triangles { get; set; } = new int[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public int vertexCount => vertices.Length;

		public Mesh()
		{
		}

		internal Mesh(Mesh source)
		{
			vertices = (Vector3[])source.vertices.Clone();
			triangles = (int[])source.triangles.Clone();
			uv = (Vector2[])source.uv.Clone();
		}

		public void Clear()
		{
			vertices = new Vector3[0];
			triangles = new int[0];
			uv = new Vector2[0];
		}
	}

	public class Material : Object
	{
		Dictionary<string, Color> mColors = new Dictionary<string, Color>();

		public Material()
		{
		}

		public Material(Material source)
		{
			name = source.name;
			mColors = new Dictionary<string, Color>(source.mColors);
		}

		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }

		// An unset colour reads as white, the default tint.
		public Color GetColor(string propertyName) => mColors.TryGetValue(propertyName, out Color c) ? c : Color.white;
		public void SetColor(string propertyName, Color value) => mColors[propertyName] = value;
	}

	public class LineRenderer : Renderer
	{
		Vector3[] mPositions = new Vector3[0];

		public int positionCount => mPositions.Length;

		public void SetVertexCount(int count) => Array.Resize(ref mPositions, Math.Max(0, count));
		public void SetPosition(int index, Vector3 position) => mPositions[index] = position;
		public Vector3 GetPosition(int index) => mPositions[index];
		public void SetColors(Color start, Color end) { }
		public void SetWidth(float start, float end) { }
	}

	public class ParticleSystem : Component
	{
	}

	public class Sprite : Object
	{
	}
}
