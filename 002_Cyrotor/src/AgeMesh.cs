/// <summary>
/// Wraps a Unity mesh built from quads: callers fill lists of vertices, colors, two UV channels and
/// quad indices, and a bit mask records which of these must be rebuilt. A build runs BeginBuilding,
/// which clears the lists whose flags are set, then the caller refills those lists through the list
/// properties, then EndBuilding, which copies each dirty list into a cached array and assigns it to
/// the mesh. The Mark methods set flags between builds. Draw renders the mesh at once with the
/// identity matrix, and Dispose destroys it.
/// </summary>
public class AgeMesh
{
	public const int DirtyStructure = 1;

	public const int DirtyVertex = 2;

	public const int DirtyColor = 4;

	public const int DirtyUv = 8;

	public const int DirtyUv2 = 16;

	/// <summary>
	/// Bit mask of the Dirty constants; it starts at DirtyStructure so the first BeginBuilding
	/// clears and rebuilds every channel.
	/// </summary>
	private int dirtyFlags;

	private UnityEngine.Mesh mesh;

	private System.Collections.Generic.List<UnityEngine.Vector3> vertexList;

	private System.Collections.Generic.List<UnityEngine.Color> colorList;

	private System.Collections.Generic.List<UnityEngine.Vector2> uvList;

	private System.Collections.Generic.List<UnityEngine.Vector2> uv2List;

	private System.Collections.Generic.List<int> quadList;

	private System.Collections.Generic.List<AgePrimitive> debugPrimitivesList;

	/// <summary>
	/// Cached arrays that UpdateArray overwrites in place while the list length stays the same.
	/// </summary>
	private UnityEngine.Vector3[] vertexArray;

	private UnityEngine.Color[] colorArray;

	private UnityEngine.Vector2[] uvArray;

	private UnityEngine.Vector2[] uv2Array;

	private int[] quadArray;

	public AgeMesh()
	{
		this.dirtyFlags = 1;
		this.mesh = new UnityEngine.Mesh();
		this.vertexList = new System.Collections.Generic.List<UnityEngine.Vector3>();
		this.colorList = new System.Collections.Generic.List<UnityEngine.Color>();
		this.uvList = new System.Collections.Generic.List<UnityEngine.Vector2>();
		this.uv2List = new System.Collections.Generic.List<UnityEngine.Vector2>();
		this.quadList = new System.Collections.Generic.List<int>();
	}

	public int DirtyFlags
	{
		get
		{
			return this.dirtyFlags;
		}
		private set
		{
		}
	}

	public System.Collections.Generic.List<UnityEngine.Vector3> VertexList
	{
		get
		{
			return this.vertexList;
		}
		private set
		{
		}
	}

	public System.Collections.Generic.List<UnityEngine.Color> ColorList
	{
		get
		{
			return this.colorList;
		}
		private set
		{
		}
	}

	public System.Collections.Generic.List<UnityEngine.Vector2> UvList
	{
		get
		{
			return this.uvList;
		}
		private set
		{
		}
	}

	public System.Collections.Generic.List<UnityEngine.Vector2> Uv2List
	{
		get
		{
			return this.uv2List;
		}
		private set
		{
		}
	}

	public System.Collections.Generic.List<int> QuadList
	{
		get
		{
			return this.quadList;
		}
		private set
		{
		}
	}

	/// <summary>
	/// Created on first access; no method in this class fills or reads it.
	/// </summary>
	public System.Collections.Generic.List<AgePrimitive> DebugPrimitivesList
	{
		get
		{
			if (this.debugPrimitivesList == null)
			{
				this.debugPrimitivesList = new System.Collections.Generic.List<AgePrimitive>();
			}
			return this.debugPrimitivesList;
		}
		private set
		{
		}
	}

	public void BeginBuilding()
	{
		// A structure change marks every channel dirty and empties the index list and the mesh, so
		// the whole mesh is rebuilt from scratch.
		if (0 != (this.dirtyFlags & 1))
		{
			this.dirtyFlags |= 2;
			this.dirtyFlags |= 4;
			this.dirtyFlags |= 8;
			this.dirtyFlags |= 16;
			this.quadList.Clear();
			this.mesh.Clear();
		}
		// New vertex positions also force uv2 to be refilled, but colors and uv keep their
		// contents unless their own flags are set.
		if (0 != (this.dirtyFlags & 2))
		{
			this.dirtyFlags |= 16;
			this.vertexList.Clear();
		}
		if (0 != (this.dirtyFlags & 4))
		{
			this.colorList.Clear();
		}
		if (0 != (this.dirtyFlags & 8))
		{
			this.uvList.Clear();
		}
		if (0 != (this.dirtyFlags & 16))
		{
			this.uv2List.Clear();
		}
	}

	public void Dispose()
	{
		if (this.mesh != null)
		{
			UnityEngine.Object.Destroy(this.mesh);
		}
	}

	public virtual void Draw()
	{
		UnityEngine.Graphics.DrawMeshNow(this.mesh, UnityEngine.Matrix4x4.identity);
	}

	public void EndBuilding()
	{
		// Vertices are assigned first, so the later color, uv and index assignments are checked
		// against the new vertex count.
		if (this.dirtyFlags != 0)
		{
			if (0 != (this.dirtyFlags & 2))
			{
				this.UpdateArray<UnityEngine.Vector3>(ref this.vertexArray, this.vertexList);
				this.mesh.vertices = this.vertexArray;
			}
			if (0 != (this.dirtyFlags & 4))
			{
				// A count mismatch only logs a warning; the array is still assigned to the mesh.
				if (this.colorList.Count != this.vertexList.Count)
				{
					Cyrotor.Diagnostics.LogWarning("Invalid number of color", new object[0]);
				}
				this.UpdateArray<UnityEngine.Color>(ref this.colorArray, this.colorList);
				this.mesh.colors = this.colorArray;
			}
			if (0 != (this.dirtyFlags & 8))
			{
				if (this.uvList.Count != this.vertexList.Count)
				{
					Cyrotor.Diagnostics.LogWarning("Invalid number of uv", new object[0]);
				}
				this.UpdateArray<UnityEngine.Vector2>(ref this.uvArray, this.uvList);
				this.mesh.uv = this.uvArray;
			}
			if (0 != (this.dirtyFlags & 16))
			{
				if (this.uv2List.Count != this.vertexList.Count)
				{
					Cyrotor.Diagnostics.LogWarning("Invalid number of uv2", new object[0]);
				}
				this.UpdateArray<UnityEngine.Vector2>(ref this.uv2Array, this.uv2List);
				this.mesh.uv2 = this.uv2Array;
			}
			// Indices are read in groups of four as quads into submesh 0, so quadList should hold
			// a multiple of four entries.
			if (0 != (this.dirtyFlags & 1))
			{
				this.UpdateArray<int>(ref this.quadArray, this.quadList);
				this.mesh.SetIndices(this.quadArray, UnityEngine.MeshTopology.Quads, 0);
			}
			// After a build with no vertices the flags stay set, so the next BeginBuilding clears
			// and rebuilds the same channels again.
			if (this.vertexList.Count > 0)
			{
				this.dirtyFlags = 0;
			}
		}
	}

	public void MarkDirtyStructure()
	{
		this.dirtyFlags |= 1;
	}

	public void MarkDirtyColor()
	{
		this.dirtyFlags |= 4;
	}

	public void MarkDirtyVertex()
	{
		this.dirtyFlags |= 2;
	}

	public void MarkDirtyUv()
	{
		this.dirtyFlags |= 8;
	}

	public void MarkDirtyUv2()
	{
		this.dirtyFlags |= 16;
	}

	/// <summary>
	/// Maps x into mask texture U: (x - Clip.x) times InvClipWidth, scaled by ClipTexSpan and
	/// shifted by ClipTexOffset; x equal to Clip.x gives ClipTexOffset.
	/// </summary>
	private float FetchUMask(float x, AgeRenderInfo renderInfo)
	{
		return (x - renderInfo.Clip.x) * renderInfo.InvClipWidth * renderInfo.MeshBuilder.ClipTexSpan + renderInfo.MeshBuilder.ClipTexOffset;
	}

	/// <summary>
	/// Same mapping for V, but y is flipped, measured down from RenderArea.height + 1 - Clip.y.
	/// </summary>
	private float FetchVMask(float y, AgeRenderInfo renderInfo)
	{
		return (renderInfo.RenderArea.height + 1f - renderInfo.Clip.y - y) * renderInfo.InvClipHeight * renderInfo.MeshBuilder.ClipTexSpan + renderInfo.MeshBuilder.ClipTexOffset;
	}

	/// <summary>
	/// A list of 8 items into an array of length 8 is copied element by element; into an array of
	/// length 12 or a null array, a new array is made with ToArray.
	/// </summary>
	private void UpdateArray<T>(ref T[] array, System.Collections.Generic.List<T> list)
	{
		if (array == null)
		{
			array = list.ToArray();
		}
		else if (list.Count != array.Length)
		{
			array = list.ToArray();
		}
		else
		{
			for (int i = 0; i < list.Count; i++)
			{
				array[i] = list[i];
			}
		}
	}
}
