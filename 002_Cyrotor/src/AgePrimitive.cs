using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// AgePrimitive base class.
/// Provides tinting support.
/// </summary>
[ExecuteInEditMode()]
[RequireComponent(typeof(AgeTransform))]
public class AgePrimitive : MonoBehaviour
{
    #region Type fields
        
    /// <summary>
    /// Handle to our cached AgeMesh which contains generated geometry info
    /// </summary>
    AgeMesh ageMesh;
    
    /// <summary>
    /// Private cached handle to AgeTransform component, works only when game is running
    /// </summary>
    AgeTransform privateTransform;
    
    /// <summary>
    /// Tint color of primitive
    /// </summary>
    [SerializeField()]
    Color tintColor = Color.white;  
    
    #endregion 
    
    #region Properties
    
    /// <summary>
    /// Returns the AgeTransform attached to the primitive
    /// </summary>
    public AgeTransform AgeTransform 
    {
        // While playing, the transform cached in Awake is returned. In the editor it is looked up
        // on every call instead.
        get 
        {
            if(Application.isPlaying)
                return privateTransform;
             else
                return GetComponent<AgeTransform>();
        }
        // The setter is empty, so assignments are ignored.
        private set
        {}
    }

    /// <summary>
    /// Handle to cached mesh associated with this primtive
    /// </summary>
    public AgeMesh AgeMesh
    {
        get
        {
            return ageMesh;
        }

        set 
        {
            ageMesh = value;   
        }
    }
    /// <summary>
    /// Color used to tint the render
    /// </summary>
    public Color TintColor
    {
        get
        {
            return tintColor;
        }

        set 
        {
            // The mesh colours are only marked dirty when the value actually changes.
            if(tintColor != value) 
            {
                tintColor = value;
        
                // With no mesh yet, the new colour is only stored.
                if(AgeMesh != null)
                    AgeMesh.MarkDirtyColor();
            }
        }
    }
    
    #endregion
    
    #region Functions
    
    /// <summary>
    /// Call this function to update the mesh after the position has been recomputed
    /// </summary>
    public virtual void OnPositionRecomputed()
    {
        // By default mark the mesh dirty since primitive geometry is software generated
        if(ageMesh != null)
            ageMesh.MarkDirtyVertex();
    }

    /// <summary>
    /// Draws the specific primitive
    /// </summary>
    public virtual void Render(AgeRenderInfo renderInfo, float alpha, float z, float zBias)
    {}
    
    /// <summary>
    /// Caches fields
    /// </summary>
    protected virtual void Awake()
    {  
        // This cache is read only while the application is playing.
        privateTransform = GetComponent<AgeTransform>(); 
    }
    
    /// <summary>
    /// Checks to see if the new image is in the same atlas as the old one, if not this leads to:
    ///    - The primitive breaking a batch => leads to more draw calls
    ///    - The primitive not being text => changes from gl-drawn to mesh-drawn path, which may be slower than either
    /// </summary>
    protected void CheckImageChange(Texture2D oldImage, Texture2D newImage)
    {
        // A null image on either side always forces a structure rebuild.
        if(oldImage == null || newImage == null)
        {
            if(AgeMesh != null)
                AgeMesh.MarkDirtyStructure();

            return;
        }
        
        // With no atlas, two non-null images never trigger a rebuild here.
        AgeAtlas atlas = AgeTransform.AgeAtlas;
        
        if(atlas != null)
        {
            // A rebuild is needed when either image is outside the atlas, because such images take
            // the separate dynamic-texture path.
            bool oldImageInAtlas = atlas.TextureMap.ContainsKey(oldImage);
            bool newImageInAtlas = atlas.TextureMap.ContainsKey(newImage);
            
            // If old image was not in atlas, or new image is not
            if(!oldImageInAtlas || !newImageInAtlas)
            {
                if(AgeMesh != null)
                    AgeMesh.MarkDirtyStructure();
            }
        }        
    }

    /// <summary>
    /// Fetches U component of clip texture coordinates.
    /// ClipTexOffset: horizontal pixel offset to avoid artifacts due to manipulations on the edge of the texture.
    /// ClipTexSpan: horizontal fraction of clip texture (located at the lower left corner of the gui texture atlas).
    /// </summary>
    protected float FetchUMask(float x, AgeRenderInfo renderInfo)
    {
        // Maps x from clip-relative pixels into the clip texture. For example, with clip x 100,
        // InvClipWidth 0.005, span 0.25 and offset 0, an x of 200 gives 0.125.
        return (x - renderInfo.Clip.x)*renderInfo.InvClipWidth*renderInfo.MeshBuilder.ClipTexSpan + renderInfo.MeshBuilder.ClipTexOffset;
    }

    /// <summary>
    /// Fetches V component of clip texture coordinates.
    /// ClipTexOffset: vertical pixel offset to avoid artifacts due to manipulations on the edge of the texture.
    /// ClipTexSpan: vertical fraction of clip texture (located at the lower left corner of the gui texture atlas).
    /// </summary>
    protected float FetchVMask(float y, AgeRenderInfo renderInfo)
    {
        // V is measured from the bottom of the render area (height + 1 - y), which flips the
        // downward screen y.
        return (renderInfo.RenderArea.height + 1 - renderInfo.Clip.y - y)*renderInfo.InvClipHeight*renderInfo.MeshBuilder.ClipTexSpan + renderInfo.MeshBuilder.ClipTexOffset;
    }
    
    /// <summary>
    /// Renders a single vertex
    /// </summary>
    protected void RenderVertex(AgeRenderInfo renderInfo, List<Vector3> vertice, float sourceX, float sourceY, float sourceZ)
    {
        Vector3 vector;
        
        vector.x = sourceX;
        vector.y = sourceY;
        vector.z = sourceZ;
        
        // Without local matrices the point is added unchanged.
        if(renderInfo.LocalMatrix)
        {
            // Matrices are applied from the last one to the first, as 2D affine transforms using
            // only their top two rows. The z value is never transformed.
            for(int matrixIndex = renderInfo.MatrixList.Count - 1; matrixIndex >= 0; --matrixIndex)
            {
                Matrix4x4 localMatrix = renderInfo.MatrixList[matrixIndex];
                
                vector.x =  localMatrix[0,0] * sourceX + localMatrix[0,1] * sourceY + localMatrix[0,2];
                vector.y =  localMatrix[1,0] * sourceX + localMatrix[1,1] * sourceY + localMatrix[1,2];
                
                // Each result becomes the input to the next matrix.
                sourceX = vector.x;                
                sourceY = vector.y;
            }
        }
              
        vertice.Add(vector);
    }
    
    /// <summary>
    /// Renders a single uv coordinate used for clipping
    /// </summary>
    /// <remarks>
    /// In local space, coordinates are multiplied in *REVERSE* nesting order 
    /// [BOTTOM GROUP] - MANY NESTS - [SPRITE PARENT] 
    ///        BOTTOM MATRIX        -    TOP MATRIX 
    /// EXT PARENT * MATRIX * SPRITE <- REAL USAGE
    /// </remarks>
    protected void RenderUv2(AgeRenderInfo renderInfo, List <Vector2> uv2s, float sourceX, float sourceY)
    {
        // This uses the same transform chain as RenderVertex, and the result is then mapped into
        // clip texture coordinates.
        float outputX = sourceX;
        float outputY = sourceY;
        
        if(renderInfo.LocalMatrix)
        {
            for(int matrixIndex = renderInfo.MatrixList.Count - 1; matrixIndex >=0 ; --matrixIndex)
            {
                Matrix4x4 localMatrix = renderInfo.MatrixList[matrixIndex];
                
                outputX = localMatrix[0,0] * sourceX + localMatrix[0,1] * sourceY + localMatrix[0,2];
                outputY = localMatrix[1,0] * sourceX + localMatrix[1,1] * sourceY + localMatrix[1,2];
                
                sourceX = outputX;
                sourceY = outputY;
            }
        }   
        
        Vector2 uv;
        
        uv.x = FetchUMask(outputX,renderInfo);
        uv.y = FetchVMask(outputY,renderInfo);
        
        uv2s.Add(uv);           
    }
    
    #endregion
    
    #region Event formerly known as 'messages'
        
    /// <summary>
    /// Modifier callback to change tint color
    /// </summary>
    void OnApplyColor(Color newColor)
    {
        // The colour is set through the property so that the mesh colours get marked dirty.
        TintColor = newColor;
    }
    
    #endregion
}
