using UnityEngine;
using Cyrotor.Unity.Framework;
using System;

public class SpriteAnimation : ScriptableObject
{
    public SpriteAnimationConfig Config;
}

/// <summary>
/// Layout of an animation's frames in a tiled texture, plus its rate, timings and events.
/// </summary>
[Serializable]
public class SpriteAnimationConfig
{
    [HideInInspector]
    public Texture      Texture;            // [hidden in inspector] Texture used for the animation
    public Material     Mat;
    public int          TileWidth;          // width of a tile of the texture in pixels
    public int          TileHeight;         // height of a tile of the texture in pixels
    public int          FirstTileX;         // x position of the first tile in the texture (in tiles)
    public int          FirstTileY;         // y position of the first tile in the texture (in tiles)
    public int          XPixelOffset;       // x offset in pixel
    public int          YPixelOffset;       // y offset in pixel
    public float        FrameRate;          // number of frames per second for the animation
    public int          FrameCount;
    public FrameTiming[] FrameTimings;
    public FrameEvent[] FrameEvents;

    // Copy
    public SpriteAnimationConfig GetCopy()
    {
        // Texture is not copied, and the timing and event arrays are shared with the source, so
        // editing their elements affects both.
        return new SpriteAnimationConfig()
        {
            Mat             = this.Mat,
            TileWidth       = this.TileWidth,
            TileHeight      = this.TileHeight,
            FirstTileX      = this.FirstTileX,
            FirstTileY      = this.FirstTileY,
            XPixelOffset    = this.XPixelOffset,
            YPixelOffset    = this.YPixelOffset,
            FrameRate       = this.FrameRate,
            FrameCount      = this.FrameCount,
            FrameTimings    = this.FrameTimings,
            FrameEvents     = this.FrameEvents,
        };
    }
}
