/*
 * Draws a thick segment along one diagonal of the render rectangle, from its left edge to its
 * right edge; Ascending chooses which diagonal. RenderSpecific mirrors the two end points against
 * the render area and emits one quad into the mesh channels whose dirty flags are set.
 * RenderSpecificGL passes the end points unmirrored to the mesh builder's GL path.
 */
using UnityEngine;
[ExecuteInEditMode]
public class AgePrimitiveLineRectilinear : AgePrimitiveLine
{
    #region Events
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
    /// <summary>
    /// Switching the diagonal moves the corners, so the vertices and uv2 are redone. Texture UVs
    /// depend only on the corner order, so they stay.
    /// </summary>
    public bool Ascending
    {
        get { return this.ascending; }
        set
        {
            if (ascending != value)
            {
                ascending = value;
                if (this.AgeMesh != null)
                {
                    this.AgeMesh.MarkDirtyVertex();
                    this.AgeMesh.MarkDirtyUv2();
                }
            }
        }
    }
    #endregion Public Members

    #region Private Methods
    protected override void RenderSpecific(AgeRenderInfo renderInfo, float alpha, float z, Rect textureCoords, float texelOffset)
    {
        Vector2 start;
        start.x = renderInfo.RenderPosition.x;

        Vector2 end;
        end.x = renderInfo.RenderPosition.x + renderInfo.RenderPosition.width;

        // Ascending runs from y + height on the left to y on the right, in RenderPosition
        // coordinates. The other setting runs the reverse diagonal.
        if (Ascending)
        {
            start.y = renderInfo.RenderPosition.y + renderInfo.RenderPosition.height;
            end.y = renderInfo.RenderPosition.y;
        }
        else
        {
            start.y = renderInfo.RenderPosition.y;
            end.y = renderInfo.RenderPosition.y + renderInfo.RenderPosition.height;
        }

        Color prevColor = TintColor;
        // Both end points are mirrored as RenderArea.height + 1 - y before the offsets are
        // computed.
        start.y = (renderInfo.RenderArea.height + 1f - start.y);
        end.y = (renderInfo.RenderArea.height + 1f - end.y);


        var vertices = AgeMesh.VertexList;
        var colors = AgeMesh.ColorList;
        var uvs = AgeMesh.UvList;
        var uv2s = AgeMesh.Uv2List;
        var quadList = AgeMesh.QuadList;

        // Pushing colors for the quad
        if ((AgeMesh.DirtyFlags & AgeRenderFlags.Color) != AgeRenderFlags.None)
        {
            prevColor.a = TintColor.a * alpha;
            colors.Add(prevColor);
            colors.Add(prevColor);
            colors.Add(prevColor);
            colors.Add(prevColor);
        }

        float x, y;
        if ((AgeMesh.DirtyFlags & AgeRenderFlags.Vertex) != AgeRenderFlags.None)
        {
            Vector2 delta;
            // The perpendicular (-dy, dx) is normalized, scaled by Thickness and offset to both
            // sides, so the quad is 2 * Thickness wide. Example: start (10, 131) and end (110,
            // 181) give (-50, 100), about (-0.447, 0.894) once normalized, and about (-0.894,
            // 1.789) at Thickness 2. A zero-size rectangle yields a zero vector, which Normalize
            // leaves at zero, so the quad collapses to a point.
            delta.x = -(end.y - start.y);
            delta.y = end.x - start.x;
            delta.Normalize();
            delta = delta * Thickness;

            // Quad Vertice structure
            /*      4___________ 3
             *      |          /| 
             *      |         / |
             *      |        /  | 
             *      |       /   | 
             *      |      /    | 
             *      |     /     | 
             *      |    /      | 
             *      |   /       | 
             *      |  /        | 
             *      | /         |
             *      |/__________|
             *      1           2
             */

            x = start.x - delta.x;
            y = start.y - delta.y;
            RenderVertex(renderInfo, vertices, x, y, z);

            x = start.x + delta.x;
            y = start.y + delta.y;
            RenderVertex(renderInfo, vertices, x, y, z);

            x = end.x + delta.x;
            y = end.y + delta.y;
            RenderVertex(renderInfo, vertices, x, y, z);

            x = end.x - delta.x;
            y = end.y - delta.y;
            RenderVertex(renderInfo, vertices, x, y, z);
        }

        if ((AgeMesh.DirtyFlags & AgeRenderFlags.Uv) != AgeRenderFlags.None)
        {
            // u runs from xMin at the start to xMax at the end. v runs from yMin on the - side to
            // yMax on the + side. Each is inset by texelOffset.
            Vector2 temp = Vector2.zero;
            // Add UV

            temp.Set(textureCoords.xMin + texelOffset, textureCoords.yMin + texelOffset);
            uvs.Add(temp);
            temp.Set(textureCoords.xMin + texelOffset, textureCoords.yMax - texelOffset);
            uvs.Add(temp);
            temp.Set(textureCoords.xMax - texelOffset, textureCoords.yMax - texelOffset);
            uvs.Add(temp);
            temp.Set(textureCoords.xMax - texelOffset, textureCoords.yMin + texelOffset);
            uvs.Add(temp);

        }

        if ((AgeMesh.DirtyFlags & AgeRenderFlags.Uv2) != AgeRenderFlags.None)
        {
            // Recomputes the same four corners, so uv2 can be refreshed without the vertex branch.
            Vector2 delta;
            delta.x = -(end.y - start.y);
            delta.y = end.x - start.x;
            delta.Normalize();
            delta = delta * Thickness;
            // Pushing UV2 for the quad

            x = start.x - delta.x;
            y = start.y - delta.y;

            RenderUv2(renderInfo, uv2s, x, y);

            x = start.x + delta.x;
            y = start.y + delta.y;

            RenderUv2(renderInfo, uv2s, x, y);

            x = end.x + delta.x;
            y = end.y + delta.y;

            RenderUv2(renderInfo, uv2s, x, y);

            x = end.x - delta.x;
            y = end.y - delta.y;

            RenderUv2(renderInfo, uv2s, x, y);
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
        // The end points are not mirrored here. The GL path receives raw RenderPosition
        // coordinates together with the thickness, the UV rectangle and the tint.
        Vector2 start;
        start.x = renderInfo.RenderPosition.x;

        Vector2 end;
        end.x = renderInfo.RenderPosition.x + renderInfo.RenderPosition.width;

        if (Ascending)
        {
            start.y = renderInfo.RenderPosition.y + renderInfo.RenderPosition.height;
            end.y = renderInfo.RenderPosition.y;
        }
        else
        {
            start.y = renderInfo.RenderPosition.y;
            end.y = renderInfo.RenderPosition.y + renderInfo.RenderPosition.height;
        }

        renderInfo.MeshBuilder.RenderLineGL(renderInfo, z, start, end, Thickness, textureCoords, TintColor, alpha);
    }
    #endregion Private Methods

    #region Private Members

    /// <summary>
    /// The default draws the ascending diagonal.
    /// </summary>
    [SerializeField]
    private bool ascending = true;
    #endregion Private Members
}
