/*
 * Draws a ring sector as a run of quads, only while playing, with one quad per segment joining the
 * inner and outer radius at two neighbouring angles. Material choice follows the atlas as for the
 * image primitive, and only dirty mesh parts are written. Changing an angle or a radius through
 * the properties marks the structure dirty.
 */
using UnityEngine;

/// <summary>
/// A textured ring sector inscribed in its transform's rectangle. Angles are in degrees clockwise
/// from straight up; radii are fractions of the half extents, 1 being the rectangle's edge.
/// </summary>
[ExecuteInEditMode]
public class AgePrimitiveSector : AgePrimitive
{
	public Texture2D Image;
	public int SegmentsPerRevolution = 64;

	[SerializeField]
	private float minAngle = 0f;
	[SerializeField]
	private float maxAngle = 360f;
	[SerializeField]
	private float minRadius = 0f;
	[SerializeField]
	private float maxRadius = 1f;

	public float MinAngle
	{
		get { return this.minAngle; }
		set { this.SetShape(ref this.minAngle, value); }
	}

	public float MaxAngle
	{
		get { return this.maxAngle; }
		set { this.SetShape(ref this.maxAngle, value); }
	}

	public float MinRadius
	{
		get { return this.minRadius; }
		set { this.SetShape(ref this.minRadius, value); }
	}

	public float MaxRadius
	{
		get { return this.maxRadius; }
		set { this.SetShape(ref this.maxRadius, value); }
	}

	public override void Render(AgeRenderInfo renderInfo, float alpha, float z, float zBias)
	{
		if (this.Image == null || !Application.isPlaying)
		{
			return;
		}

		Rect textureCoords = Rect.MinMaxRect(0f, 0f, 1f, 1f);
		Rect atlasCoords;
		if (renderInfo.Atlas != null && renderInfo.Atlas.TextureMap.TryGetValue(this.Image, out atlasCoords))
		{
			this.AgeMesh = renderInfo.MeshBuilder.CheckMaterialSwitch(renderInfo.Atlas.AtlasMaterial, this);
			textureCoords = atlasCoords;
		}
		else
		{
			this.AgeMesh = renderInfo.MeshBuilder.CheckMaterialSwitch(renderInfo.MeshBuilder.RegisterDynamicTexture(this.Image), this);
		}

		if (this.AgeMesh.DirtyFlags != AgeRenderFlags.None)
		{
			this.RenderSector(renderInfo, alpha, -z, textureCoords);
		}
	}

	/// <summary>
	/// One quad per segment between the inner and outer radius; texture coordinates follow the
	/// points' place in the rectangle.
	/// </summary>
	private void RenderSector(AgeRenderInfo renderInfo, float alpha, float z, Rect textureCoords)
	{
		int flags = this.AgeMesh.DirtyFlags;
		Rect position = renderInfo.RenderPosition;
		// The segment count follows the share of a full turn covered. With 64 per revolution, 0 to
		// 90 degrees gives ceil(16) = 16 segments of 5.625 degrees. At least one segment is drawn,
		// so a MaxAngle at or below MinAngle still yields one quad, spanning MaxAngle minus
		// MinAngle.
		int segments = Mathf.Max(1, Mathf.CeilToInt(this.SegmentsPerRevolution * (this.MaxAngle - this.MinAngle) / 360f));
		float step = (this.MaxAngle - this.MinAngle) / segments;
		Color color = this.TintColor;
		color.a *= alpha;
		for (int segment = 0; segment < segments; segment++)
		{
			float angle0 = (this.MinAngle + segment * step) * Mathf.Deg2Rad;
			float angle1 = (this.MinAngle + (segment + 1) * step) * Mathf.Deg2Rad;
			// Each segment adds its own four points: inner and outer at the first angle, then
			// outer and inner at the second. Neighbouring segments share none, so indices count
			// from segment * 4. A MinRadius of 0 puts both inner points at the centre.
			this.RenderPoint(renderInfo, flags, position, textureCoords, color, angle0, this.MinRadius, z);
			this.RenderPoint(renderInfo, flags, position, textureCoords, color, angle0, this.MaxRadius, z);
			this.RenderPoint(renderInfo, flags, position, textureCoords, color, angle1, this.MaxRadius, z);
			this.RenderPoint(renderInfo, flags, position, textureCoords, color, angle1, this.MinRadius, z);
			if ((flags & AgeRenderFlags.Structure) != AgeRenderFlags.None)
			{
				for (int i = 0; i < 4; i++)
				{
					this.AgeMesh.QuadList.Add(segment * 4 + i);
				}
			}
		}
	}

	private void RenderPoint(AgeRenderInfo renderInfo, int flags, Rect position, Rect textureCoords, Color color, float angle, float radius, float z)
	{
		// Sine for u and cosine for v make 0 degrees point straight up and 90 degrees point right.
		// At radius 1, 90 degrees gives u = 1 and v = 0.5, the middle of the right edge.
		float u = 0.5f + 0.5f * radius * Mathf.Sin(angle);
		float v = 0.5f + 0.5f * radius * Mathf.Cos(angle);
		float x = position.x + u * position.width;
		// v runs up from the bottom of the rectangle, and RenderArea.height turns the top-down
		// position into the mesh's upward y.
		float y = renderInfo.RenderArea.height - (position.y + (1f - v) * position.height);
		if ((flags & AgeRenderFlags.Color) != AgeRenderFlags.None)
		{
			this.AgeMesh.ColorList.Add(color);
		}

		if ((flags & AgeRenderFlags.Vertex) != AgeRenderFlags.None)
		{
			this.RenderVertex(renderInfo, this.AgeMesh.VertexList, x, y, z);
		}

		if ((flags & AgeRenderFlags.Uv) != AgeRenderFlags.None)
		{
			// The texture spans the whole rectangle, so each point samples the texture where it
			// sits in it.
			this.AgeMesh.UvList.Add(new Vector2(textureCoords.x + u * textureCoords.width, textureCoords.y + v * textureCoords.height));
		}

		if ((flags & AgeRenderFlags.Uv2) != AgeRenderFlags.None)
		{
			this.RenderUv2(renderInfo, this.AgeMesh.Uv2List, x, y);
		}
	}

	private void SetShape(ref float field, float value)
	{
		if (field != value)
		{
			field = value;
			if (this.AgeMesh != null)
			{
				this.AgeMesh.MarkDirtyStructure();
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

	private void OnApplyMinAngle(float angle)
	{
		this.MinAngle = angle;
	}

	private void OnApplyMaxAngle(float angle)
	{
		this.MaxAngle = angle;
	}

	private void OnApplyMinRadius(float radius)
	{
		this.MinRadius = radius;
	}

	private void OnApplyMaxRadius(float radius)
	{
		this.MaxRadius = radius;
	}
}
