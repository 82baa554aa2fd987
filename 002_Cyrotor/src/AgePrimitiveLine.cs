/*
 * Base for textured line primitives: it holds the image and the thickness and marks the matching
 * mesh channels dirty when either changes. Render chooses the material and the texture rectangle,
 * then hands drawing to RenderSpecific, or to RenderSpecificGL in edit mode; the base versions of
 * both draw nothing. In play mode an image packed in the atlas uses the atlas material, its atlas
 * rectangle and a texel inset. Any other image is registered as a dynamic texture and mapped over
 * the full 0 to 1 range. Nothing is drawn while Image is null.
 */
using Cyrotor;
using UnityEngine;

[ExecuteInEditMode]
public class AgePrimitiveLine : AgePrimitive
{
    #region Events
    /// <summary>
    /// Adds the image to the atlas under this object's name. In play mode Render looks for the
    /// image in the atlas texture map to choose between the atlas material and a dynamic texture.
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
    /// The image used for rendering, specifically the "Instance" of the texture which is availables for UIs only
    /// </summary>
    public virtual Texture2D Image
    {
        get
        {
            return image;
        }

        set
        {
            if (image != value)
            {
                // only registers / unregisters image if the component is playing (to avoid assert issues)
                if (Application.isPlaying)
                {
                    this.CheckImageChange(image, value);
                }

                // Render draws nothing while Image is null, so switching between null and an image
                // changes the quad count and needs a structure rebuild. Replacing one image with
                // another keeps the quad, so only the UVs are redone.
                bool alterationAcrossDifferentMaterial = false;
                if ((image == null && value != null) || (image != null && value == null))
                {
                    alterationAcrossDifferentMaterial = true;
                }
                image = value;

                if (this.AgeMesh != null)
                {
                    if (alterationAcrossDifferentMaterial)
                    {
                        this.AgeMesh.MarkDirtyStructure();
                    }
                    else
                    {
                        this.AgeMesh.MarkDirtyUv();
                    }
                }
            }
        }
    }
    public float Thickness
    {
        get { return privateThickness; }
        set
        {
            // Thickness moves the quad's edges, so the vertices and both UV sets are redone. Color
            // and structure stay as they are.
            if (privateThickness != value)
            {
                privateThickness = value;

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

    #region Public Methods
    public override void Render(AgeRenderInfo renderInfo, float alpha, float z, float zBias)
    {
        if (Image != null)
        {
            if (Application.isPlaying)
            {
                bool inAtlas = renderInfo.Atlas.TextureMap.ContainsKey(Image);
                if (inAtlas)
                {
                    AgeMesh = renderInfo.MeshBuilder.CheckMaterialSwitch(renderInfo.Atlas.AtlasMaterial, this);
                }
                else
                {
                    AgeMesh = renderInfo.MeshBuilder.CheckMaterialSwitch(
                        renderInfo.MeshBuilder.RegisterDynamicTexture(Image), this);
                }

                // Subclass geometry is rebuilt only while at least one dirty flag is set, and it
                // gets the negated z.
                if (AgeMesh.DirtyFlags != AgeRenderFlags.None)
                {
                    Rect textureCoords;

                    if (inAtlas)
                    {
                        textureCoords = renderInfo.Atlas.TextureMap[Image];
                        // The texel offset comes from the atlas page width and insets the UVs
                        // inside the atlas rectangle. An image outside the atlas uses the full
                        // rectangle with no inset.
                        RenderSpecific(renderInfo, alpha, -z, textureCoords, AgeUtils.ComputeTexelOffset(renderInfo.Atlas.MegaTexture.width));
                    }
                    else
                    {
                        textureCoords = Rect.MinMaxRect(0, 0, 1, 1);
                        RenderSpecific(renderInfo, alpha, -z, textureCoords, 0);
                    }
                }
            }
            else
            {
                Rect textureCoords = Rect.MinMaxRect(0, 0, 1, 1);
                renderInfo.MeshBuilder.CheckMaterialSwitch(
                    renderInfo.MeshBuilder.RegisterDynamicTexture(Image), null);

                // Edit mode ignores the atlas, maps the whole texture and draws through the GL
                // path on every call.
                RenderSpecificGL(renderInfo, alpha, -z, textureCoords);
            }
        }
    }
    #endregion Public Methods

    #region Protected Methods

    /// <summary>
    /// Render the line
    /// </summary>
    /// <param name="renderInfo"></param>
    /// <param name="alpha"></param>
    /// <param name="z">Non Biased Z</param>
    /// <param name="textureCoords"></param>
    protected virtual void RenderSpecific(AgeRenderInfo renderInfo, float alpha, float z, Rect textureCoords, float texelOffset)
    {

    }

    /// <summary>
    /// Render the line in Editor
    /// </summary>
    /// <param name="renderInfo"></param>
    /// <param name="alpha"></param>
    /// <param name="z">Non Biased Z</param>
    /// <param name="textureCoords"></param>
    protected virtual void RenderSpecificGL(AgeRenderInfo renderInfo, float alpha, float z, Rect textureCoords)
    {

    }
    #endregion Protected Methods

    #region Private Members
    [SerializeField]
    private UnityEngine.Texture2D image;

    [SerializeField]
    private float privateThickness = 1.0f;
    #endregion Private Members
}
