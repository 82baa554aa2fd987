/*
 * Draws a tinted texture as one quad over its transform's rectangle, only while playing. Render
 * takes the atlas material and the texture's atlas rect when the atlas holds the texture.
 * Otherwise it takes a per-texture material from the mesh builder. It gets the primitive's mesh
 * through CheckMaterialSwitch and writes only the mesh parts whose dirty flags are set.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A textured quad filling its transform's rectangle, tinted; the texture comes from the atlas
/// when it was packed there, otherwise it is drawn with a material of its own.
/// </summary>
[ExecuteInEditMode]
public class AgePrimitiveImage : AgePrimitive
{
	[SerializeField]
	private Texture2D image;

	public Texture2D Image
	{
		get
		{
			return this.image;
		}

		set
		{
			if (this.image != value)
			{
				if (Application.isPlaying)
				{
					this.CheckImageChange(this.image, value);
				}

				this.image = value;
				// Only the UVs are marked dirty, since the quad's shape and colour do not depend
				// on the texture.
				if (this.AgeMesh != null)
				{
					this.AgeMesh.MarkDirtyUv();
				}
			}
		}
	}

	public override void Render(AgeRenderInfo renderInfo, float alpha, float z, float zBias)
	{
		if (this.Image == null || !Application.isPlaying)
		{
			return;
		}

		Rect textureCoords = Rect.MinMaxRect(0f, 0f, 1f, 1f);
		float texelOffset = 0f;
		Rect atlasCoords;
		// Without an atlas entry, the texture's full 0 to 1 range is used, with a material the
		// mesh builder creates once per texture.
		if (renderInfo.Atlas != null && renderInfo.Atlas.TextureMap.TryGetValue(this.Image, out atlasCoords))
		{
			this.AgeMesh = renderInfo.MeshBuilder.CheckMaterialSwitch(renderInfo.Atlas.AtlasMaterial, this);
			textureCoords = atlasCoords;
			texelOffset = AgeUtils.ComputeTexelOffset(renderInfo.Atlas.MegaTexture.width);
		}
		else
		{
			this.AgeMesh = renderInfo.MeshBuilder.CheckMaterialSwitch(renderInfo.MeshBuilder.RegisterDynamicTexture(this.Image), this);
		}

		if (this.AgeMesh.DirtyFlags != AgeRenderFlags.None)
		{
			this.RenderQuad(renderInfo, alpha, -z, textureCoords, texelOffset);
		}
	}

	private void RenderQuad(AgeRenderInfo renderInfo, float alpha, float z, Rect textureCoords, float texelOffset)
	{
		int flags = this.AgeMesh.DirtyFlags;
		Rect position = renderInfo.RenderPosition;
		float xStart = position.x;
		float xEnd = position.x + position.width;
		// Positions are measured down from the top, while the mesh y axis goes up. With a render
		// area 600 high and a rectangle at y 100 that is 50 high, yStart is 500 (top) and yEnd is
		// 450 (bottom).
		float yStart = renderInfo.RenderArea.height - position.y;
		float yEnd = renderInfo.RenderArea.height - (position.y + position.height);

		if ((flags & AgeRenderFlags.Color) != AgeRenderFlags.None)
		{
			Color color = this.TintColor;
			color.a *= alpha;
			for (int i = 0; i < 4; i++)
			{
				this.AgeMesh.ColorList.Add(color);
			}
		}

		if ((flags & AgeRenderFlags.Vertex) != AgeRenderFlags.None)
		{
			// Corners go top left, bottom left, bottom right, top right, and the UVs below use the
			// same order.
			List<Vector3> vertices = this.AgeMesh.VertexList;
			this.RenderVertex(renderInfo, vertices, xStart, yStart, z);
			this.RenderVertex(renderInfo, vertices, xStart, yEnd, z);
			this.RenderVertex(renderInfo, vertices, xEnd, yEnd, z);
			this.RenderVertex(renderInfo, vertices, xEnd, yStart, z);
		}

		if ((flags & AgeRenderFlags.Uv) != AgeRenderFlags.None)
		{
			// The texel offset pulls each texture edge inward; it stays zero for a texture outside
			// the atlas.
			float uMin = textureCoords.xMin + texelOffset;
			float uMax = textureCoords.xMax - texelOffset;
			float vMin = textureCoords.yMin + texelOffset;
			float vMax = textureCoords.yMax - texelOffset;
			this.AgeMesh.UvList.Add(new Vector2(uMin, vMax));
			this.AgeMesh.UvList.Add(new Vector2(uMin, vMin));
			this.AgeMesh.UvList.Add(new Vector2(uMax, vMin));
			this.AgeMesh.UvList.Add(new Vector2(uMax, vMax));
		}

		if ((flags & AgeRenderFlags.Uv2) != AgeRenderFlags.None)
		{
			List<Vector2> uv2s = this.AgeMesh.Uv2List;
			this.RenderUv2(renderInfo, uv2s, xStart, yStart);
			this.RenderUv2(renderInfo, uv2s, xStart, yEnd);
			this.RenderUv2(renderInfo, uv2s, xEnd, yEnd);
			this.RenderUv2(renderInfo, uv2s, xEnd, yStart);
		}

		if ((flags & AgeRenderFlags.Structure) != AgeRenderFlags.None)
		{
			for (int i = 0; i < 4; i++)
			{
				this.AgeMesh.QuadList.Add(i);
			}
		}
	}

	private void OnBuildAtlas(AgeAtlas atlas)
	{
		if (this.Image != null)
		{
			atlas.AddTexture(this.Image, this.name);
		}
	}

	private void OnApplyImage(Texture2D newImage)
	{
		// These handlers go through the property so that a new image also marks the UVs dirty.
		this.Image = newImage;
	}

	private void OnApplyImageSpecial(Texture2D newImage)
	{
		this.Image = newImage;
	}

	private void OnApplyColorSpecial(Color newColor)
	{
		this.TintColor = newColor;
	}
}
