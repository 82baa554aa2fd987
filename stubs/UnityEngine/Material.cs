// Stand-in for the Unity engine's Material: a shader with its property values, kept by name.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>A shader and the values of its properties, kept in dictionaries by property name.</summary>
	public class Material : Object
	{
		private readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		private readonly Dictionary<string, Vector2> textureScales = new Dictionary<string, Vector2>();
		private readonly Dictionary<string, Vector2> textureOffsets = new Dictionary<string, Vector2>();
		private int queue = -1;

		/// <summary>The renderer that made this material as its own copy.</summary>
		internal Renderer owner;

		public Material(Shader shader)
		{
			this.shader = shader;
			this.name = string.Empty;
		}

		/// <summary>A copy of the source: same shader, same values.</summary>
		public Material(Material source)
		{
			this.shader = source.shader;
			this.name = source.name;
			this.queue = source.queue;
			this.textures = new Dictionary<string, Texture>(source.textures);
			this.floats = new Dictionary<string, float>(source.floats);
			this.colors = new Dictionary<string, Color>(source.colors);
			this.textureScales = new Dictionary<string, Vector2>(source.textureScales);
			this.textureOffsets = new Dictionary<string, Vector2>(source.textureOffsets);
		}

		public Shader shader { get; set; }

		/// <summary>The queue set on the material, or else the shader's.</summary>
		public int renderQueue
		{
			get { return this.queue >= 0 || this.shader == null ? this.queue : this.shader.renderQueue; }
			set { this.queue = value; }
		}

		public Texture mainTexture
		{
			get { return this.GetTexture("_MainTex"); }
			set { this.SetTexture("_MainTex", value); }
		}

		public bool HasProperty(string propertyName)
		{
			return (this.shader != null && this.shader.properties.Contains(propertyName))
				|| this.textures.ContainsKey(propertyName) || this.floats.ContainsKey(propertyName) || this.colors.ContainsKey(propertyName);
		}

		public Texture GetTexture(string propertyName)
		{
			Texture texture;
			return this.textures.TryGetValue(propertyName, out texture) ? texture : null;
		}

		public void SetTexture(string propertyName, Texture texture)
		{
			this.textures[propertyName] = texture;
		}

		public void SetFloat(string propertyName, float value)
		{
			this.floats[propertyName] = value;
		}

		public void SetTextureScale(string propertyName, Vector2 scale)
		{
			this.textureScales[propertyName] = scale;
		}

		public void SetTextureOffset(string propertyName, Vector2 offset)
		{
			this.textureOffsets[propertyName] = offset;
		}
	}
}
