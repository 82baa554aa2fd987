/*
 * Shows one tile of a sprite sheet on a quad by rewriting the mesh UVs from a tile position and a
 * pixel tile size. It mirrors the object horizontally by setting the sign of its local x scale.
 * Callers either set TileX, TileY, TileWidth and TileHeight and then call SetSpriteTile(), or use
 * the three-argument overload. These values are read only during that call, so setting them alone
 * changes nothing on screen. Awake applies the serialized tile when setOnAwake is true.
 */
using Cyrotor;
using Cyrotor.Unity.Gui;
using UnityEngine;

[RequireComponent(typeof(Renderer))]
public class SpriteController : MonoBehaviour
{
    #region Runtime methods
    /// <summary>
    /// Also runnable from the inspector context menu, to apply the serialized values in the editor.
    /// </summary>
    [ContextMenu("SetSpriteTile")]
    public void SetSpriteTile()
    {
        if (this.renderer.sharedMaterial == null)
        {
            Diagnostics.LogError("No material assigned to the sprite container!");
            return;
        }

        if (this.renderer.sharedMaterial.mainTexture == null)
        {
            Diagnostics.LogError("Invalid texture for " + this.renderer.sharedMaterial.name + " material on " + this.gameObject.name + " game object");
            return;
        }

        // UV size of one tile: 32-pixel tiles in a 256x128 texture give 0.125 by 0.25, so tile
        // (2,1) starts at UV (0.25, 0.25). Rows count up from the texture's bottom edge, as UV y
        // does.
        float tileW = (float)this.tileWidth / this.renderer.sharedMaterial.mainTexture.width;
        float tileH = (float)this.tileHeight / this.renderer.sharedMaterial.mainTexture.height;
        float xMin = this.tileX * tileW;
        float yMin = this.tileY * tileH;
        MeshFilter meshFilter = GetComponent<MeshFilter>();
        // A mesh without exactly four vertices is replaced by the Quad from Resources. The four
        // UVs below are assigned in vertex order: min corner, +x, +y, then both.
        if (meshFilter.mesh.vertexCount != 4)
        {
            meshFilter.mesh = (Mesh)Resources.Load("Models/Quad", typeof(Mesh));
        }
        // Reading meshFilter.mesh gives this renderer its own mesh instance, so the UV change does
        // not reach other objects that share the asset.
        meshFilter.mesh.uv = new Vector2[4] {
			new Vector2(xMin, yMin),
			new Vector2(xMin + tileW, yMin),
			new Vector2(xMin, yMin + tileH),
			new Vector2(xMin + tileW, yMin + tileH)
		};

        // Only the sign of the scale changes, never its size: x = 2 becomes -2 when flipped and
        // returns to 2 when not. A sign that already matches is left alone.
        if (this.flipX)
        {
            if (this.transform.localScale.x > 0)
            {
                this.transform.localScale += (-Mathf.Abs(this.transform.localScale.x) - this.transform.localScale.x) * Vector3.right;
            }
        }
        else
        {
            if (this.transform.localScale.x < 0)
            {
                this.transform.localScale += (+Mathf.Abs(this.transform.localScale.x) - this.transform.localScale.x) * Vector3.right;
            }
        }
    }

    public void SetSpriteTile(int tileX, int tileY, bool flipX)
    {
        this.tileX = tileX;
        this.tileY = tileY;
        this.flipX = flipX;

        this.SetSpriteTile();
    }
    #endregion

    #region Unity methods
    private void Awake()
    {
        if (this.setOnAwake)
        {
            this.SetSpriteTile();
        }
    }
    #endregion

    #region Attributes
    [SerializeField]
    private int tileX = 0;
    [SerializeField]
    private int tileY = 0;
    [SerializeField]
    private bool flipX = false;
    [SerializeField]
    private int tileWidth = 32;
    [SerializeField]
    private int tileHeight = 32;
    [SerializeField]
    private bool setOnAwake = true;
    #endregion

    #region Accessors / Mutators
    public int TileX
    {
        get
        {
            return this.tileX;
        }
        set
        {
            this.tileX = value;
        }
    }

    public int TileY
    {
        get
        {
            return this.tileY;
        }
        set
        {
            this.tileY = value;
        }
    }

    public int TileWidth
    {
        get
        {
            return this.tileWidth;
        }
        set
        {
            this.tileWidth = value;
        }
    }

    public int TileHeight
    {
        get
        {
            return this.tileHeight;
        }
        set
        {
            this.tileHeight = value;
        }
    }
    #endregion
}
