using UnityEngine;


using Cyrotor;

/// <summary>
/// Runs in edit mode, so the material tiling can be previewed outside play mode.
/// </summary>
[ExecuteInEditMode]
public class MaterialConfigHelper : MonoBehaviour
{
    string[] textureNames;

    #region Exposed to Inspector
    [SerializeField]
    int         tileWidth;              // width of a tile of the texture in pixels
    [SerializeField]
    int         tileHeight;             // height of a tile of the texture in pixels
    [SerializeField]
    int         tileX;                  // x position of the tile in the texture (in tiles)
    [SerializeField]
    int         tileY;                  // y position of the tile in the texture (in tiles)
    [SerializeField]
    int         xOffset;                // x offset in pixel
    [SerializeField]
    int         yOffset;                // y offset in pixel

    [SerializeField]
    bool        autoApply;
    #endregion

    public void ApplyConfig()
    {
        // Edits the shared material, so every renderer using it changes too.
        Material material       = this.renderer.sharedMaterial;
        string textureName      = "_MainTex";
        Texture baseTex         = material.GetTexture(textureName);
        // Tile size must be non-zero and no larger than the texture, or the count is zero and the
        // modulo below divides by zero.
        int numTilesX           = baseTex.width / this.tileWidth;
        int numTilesY           = baseTex.height / this.tileHeight;
        // Wraps any index into the tile range: -1 with 4 tiles gives 3. The wrapped value is
        // written back.
        this.tileX              = ((this.tileX % numTilesX) + numTilesX) % numTilesX;
        this.tileY              = ((this.tileY % numTilesY) + numTilesY) % numTilesY;

        // One tile's share of the texture: a 32 px tile in a 128 px texture gives 0.25.
        material.SetTextureScale(textureName, new Vector2((float)this.tileWidth / (float)baseTex.width, (float)this.tileHeight / (float)baseTex.height));
        // Tile 2 of 32 px in 128 px starts at 0.5; the offset fields are added in pixels before
        // scaling to texture space.
        material.SetTextureOffset(textureName, new Vector2((this.xOffset + (float)this.tileX * this.tileWidth) / baseTex.width, (this.yOffset + (float)this.tileY * this.tileHeight) / baseTex.height));
    }

    private void OnGUI()
    {
        // With autoApply on, the config is reapplied on every GUI event.
        if (this.autoApply)
        {
            this.ApplyConfig();
        }
    }
}
