/*
 * Wall piece of a room that turns on its front, rear, left or right renderer on request. Showing
 * the front wall also marks the tile visible and picks a texture variant. The variant's row comes
 * from the parent room's tile set, and its column comes from the tile's x position. It can also
 * show the module renderer and play a random animation on it.
 */
using UnityEngine;

using Cyrotor.Unity.Framework;
using Random = UnityEngine.Random;




public class WallTile : MonoBehaviour
{
    #region Exposed to Inspector
    [SerializeField]
    protected Renderer                 frontWallRnd;
    [SerializeField]
    protected Renderer                 rearWallRnd;
    [SerializeField]
    protected Renderer                 leftWallRnd;
    [SerializeField]
    protected Renderer                 rightWallRnd;

    [SerializeField]
    protected TextureVariance         textureVariance;
    [SerializeField]
    protected SpriteAnimationRuntime moduleAnim;
    #endregion

    #region Properties
    public bool IsVisible { get; private set; }
    #endregion
	
	// Display front wall
	public void DisplayFrontWall(Room displayRoom)
	{
        // Only the front wall sets IsVisible; the other sides leave it unchanged.
        this.IsVisible = true;
        this.frontWallRnd.enabled = true;

        // Set y variance
        int yVariance = this.transform.parent.GetComponent<Room>().GetWallsTileSetVariance(textureVariance.YVarianceCount);

        // Set x variance
        Dungeon dungeon = SingletonManager.Get<Dungeon>();
        // Columns count down from the middle as x grows. For example, with 4 columns and tile size
        // 2, x of 4 gives 2 - 2 = 0 and x of 6 gives -1.
        int xVariance   = Mathf.RoundToInt((float)textureVariance.XVarianceCount * 0.5f) - Mathf.CeilToInt(this.transform.localPosition.x / dungeon.GetTileSize().x);
        // Wrapping the remainder keeps any value within the column range: -1 becomes 3.
        xVariance       = ((xVariance % textureVariance.XVarianceCount) + textureVariance.XVarianceCount) % textureVariance.XVarianceCount; // clamp to base 0

        // Apply variance
        this.textureVariance.ApplyVariance(xVariance, yVariance);

	}
	
	// DisplayRearWall
	public void DisplayRearWall()
	{
		// Each side only turns its renderer on; nothing here turns one off again.
		this.rearWallRnd.enabled = true;
	}
	
	// DisplayLeftWall
	public void DisplayLeftWall()
	{
		this.leftWallRnd.enabled = true;
	}
	
	// DisplayRightWall
	public void DisplayRightWall()
	{
		this.rightWallRnd.enabled = true;
	}

    public void DisplayRandomModuleAnim()
    {
        // The renderer is turned on here, before the random animation starts.
        this.moduleAnim.renderer.enabled = true;
        this.moduleAnim.PlayRandomAnim();
    }
}
