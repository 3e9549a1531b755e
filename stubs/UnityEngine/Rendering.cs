// Stand-in for Unity's renderers, materials, textures, line renderers, particles and gizmos: they keep what they are told and draw nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture : Object
	{
		public int width = 1, height = 1;
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		public bool Resize(int width, int height) { this.width = width; this.height = height; return true; }
	}

	public class Material : Object
	{
		Dictionary<string, Color> colors = new Dictionary<string, Color>();
		public Material() { name = "Default-Material"; }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public void SetColor(string property, Color value) { colors[property] = value; }
		public Color GetColor(string property) { Color c; return colors.TryGetValue(property, out c) ? c : Color.white; }
	}

	public class Renderer : Component
	{
		Material own;
		public Material material
		{
			get { if (own == null) own = new Material(); return own; }
			set { own = value; }
		}
	}

	public class MeshRenderer : Renderer { }

	public class LineRenderer : Renderer
	{
		public Vector3[] positions = new Vector3[2];
		public Color startColor = Color.white, endColor = Color.white;
		public void SetVertexCount(int count) { System.Array.Resize(ref positions, count); }
		public void SetPosition(int index, Vector3 position) { positions[index] = position; }
		public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
	}

	public class ParticleSystem : Component
	{
		/// <summary>
		/// Play does nothing in this stub, while Unity starts the particle system emitting.
		/// </summary>
		public void Play() { }
	}

	public static class Gizmos
	{
		public static Color color;
		/// <summary>
		/// Both calls draw nothing here, while Unity draws them in the Scene view when gizmos are
		/// shown.
		/// </summary>
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}
}
