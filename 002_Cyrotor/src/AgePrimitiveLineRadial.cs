/*
 * Draws a thick straight segment along a ray from the center of the render rectangle, pointing by
 * Angle in degrees and running from MinRadius to MaxRadius. Both radii are fractions of half the
 * rectangle's width and height. RenderSpecific builds one quad, writing only the mesh channels
 * whose dirty flags are set. RenderSpecificGL hands the same parameters to the mesh builder's GL
 * path for edit mode. Each setter marks the channels its value affects, and none touches the
 * structure, because the quad count never changes.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AgePrimitiveLineRadial : AgePrimitiveLine
{
    #region Events
    private void OnApplyMaxAngle(float maxAngle)
    {
        this.Angle = maxAngle;
    }

    private void OnApplyMaxRadius(float maxRadius)
    {
        this.MaxRadius = maxRadius;
    }

    private void OnApplyMinAngle(float minAngle)
    {
        this.Angle = minAngle;
    }

    private void OnApplyMinRadius(float minRadius)
    {
        this.MinRadius = minRadius;
    }

    /// <summary>
    /// Adds the image to the atlas under this object's name, so in play mode Render can find it in
    /// the atlas texture map.
    /// </summary>
    private void OnBuildAtlas(AgeAtlas atlas)
    {
        if (Image != null)
        {
            atlas.AddTexture(Image, this.name);
        }
    }
    #endregion Events

    #region Public Members
    public float Angle
    {
        get { return privateAngle; }
        set
        {
            // A new angle moves every corner, so color, vertices and both UV sets are marked
            // dirty.
            if (privateAngle != value)
            {
                privateAngle = value;

                if (this.AgeMesh != null)
                {
                    this.AgeMesh.MarkDirtyColor();
                    this.AgeMesh.MarkDirtyVertex();
                    this.AgeMesh.MarkDirtyUv();
                    this.AgeMesh.MarkDirtyUv2();
                }
            }
        }
    }
    public float MinRadius
    {
        get { return privateMinRadius; }
        set
        {
            // The radii move the corners along the ray, so the vertices and both UV sets are
            // redone.
            if (privateMinRadius != value)
            {
                privateMinRadius = value;

                if (this.AgeMesh != null)
                {
                    this.AgeMesh.MarkDirtyVertex();
                    this.AgeMesh.MarkDirtyUv();
                    this.AgeMesh.MarkDirtyUv2();
                }
            }
        }
    }
    public float MaxRadius
    {
        get { return privateMaxRadius; }
        set
        {
            if (privateMaxRadius != value)
            {
                privateMaxRadius = value;

                if (this.AgeMesh != null)
                {
                    this.AgeMesh.MarkDirtyVertex();
                    this.AgeMesh.MarkDirtyUv();
                    this.AgeMesh.MarkDirtyUv2();
                }
            }
        }
    }
    #endregion Public Members

    #region Private Methods
    protected override void RenderSpecific(AgeRenderInfo renderInfo, float alpha, float z, Rect textureCoords, float texelOffset)
    {
        Vector2 center;
        // Example: a RenderPosition of (0, 0, 200, 100) gives center (100, 50). MinRadius 0.2 and
        // MaxRadius 0.7 give extents (20, 10) and (70, 35), so the ray stretches with the
        // rectangle's aspect ratio.
        center.x = renderInfo.RenderPosition.x + renderInfo.RenderPosition.width * 0.5f;
        center.y = renderInfo.RenderPosition.y + renderInfo.RenderPosition.height * 0.5f;

        Vector2 minRadiusVectorExtent;
        minRadiusVectorExtent.x = this.MinRadius * 0.5f * renderInfo.RenderPosition.width;
        minRadiusVectorExtent.y = this.MinRadius * 0.5f * renderInfo.RenderPosition.height;

        Vector2 maxRadiusVectorExtent;
        maxRadiusVectorExtent.x = this.MaxRadius * 0.5f * renderInfo.RenderPosition.width;
        maxRadiusVectorExtent.y = this.MaxRadius * 0.5f * renderInfo.RenderPosition.height;

        Color prevColor = TintColor;
        // Only the center is mirrored against RenderArea.height + 1. The extents and the thickness
        // offsets are then added in the mirrored space.
        center.y = (renderInfo.RenderArea.height + 1f - center.y);

        var vertices = AgeMesh.VertexList;
        var colors = AgeMesh.ColorList;
        var uvs = AgeMesh.UvList;
        var uv2s = AgeMesh.Uv2List;
        var quadList = AgeMesh.QuadList;

        // Pushing colors for the quad
        if ((AgeMesh.DirtyFlags & AgeRenderFlags.Color) != AgeRenderFlags.None)
        {
            // The quad's alpha is the tint alpha multiplied by the alpha passed in. All four
            // corners get the same color.
            prevColor.a = TintColor.a * alpha;

            colors.Add(prevColor);
            colors.Add(prevColor);
            colors.Add(prevColor);
            colors.Add(prevColor);
        }

        float xStart, yStart, xEnd, yEnd, cos, sin;
        if ((AgeMesh.DirtyFlags & AgeRenderFlags.Vertex) != AgeRenderFlags.None)
        {
            // QUAD Vertice structure
            /*      4____________ 3
             *      |           /|
             *      |          / |
             *      |         /  |
             *      |        /   |
             *      |       /    |
             *      |      /     |
             *      |     /      |
             *      |    /       |
             *      |   /        |
             *      |  /         |
             *      | /          |
             *      |/_)_________|
             *      1            2
             */
            
            // Adding vertices for angle 0
            // This yield the formula to rotate about a center :
            // x' = xcosA − ysinA
            // y' = ycosA + xsinA
            
            float thetaInRadian = Mathf.Deg2Rad * (90 - Angle);
            // The angle is converted as 90 - Angle. Angle 0 gives cos 0 and sin 1, so the segment
            // runs along +y of the mirrored space; Angle 90 runs along +x.
            cos = Mathf.Cos(thetaInRadian);
            sin = Mathf.Sin(thetaInRadian);

            // Thickness is applied as (-sin, cos) * Thickness on each side of the ray and is not
            // scaled by the rectangle, so the quad is 2 * Thickness wide. Corner order: inner end
            // on the + side, outer end on the + side, outer end on the - side, inner end on the -
            // side.
            xStart = center.x + minRadiusVectorExtent.x * cos - Thickness * sin;
            yStart = center.y + minRadiusVectorExtent.y * sin + Thickness * cos;            
            RenderVertex(renderInfo, vertices, xStart, yStart, z);

            xEnd = center.x + maxRadiusVectorExtent.x * cos - Thickness * sin;
            yEnd = center.y + maxRadiusVectorExtent.y * sin + Thickness * cos;
            RenderVertex(renderInfo, vertices, xEnd, yEnd, z);

            xEnd= center.x + maxRadiusVectorExtent.x * cos + Thickness * sin;
            yEnd = center.y + maxRadiusVectorExtent.y * sin - Thickness * cos;
            RenderVertex(renderInfo, vertices, xEnd, yEnd, z);

            xStart = center.x + minRadiusVectorExtent.x * cos + Thickness * sin;
            yStart = center.y + minRadiusVectorExtent.y * sin - Thickness * cos;

            RenderVertex(renderInfo, vertices, xStart, yStart, z);
        }

        if ((AgeMesh.DirtyFlags & AgeRenderFlags.Uv) != AgeRenderFlags.None)
        {
            // UVs follow the same corner order. u runs along the ray from xMin at the inner end to
            // xMax at the outer end, and v runs across it from yMax to yMin. Each is inset by
            // texelOffset.
            Vector2 temp = Vector2.zero;
            // Add UV

            temp.Set(textureCoords.xMin + texelOffset, textureCoords.yMax - texelOffset);
            uvs.Add(temp);
            temp.Set(textureCoords.xMax - texelOffset, textureCoords.yMax - texelOffset);
            uvs.Add(temp);
            temp.Set(textureCoords.xMax - texelOffset, textureCoords.yMin + texelOffset);
            uvs.Add(temp);
            temp.Set(textureCoords.xMin + texelOffset, textureCoords.yMin + texelOffset);
            uvs.Add(temp);
        }

        // Recomputes the same four corners, so an update of uv2 alone does not depend on the
        // vertex branch having run.
        if ((AgeMesh.DirtyFlags & AgeRenderFlags.Uv2) != AgeRenderFlags.None)
        {
            // Pushing UV2 for the quad
            float thetaInRadian = Mathf.Deg2Rad * (90 - Angle);
            cos = Mathf.Cos(thetaInRadian);
            sin = Mathf.Sin(thetaInRadian);

            xStart = center.x + minRadiusVectorExtent.x * cos - Thickness * sin;
            yStart = center.y + minRadiusVectorExtent.y * sin + Thickness * cos;

            RenderUv2(renderInfo, uv2s, xStart, yStart);
            xEnd = center.x + maxRadiusVectorExtent.x * cos - Thickness * sin;
            yEnd = center.y + maxRadiusVectorExtent.y * sin + Thickness * cos;

            RenderUv2(renderInfo, uv2s, xEnd, yEnd);
            xEnd = center.x + maxRadiusVectorExtent.x * cos + Thickness * sin;
            yEnd = center.y + maxRadiusVectorExtent.y * sin - Thickness * cos;

            RenderUv2(renderInfo, uv2s, xEnd, yEnd);
            xStart = center.x + minRadiusVectorExtent.x * cos + Thickness * sin;
            yStart = center.y + minRadiusVectorExtent.y * sin - Thickness * cos;

            RenderUv2(renderInfo, uv2s, xStart, yStart);
        }

        // Takes the last four vertices as this quad.
        if ((AgeMesh.DirtyFlags & AgeRenderFlags.Structure) !=
            AgeRenderFlags.None)
        {
            // adding final structure
            int iVert = vertices.Count - 4;
            quadList.Add(iVert);
            quadList.Add(iVert + 1);
            quadList.Add(iVert + 2);
            quadList.Add(iVert + 3);
        }
    }

    protected override void RenderSpecificGL(AgeRenderInfo renderInfo, float alpha, float z, Rect textureCoords)
    {
        // In edit mode the same angle, radii, thickness, tint and UV rectangle go to the mesh
        // builder, together with the image's pixel size.
        renderInfo.MeshBuilder.RenderLineRadialGL(renderInfo, this.Angle, this.MinRadius, this.MaxRadius, this.Thickness, TintColor, alpha, z, textureCoords, Image.width, Image.height);
    }
    #endregion Private Methods

    #region Private Members

    /// <summary>
    /// At the default 0, the segment points along +y from the center.
    /// </summary>
    [SerializeField]
    private float privateAngle;
    [SerializeField]
    private float privateMinRadius = 0.2f;
    [SerializeField]
    private float privateMaxRadius = 0.7f;
    #endregion Private Members
}
