/*
 * Chooses which tile of a sprite sheet a SpriteController shows, to vary the look of repeated
 * objects. The tile comes from random indices below xVarCount and yVarCount, from forced indices,
 * or from the current ones, and each path ends with SetSpriteTile on the controller. Awake ensures
 * the object has a four-vertex quad mesh. Start then applies a random variant or the current one,
 * depending on the two serialized flags, and the random flag wins when both are set. The context
 * menu entries run the same steps from the inspector.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteController))]
public class TextureVariance : MonoBehaviour
{
    #region Runtime methods
    [ContextMenu("ApplyRandomVariance")]
    public void ApplyRandomVariance()
    {
        this.ApplyRandomVariance(true, true);
    }

    [ContextMenu("ApplyRandomXVariance")]
    public void ApplyRandomXVariance()
    {
        this.ApplyRandomVariance(true, false);
    }

    [ContextMenu("ApplyRandomYVariance")]
    public void ApplyRandomYVariance()
    {
        this.ApplyRandomVariance(false, true);
    }

    public void ApplyRandomVariance(bool randomizeX, bool randomizeY)
    {
        SpriteController container = this.GetComponent<SpriteController>();

        if (randomizeX == true)
        {
            // The int Random.Range excludes the maximum, so an xVarCount of 4 gives columns 0 to
            // 3, and the default of 1 always gives 0.
            container.TileX = UnityEngine.Random.Range(0, this.xVarCount);
        }
        if (randomizeY == true)
        {
            // Same rule for rows: a yVarCount of 3 gives rows 0 to 2.
            container.TileY = UnityEngine.Random.Range(0, this.yVarCount);
        }
        this.ApplyVariance();
    }

    public void ApplyVariance(int forcedXVarIndex, int forcedYVarIndex)
    {
        SpriteController container = this.GetComponent<SpriteController>();
        // Forced indices are not checked against the variance counts; they are written to the
        // controller as given.
        container.TileX = forcedXVarIndex;
        container.TileY = forcedYVarIndex;

        this.ApplyVariance();
    }

    /// <summary>
    /// Every variance path ends here. The tile size used is whatever the controller's TileWidth and
    /// TileHeight hold.
    /// </summary>
    public void ApplyVariance()
    {
        SpriteController container = this.GetComponent<SpriteController>();
        container.SetSpriteTile();
    }

    private void AssertQuadMesh()
    {
        MeshFilter meshFilter = GetComponent<MeshFilter>();

        // The replacement mesh arrives with the Quad's own UVs, so the current tile is applied
        // again at once.
        if (meshFilter.mesh.vertexCount != 4)
        {
            meshFilter.mesh = (Mesh)Resources.Load("Models/Quad", typeof(Mesh));
            this.ApplyVariance();
        }
    }

    private void Awake()
    {
        this.AssertQuadMesh();
    }

    private void Start()
    {
        if (this.applyRandomVarOnStart)
        {
            this.ApplyRandomVariance();
        }
        else if (this.applyVarOnStart)
        {
            this.ApplyVariance();
        }
    }
    #endregion

    #region Attributes
    /// <summary>
    /// Takes precedence over applyVarOnStart when both are set.
    /// </summary>
    [SerializeField]
    private bool applyRandomVarOnStart;
    [SerializeField]
    private bool applyVarOnStart;
    [SerializeField]
    private int xVarCount = 1;
    [SerializeField]
    private int yVarCount = 1;
    #endregion

    #region Accessors / Mutators
    public int XVarianceCount
    {
        get
        {
            return this.xVarCount;
        }
        set
        {
            this.xVarCount = value;
        }
    }

    public int YVarianceCount
    {
        get
        {
            return this.yVarCount;
        }
        set
        {
            this.yVarCount = value;
        }
    }

    /// <summary>
    /// Reads and writes the controller's TileY directly without reapplying it, so call
    /// ApplyVariance afterwards for the change to show.
    /// </summary>
    public int YVarIndex
    {
        get
        {
            SpriteController container = this.GetComponent<SpriteController>();
            return container.TileY;
        }
        set
        {
            SpriteController container = this.GetComponent<SpriteController>();
            container.TileY = value;
        }
    }
    #endregion
}
