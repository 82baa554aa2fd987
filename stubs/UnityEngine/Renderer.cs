// Stand-in for the Unity engine's Renderer: the materials an object is drawn with; nothing is drawn.
namespace UnityEngine
{
	/// <summary>
	/// Draws nothing; keeps its materials. Reading material or materials gives this renderer its
	/// own copies of the shared ones, as the engine does.
	/// </summary>
	public class Renderer : Component
	{
		private Material[] shared = new Material[0];

		public bool enabled { get; set; } = true;

		public Material sharedMaterial
		{
			get { return this.shared.Length > 0 ? this.shared[0] : null; }
			set { this.shared = new Material[] { value }; }
		}

		public Material material
		{
			get { return this.shared.Length > 0 ? this.materials[0] : null; }
			set { this.materials = new Material[] { value }; }
		}

		public Material[] materials
		{
			get
			{
				for (int i = 0; i < this.shared.Length; i++)
				{
					Material source = this.shared[i];
					if (source != null && source.owner != this)
					{
						this.shared[i] = new Material(source) { name = source.name + " (Instance)", owner = this };
					}
				}
				return (Material[])this.shared.Clone();
			}
			set
			{
				this.shared = value == null ? new Material[0] : (Material[])value.Clone();
				foreach (Material material in this.shared)
				{
					if (material != null)
					{
						material.owner = this;
					}
				}
			}
		}
	}
}
