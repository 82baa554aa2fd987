using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// An AgePrimitive that represents an arc segment / sector. This is drawn as a pie-shaped ribbon
/// as seen in many games for health / charge circles.
/// </summary>
[ExecuteInEditMode()]
public class AgePrimitiveArc : AgePrimitive
{
    #region Type fields
    
    /// <summary>
    /// Texture to apply to arc
    /// </summary>
    public Texture2D Image;

    /// <summary>
    /// Starting angle, clockwise in degrees starting at 12 o'clock
    /// </summary>
    [SerializeField()]
    float privateMinAngle = 0;

    /// <summary>
    /// Should the arc move clockwise
    /// </summary>
    public bool ClockWise = true;

    /// <summary>
    /// Number of triangles constructed per full rotation. This is used to smoothen performance of the 
    /// arc rendering mode.
    /// </summary>
    [SerializeField()]
    int segmentsPerRevolution = 60;

    /// <summary>
    /// Angle where the arc ends, clockwise in degrees starting at the 12 o'clock position
    /// </summary>
    [SerializeField()]
    float privateMaxAngle = 45;
    
    /// <summary>
    /// Half the radius of the circle. This is a fraction of the height / width of the rect this is attached to.
    /// Since the rect is square for a "full" arc, the radius fraction will be taken as a fraction of either width or height.
    /// </summary>
    /// <remarks>
    /// Think of the radius as the distance between the edge and center of the circle, not the diameter.
    /// </remarks>
    [SerializeField()]
    float privateRadius = 0.7f;

    /// <summary>
    /// How thick should the ribbon be
    /// </summary>
    [SerializeField()]
    float privateThickness = 0.7f;
    
    #endregion
        
    #region Properties
    
    /// <summary>
    /// Starting angle, clockwise in degrees starting at 12 o'clock
    /// </summary>
    public float MinAngle
    {
        get
        {
            return privateMinAngle;
        }

        set 
        {
            // Colours are dirtied along with geometry because the angles decide which segments are
            // visible and which are padding with zero alpha.
            if(privateMinAngle != value) 
            {
                privateMinAngle = value;
        
                if(AgeMesh != null)
                {
                    AgeMesh.MarkDirtyColor();
                    AgeMesh.MarkDirtyVertex();
                    AgeMesh.MarkDirtyUv();
                    AgeMesh.MarkDirtyUv2();
                }
            }
        }
    }
    
    /// <summary>
    /// Angle where the arc ends, clockwise in degrees starting at the 12 o'clock position
    /// </summary>
    public float MaxAngle
    {
        get
        {
            return privateMaxAngle;
        }

        set 
        {
            // Colours are dirtied as well because the angle span decides how many quads are
            // visible.
            if(privateMaxAngle != value) 
            {
                privateMaxAngle = value;
        
                if(AgeMesh != null)
                {
                    AgeMesh.MarkDirtyColor();
                    AgeMesh.MarkDirtyVertex();
                    AgeMesh.MarkDirtyUv();
                    AgeMesh.MarkDirtyUv2();                
                }
            }
        }
    }
    
    /// <summary>
    /// Radius of the ribbon's centerline, as a fraction of the control's rectangle size.
    /// </summary>
    /// <remarks>
    /// Unless the control's rectangle is square, the drawn ribbon may look elliptical!
    /// </remarks>
    public float Radius
    {
        get
        {
            return privateRadius;
        }
    
        set 
        {
            // Radius does not change the segment count, so colours and structure stay as they are.
            if(privateRadius != value) 
            {
                privateRadius = value;
        
                if(AgeMesh != null)
                {
                    AgeMesh.MarkDirtyVertex();
                    AgeMesh.MarkDirtyUv();
                    AgeMesh.MarkDirtyUv2();
                }
            }
        }
    }
  
    /// <summary>
    /// How many segments should be rendered per rotation. 
    /// The performance of the software mode depends on this number, since many meshes need to be generated to create
    /// objects that look appropriately smooth even for tiny sizes.
    /// </summary>
    public int SegmentsPerRevolution
    {
        get
        {
            return segmentsPerRevolution;
        }

        set 
        {
            // The segment count sets how many entries each mesh list holds, so a full structure
            // rebuild is needed.
            if(segmentsPerRevolution != value) 
            {
                segmentsPerRevolution = value;
                if(AgeMesh != null)
                    AgeMesh.MarkDirtyStructure();
            }
        }
    }
    
    /// <summary>
    /// Half the distance between internal and external radius of the ribbon that represents the arc.
    /// </summary>
    public float Thickness
    {
        get
        {
            return privateThickness;
        }
    
        set 
        {
            if(privateThickness != value) 
            {
                privateThickness = value;
        
                if(AgeMesh != null)
                {
                    AgeMesh.MarkDirtyVertex();
                    AgeMesh.MarkDirtyUv();
                    AgeMesh.MarkDirtyUv2();
                }
            }
        }
    }
    
    #endregion
    
    #region Functions
    
    /// <summary>
    /// Draws the arc, by constructing a collection of vertices and indices which is later used
    /// as a mesh for rendering.
    /// </summary>
    public override void Render(AgeRenderInfo renderInfo, float alpha, float z, float zBias)
    {
        // Finally, some rendering 
        if(Image != null)
        {
            // Update rendering or build geometry using GL
            if(Application.isPlaying)
            {
                // Fetch AgeMesh and check if it was just created for this primitive,
                // if so update sprite geometry.
                bool textureInAtlas = renderInfo.Atlas.TextureMap.ContainsKey(Image);
                // An image in the atlas shares the atlas material; any other image is registered
                // as a dynamic texture of its own.
                if(textureInAtlas)
                    AgeMesh = renderInfo.MeshBuilder.CheckMaterialSwitch(renderInfo.Atlas.AtlasMaterial, this);
                else
                    AgeMesh = renderInfo.MeshBuilder.CheckMaterialSwitch(renderInfo.MeshBuilder.RegisterDynamicTexture(Image), this);
                    
                // Geometry is only regenerated when some dirty flag is set.
                if(AgeMesh.DirtyFlags != 0)
                {
                    // If the sprite has just been created, change its texture and update its geometry.
                    Rect texelAlignedTexCoords;
                    
                    if(textureInAtlas)
                    {
                        texelAlignedTexCoords = renderInfo.Atlas.TextureMap[Image];
                        // Depth is negated on the mesh path, and the texel inset is applied only
                        // for atlas textures.
                        RenderArc(renderInfo, alpha, -z, texelAlignedTexCoords, AgeUtils.ComputeTexelOffset(renderInfo.Atlas.MegaTexture.width));
                    }
                    else
                    {
                        // Done by GL so normally the values are 0
                        texelAlignedTexCoords = Rect.MinMaxRect(0,0,1,1);
                        RenderArc(renderInfo, alpha, -z, texelAlignedTexCoords, 0);
                    }
                }
            }
            else
            { 
                // In the editor the arc is drawn with GL over the whole texture, and AgeMesh is
                // not touched.
                Rect texelAlignedTexCoords = Rect.MinMaxRect(0,0,1,1);
        
                // Update rendering or build geometry using GL
                renderInfo.MeshBuilder.CheckMaterialSwitch( renderInfo.MeshBuilder.RegisterDynamicTexture(Image), null );
                renderInfo.MeshBuilder.RenderArcGL(renderInfo, MinAngle, MaxAngle, Radius, Thickness, SegmentsPerRevolution, TintColor, alpha, z, texelAlignedTexCoords);
                return;
            }
        }        
    }
    #endregion

    #region Event formerly known as 'messages'
        
    /// <summary>
    /// Modifier callback to change maximum angle
    /// </summary>
    void OnApplyMaxAngle(float maxAngle)
    {
        // Setting MaxAngle marks colours, vertices and both UV sets dirty, but not the structure.
        MaxAngle = maxAngle;
    }

    /// <summary>
    /// Modifier callback to change maximum radius
    /// </summary>
    void OnApplyMaxRadius(float maxRadius)
    {
        // Min and max radius messages both write the single Radius value.
        Radius = maxRadius;
    }
    
    /// <summary>
    /// Modifier callback to change minimum angle
    /// </summary>
    void OnApplyMinAngle(float minAngle)
    {
        MinAngle = minAngle;
    }
    
    /// <summary>
    /// Modifier callback to change minimum radius
    /// </summary>
    void OnApplyMinRadius(float minRadius)
    {
        // This overwrites the same Radius that OnApplyMaxRadius sets.
        Radius = minRadius;
    }
    
    /// <summary>
    /// Adds the fields of this primitive to the list of everything that should be rendered to the atlas.
    /// </summary>
    void OnBuildAtlas(AgeAtlas atlas)
    {
        // Only a set image is added to the atlas.
        if(Image != null)
            atlas.AddTexture(Image, name);
    }

    /// <summary>
    /// Renders a ribbon that represents an arc as well as an entire ring.
    /// Unlike AgePrimitiveBox sometimes the number of generated vertices, colors, uvs... depends not only on the state 
    /// of dirty flags but also on the value of some parameters; that's why the clearing operation cannot be carried out 
    /// in the Render() method of the base class.
    /// </summary>
    void RenderArc(AgeRenderInfo renderInfo, float alpha, float z, Rect textureCoords, float texelOffset)
    {
        // Aliases
        Vector2 center;
        // The ring is centred in the render rect.
        center.x = renderInfo.RenderPosition.x + 0.5f*renderInfo.RenderPosition.width;
        center.y = renderInfo.RenderPosition.y + 0.5f*renderInfo.RenderPosition.height;
        
        Vector2 localRadius;
        // The inner and outer edges sit Thickness pixels on either side of the centreline. For
        // example, Radius 0.7, width 100 and Thickness 5 give 30 and 40.
        localRadius.x = Radius*0.5f*renderInfo.RenderPosition.width - Thickness;
        localRadius.y = Radius*0.5f*renderInfo.RenderPosition.height - Thickness;
        
        Vector2 globalRadius;
        globalRadius.x = Radius*0.5f*renderInfo.RenderPosition.width + Thickness;
        globalRadius.y = Radius*0.5f*renderInfo.RenderPosition.height + Thickness;
        
        // The span wraps into [0, 360), so a min of 350 and a max of 10 give 20.
        float totalAngle = Mathf.Repeat(MaxAngle - MinAngle, 360.0f);
        
        // Make sure a full sequence of degrees makes a ring
        bool isRing = MaxAngle != MinAngle && (Mathf.Repeat(MaxAngle - MinAngle, 360.0f) == 0.0f);
        // Equal angles give an empty arc. Angles that differ by a whole multiple of 360, such as 0
        // and 360, wrap to 0 and are drawn as a full ring.
        if(isRing) totalAngle = 360.0f;

        // Begin generating short mesh sections
        int segmentCount;
        // For example, 60 per revolution and 45° give 1 + 7 = 8 segments, since 7.5 is truncated.
        // A ring uses all 60.
        if(isRing) 
            segmentCount = SegmentsPerRevolution;
        else
            segmentCount = 1 + (int)(SegmentsPerRevolution * totalAngle / 360.0f);
        
        // Aliases to reduce typing
        Color colorValue = TintColor;

        float localAngle, sinus, cosinus;
        // Continuing the example, 45 / 8 gives 5.625° per segment.
        float angleStep = totalAngle / segmentCount;
        
        // Set the y axis as downwards
        center.y  = renderInfo.RenderArea.height + 1 - center.y; 
        
        // Fetch lists of the mesh
        List<Vector3> vertice = AgeMesh.VertexList;
        List<Color> colors = AgeMesh.ColorList;
        List<Vector2> uvs = AgeMesh.UvList;
        List<Vector2> uv2s = AgeMesh.Uv2List;
        List<int> indices = AgeMesh.QuadList;

        for(int segmentIndex = 0;segmentIndex < segmentCount; ++segmentIndex)
        {
            // In this method bit 4 means colours, 2 vertices, 8 UVs, 16 clip UVs and 1 indices.
            // Every segment adds four entries to each list it touches, so the lists stay aligned
            // per quad.
            if((AgeMesh.DirtyFlags & 4) != 0)
            {
                // Color state has changed, so clear and collect it again from scratch
                colorValue.a = TintColor.a*alpha;  
                colors.Add(colorValue);
                colors.Add(colorValue);
                colors.Add(colorValue);
                colors.Add(colorValue);
            }
    
            if((AgeMesh.DirtyFlags & 2) != 0)
            {
                // Taking 90 minus the angle turns "clockwise from 12 o'clock" into a standard
                // angle with y up. For example, 0° gives cos 0 and sin 1, which is straight above
                // the centre.
                localAngle = Mathf.Deg2Rad * (90f - (MinAngle +   segmentIndex * angleStep));
                cosinus = Mathf.Cos(localAngle);
                sinus = Mathf.Sin(localAngle);
                
                // Start edge of the segment
                float actualX = center.x +   localRadius.x * cosinus;
                float actualY = center.y +   localRadius.y * sinus;
                
                // Vertices are added in the order inner start, outer start, outer end, inner end.
                // This matches the 0-1-3-2 quad in the UV diagram below.
                RenderVertex(renderInfo,vertice, actualX, actualY, z);
                
                actualX = center.x + globalRadius.x * cosinus;
                actualY = center.y + globalRadius.y * sinus;
        
                RenderVertex(renderInfo,vertice, actualX, actualY,z); 
                
                 // Merge two strips
                localAngle = Mathf.Deg2Rad * (90f - (MinAngle + (segmentIndex+1) * angleStep));
                cosinus = Mathf.Cos(localAngle);
                sinus = Mathf.Sin(localAngle);
                    
                // End edge of the segment
                actualX = center.x + globalRadius.x * cosinus;
                actualY = center.y + globalRadius.y * sinus;
                RenderVertex(renderInfo,vertice, actualX, actualY, z); 
                    
                actualX = center.x +   localRadius.x * cosinus;
                actualY = center.y +   localRadius.y * sinus;
                RenderVertex(renderInfo,vertice,actualX,actualY,z);
                // End segment
            }
        
            // Only compute this if the flag has changed
            if((AgeMesh.DirtyFlags & 8) != 0)
            {
                // 1 ---3
                // |    |
                // 0 ---2
                Vector2 textureVector = Vector2.zero;
                
                // U runs along the arc across the whole texture width. The first edge is inset by
                // the texel offset.
                if(segmentIndex == 0)
                {
                    textureVector.Set(textureCoords.xMin + texelOffset,                     textureCoords.yMin);
                    uvs.Add( textureVector );              
                    textureVector.Set(textureCoords.xMin + texelOffset,                     textureCoords.yMax);
                    uvs.Add( textureVector );      
                }
                else
                {
                    textureVector.Set(textureCoords.xMin + textureCoords.width * segmentIndex / segmentCount,     textureCoords.yMin);
                    uvs.Add( textureVector );
                    textureVector.Set(textureCoords.xMin + textureCoords.width * segmentIndex / segmentCount,     textureCoords.yMax);
                    uvs.Add( textureVector );      
                }
            
                // The last edge is inset by the texel offset from the right side.
                if(segmentIndex == segmentCount - 1)
                {
                    textureVector.Set(textureCoords.xMin + (textureCoords.width - texelOffset),     textureCoords.yMax);
                    uvs.Add( textureVector );      
                    textureVector.Set(textureCoords.xMin + (textureCoords.width - texelOffset),     textureCoords.yMin);
                    uvs.Add( textureVector );                          
                }
                else
                {
            
                    textureVector.Set(textureCoords.xMin + textureCoords.width * (segmentIndex+1) / segmentCount,     textureCoords.yMax);
                    uvs.Add( textureVector );      
                    textureVector.Set(textureCoords.xMin + textureCoords.width * (segmentIndex+1) / segmentCount,     textureCoords.yMin);
                    uvs.Add( textureVector );            
                }
                 
            }
            
            // These are the same four points as the vertices, mapped into clip-mask coordinates.
            if((AgeMesh.DirtyFlags & 16) != 0)
            {
                localAngle = Mathf.Deg2Rad * (90f - (MinAngle +   segmentIndex * angleStep));
                cosinus = Mathf.Cos(localAngle);
                sinus = Mathf.Sin(localAngle);
        
                // Start edge of the segment
                float localX = center.x +   localRadius.x * cosinus;
                float localY = center.y +   localRadius.y * sinus;
                RenderUv2(renderInfo, uv2s, localX, localY);
                
                localX = center.x + globalRadius.x * cosinus;
                localY = center.y + globalRadius.y * sinus;
                RenderUv2(renderInfo, uv2s, localX, localY);
        
                // Merge two strips
                localAngle = Mathf.Deg2Rad * (90f - (MinAngle +   (segmentIndex+1) * angleStep));
                cosinus = Mathf.Cos(localAngle);
                sinus = Mathf.Sin(localAngle);
                    
                // End edge of the segment
                localX = center.x + globalRadius.x * cosinus;
                localY = center.y + globalRadius.y * sinus;
                RenderUv2(renderInfo, uv2s, localX, localY); 
                    
                localX = center.x +   localRadius.x * cosinus;
                localY = center.y +   localRadius.y * sinus;
                RenderUv2(renderInfo, uv2s, localX, localY); 
            }
            
            if((AgeMesh.DirtyFlags & 1) != 0)
            {
                // The indices point at the four vertices added most recently.
                int last = vertice.Count - 4;
                
                indices.Add(last);
                indices.Add(last+1);
                indices.Add(last+2);
                indices.Add(last+3);
            }
        }

        // Fill the remaining segments with invisible, degenerate quads
        colorValue.a = 0;
        // Padding to SegmentsPerRevolution keeps every list the same length whatever the angles
        // are. That is why angle changes need no structure rebuild. The padding quads collapse
        // onto the origin with alpha 0.
        for(int segmentIndex = segmentCount;segmentIndex < SegmentsPerRevolution; ++segmentIndex)
        {
            if((AgeMesh.DirtyFlags & 4) != 0)
            {
                colors.Add(colorValue);
                colors.Add(colorValue);
                colors.Add(colorValue);
                colors.Add(colorValue); 
            }
    
            if((AgeMesh.DirtyFlags & 2) != 0)
            {
                Vector3 point = Vector3.zero;
                vertice.Add(point);
                vertice.Add(point);
                vertice.Add(point);
                vertice.Add(point);
            }
          
            if((AgeMesh.DirtyFlags & 8) != 0)
            {
                Vector2 point = Vector2.zero;
                uvs.Add(point);
                uvs.Add(point);
                uvs.Add(point);
                uvs.Add(point);
            }
            
            if((AgeMesh.DirtyFlags & 16) != 0)
            {
                Vector2 point = Vector2.zero;
                uv2s.Add(point);
                uv2s.Add(point);
                uv2s.Add(point);
                uv2s.Add(point);
            }
            
            if((AgeMesh.DirtyFlags & 1) != 0)
            {
                int last = vertice.Count - 4;
                
                indices.Add(last);
                indices.Add(last+1);
                indices.Add(last+2);
                indices.Add(last+3);
            }                   
        }         
        
    }      
    
    #endregion
}
