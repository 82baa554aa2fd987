using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Collects the meshes of the primitives drawn in a frame, in draw order, each with its material,
/// and ends them at the end of the frame. Textures outside the atlas get a material of their own.
/// The editor's immediate GL path only tracks the material it was begun with.
/// </summary>
public class AgeMeshBuilder : MonoBehaviour
{
	/// <summary>
	/// Where the clip texture sits in the atlas (lower left corner) and the fraction it spans.
	/// </summary>
	public float ClipTexOffset = 0f;
	public float ClipTexSpan = 1f;
	public Shader DynamicTextureShader;

	private readonly List<AgeMesh> frameMeshes = new List<AgeMesh>();
	private readonly List<Material> frameMaterials = new List<Material>();
	private readonly Dictionary<Texture2D, Material> dynamicMaterials = new Dictionary<Texture2D, Material>();
	private Material currentMaterial;
	private Material glMaterial;

	public void Init()
	{
		this.frameMeshes.Clear();
		this.frameMaterials.Clear();
		this.currentMaterial = null;
	}

	/// <summary>
	/// Makes the material current and hands back the primitive's mesh, created on first use and
	/// opened for building; the GL path passes no primitive and gets no mesh.
	/// </summary>
	public AgeMesh CheckMaterialSwitch(Material material, AgePrimitive primitive)
	{
		this.currentMaterial = material;
		if (primitive == null)
		{
			return null;
		}

		AgeMesh mesh = primitive.AgeMesh;
		if (mesh == null)
		{
			mesh = new AgeMesh();
		}

		if (!this.frameMeshes.Contains(mesh))
		{
			mesh.BeginBuilding();
			this.frameMeshes.Add(mesh);
			this.frameMaterials.Add(material);
		}

		return mesh;
	}

	public Material RegisterDynamicTexture(Texture2D texture)
	{
		Material material;
		if (!this.dynamicMaterials.TryGetValue(texture, out material))
		{
			material = new Material(this.DynamicTextureShader);
			material.mainTexture = texture;
			this.dynamicMaterials.Add(texture, material);
		}

		return material;
	}

	public void EndMesh()
	{
		for (int i = 0; i < this.frameMeshes.Count; i++)
		{
			this.frameMeshes[i].EndBuilding();
			this.frameMeshes[i].Draw();
		}
	}

	public void BeginGL(Material material)
	{
		this.glMaterial = material;
	}

	public void EndGL()
	{
		this.glMaterial = null;
	}

	// The editor draws the following through immediate GL calls, which the stand-in renderer does
	// not make: there is no editor here.
	public void RenderTextGL(AgeFont font, AgeRenderInfo renderInfo, Color tint, AgeTextAnchor alignment, int currentChar, int lineCount, List<string> lines, char padding, float alpha, float z, string owner)
	{
	}

	public void RenderArcGL(AgeRenderInfo renderInfo, float minAngle, float maxAngle, float radius, float thickness, int segmentsPerRevolution, Color tint, float alpha, float z, Rect textureCoords)
	{
	}

	public void RenderLineGL(AgeRenderInfo renderInfo, float z, Vector2 start, Vector2 end, float thickness, Rect textureCoords, Color tint, float alpha)
	{
	}

	public void RenderLineRadialGL(AgeRenderInfo renderInfo, float angle, float minRadius, float maxRadius, float thickness, Color tint, float alpha, float z, Rect textureCoords, int textureWidth, int textureHeight)
	{
	}
}
