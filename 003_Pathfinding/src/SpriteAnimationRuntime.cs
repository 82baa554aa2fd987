/*
 * Plays frame-by-frame sprite animations by stepping a SpriteController through the tiles of a
 * sprite sheet, with per-frame timings and named frame events. Awake indexes the animations by
 * name. Play resolves the direction variant of a base name, applies that variant's material and
 * tile size, and resets timing. Update then advances frames whenever Time.time reaches
 * nextFrameTime. SetAnimDirection turns a movement vector into a facing and replays the current
 * base animation in it. A non-looping animation ends by calling its end callback, then either
 * holds its last frame or chains to nextAnimName.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyrotor;
using Cyrotor.Unity.Framework;

using UnityEngine;
using Cyrotor.Unity.Gui;

[RequireComponent(typeof(SpriteController))]
public partial class SpriteAnimationRuntime : MonoBehaviour
{
    #region Delegates
    public delegate void AnimEventHandler(string eventName);
    public delegate void AnimationEndHandler(bool interrupted);
    public delegate void MaterialChangedEventHandler();
    #endregion

    #region Events
    /// <summary>
    /// Raised during UpdateAnimation with the event name registered for the frame just shown.
    /// </summary>
    public event AnimEventHandler OnAnimEvent;
    /// <summary>
    /// Raised after ApplyAnimConfig has switched the renderer material for a newly played
    /// animation.
    /// </summary>
    public event MaterialChangedEventHandler OnMaterialChanged;
    #endregion

    #region Runtime methods
    /// <summary>
    /// Appends the animation to the serialized array and to the name index. A name that is already
    /// indexed makes Dictionary.Add throw after the array has grown.
    /// </summary>
    public void AddAnimation(SpriteAnimation anim)
    {
		List<SpriteAnimation> tmp = new List<SpriteAnimation>(this.anims);
		tmp.Add(anim);
		this.anims = tmp.ToArray();

        this.indexedAnims.Add(anim.name, anim);
    }

    /// <param name="animBaseName">null means that the first animation of the list is played. Must still be empty string if wanted directly a direction-less asset (e.g. ring needs this).</param>
    /// <param name="nextAnimName">if loop is false, "current" is specified to enable the last animation to be chained with the next animation</param>
    public void Play(string animBaseName = null, bool loop = true, string nextAnimName = "", bool forceRestart = false, float animSpeedModifier = 1.0f, AnimationEndHandler onAnimEnd = null)
    {
        if (this.debug)
        {
            Diagnostics.LogError(string.Format("{0} > Play animBaseName={1} loop={2} nextAnimName={3} forceRestart={4} animSpeedModifier={5}", this.name, animBaseName, loop, nextAnimName, forceRestart, animSpeedModifier));
        }
        // With no name, the first entry of anims is used, so an empty array throws here.
        if (animBaseName == null)
        {
            animBaseName = this.anims[0].name;
        }
        // Starts as the bare base name and is replaced by the direction variant only when that
        // variant exists.
        string animDirName = animBaseName + string.Empty;

        bool flipX = false;

        // Making sure the asset exists before trying to play it.
        string reAnimDirName = animDirName;
        // Left has no asset of its own, so it uses the Right variant flipped. For example, base
        // "Walk" facing Left looks up "WalkRight" with flipX true, and facing Up looks up
        // "WalkUp". flipX stays true even when only the bare name exists.
        if (this.currentAnimDir == SpriteAnimDir.Left)
        {
            reAnimDirName += SpriteAnimDir.Right.ToString();
            flipX = true;
        }
        else
        {
            reAnimDirName += this.currentAnimDir.ToString();
        }
        if (this.indexedAnims.ContainsKey(reAnimDirName))
        {
            animDirName = reAnimDirName;
        }

        // When the same resolved animation is already playing with the same flip, nothing restarts
        // unless forceRestart is set. isPlaying is tested first, so CurrentAnim is not read before
        // any animation has played.
        if (this.isPlaying == true && this.CurrentAnim.name == animDirName && this.flipX == flipX && forceRestart == false)
        {
            return;
        }

        // Only non-looping calls change nextAnimName; looping calls keep the previous value. This
        // happens before the existence check below, so it changes even when Play then returns
        // early.
        if (loop == false)
        {
            if (nextAnimName == null)
            {
                this.nextAnimName = null;
            }
            else if (nextAnimName.Length < 1)
            {
                // currentAnimBaseName still holds the previous animation here. For example, after
                // "Idle" loops, Play("Attack", false) chains back to "Idle".
                this.nextAnimName = this.currentAnimBaseName;
            }
            else
            {
                this.nextAnimName = nextAnimName;
            }
        }

        // An unknown name is logged and ignored, and the current animation keeps playing.
        if (this.indexedAnims.ContainsKey(animDirName) == false)
        {
            Diagnostics.LogError("Unable to find \"" + animDirName + "\" sprite animation!", this.gameObject);
            return;
        }

        // Raising event for the previous animation ending.
        if (this.onCurrentAnimEnd != null)
        {
            // An animation cut short reports interrupted = true before the new one replaces its
            // callback.
            this.onCurrentAnimEnd(true);
            this.onCurrentAnimEnd = null;
        }

        // Kept without the direction suffix, so later direction changes and chaining can rebuild
        // the variant name.
        this.currentAnimBaseName = animBaseName;
        this.CurrentAnim = this.indexedAnims[animDirName];
        this.loop = loop;
        this.flipX = flipX;
        this.ApplyAnimConfig();
        // With frameIndex at -1 and the due time set to now, the next Update shows frame 0.
        this.nextFrameTime = Time.time;
        this.frameIndex = -1;
        this.animSpeedModifier = animSpeedModifier;
        this.onCurrentAnimEnd = onAnimEnd;
        this.isPlaying = true;
    }

    #region Direction related methods
    public void SetAnimDirection(Vector3 direction)
    {
        // Typically, when a phantom is being created just after another phantom, direction is zero, causing the rotating anim to have no direction.
        if (direction.sqrMagnitude <= 0)
        {
            return;
        }

        // Rescaling direction value to 1 game componment per unit
        direction = Utilities.DivideBy(direction, SingletonManager.Get<Dungeon>().ContainerScale);

        // The rotation angles are used only in the debug logs; the facing is chosen from the sizes
        // of the components.
        var angles = Quaternion.FromToRotation(Vector3.forward, direction).eulerAngles;
        float angle = angles.y;
        float positiveAngle = (angle + 360) % 360;
        SpriteAnimDir newAnimDir = this.currentAnimDir;

        // A facing switches between the horizontal and vertical axes only with a margin: the new
        // axis must be at least 1.1 times the other. Facing Up with direction (1.05, 0, 1) stays
        // Up, while (1.2, 0, 1) turns to Left.
        if (Mathf.Abs(direction.x) > Mathf.Abs(direction.z))
        {
            if ((this.currentAnimDir == SpriteAnimDir.Up || this.currentAnimDir == SpriteAnimDir.Down) && Mathf.Abs(direction.x) < 1.10f * Mathf.Abs(direction.z))
            {
                // We don't change because the direction is not clear enough.
            }
            else if (direction.x > 0)
            {
                // In this sprite convention, positive x maps to Left and positive z maps to Down.
                newAnimDir = SpriteAnimDir.Left;
            }
            else
            {
                newAnimDir = SpriteAnimDir.Right;
            }
        }
        else
        {
            if ((this.currentAnimDir == SpriteAnimDir.Left || this.currentAnimDir == SpriteAnimDir.Right) && Mathf.Abs(direction.z) < 1.10f * Mathf.Abs(direction.x))
            {
                // We don't change because the direction is not clear enough.
            }
            else if (direction.z > 0)
            {
                newAnimDir = SpriteAnimDir.Down;
            }
            else
            {
                newAnimDir = SpriteAnimDir.Up;
            }
        }

        if (newAnimDir != this.currentAnimDir)
        {
            if (this.debug)
            {
                Diagnostics.LogWarning(transform.parent.name + " > " + "SetAnimDirection: "
                    + "direction=" + direction + " angle=" + angle + " positiveAngle=" + positiveAngle + " => "
                    + "FROM this.currentAnimDir=" + currentAnimDir + " TO newAnimDir=" + newAnimDir);
            }
            this.currentAnimDir = newAnimDir;
            // Replays from frame 0 with the same loop, chain and speed. No end callback is passed,
            // so Play calls the old callback with true and then drops it.
            this.Play(this.currentAnimBaseName, this.loop, this.nextAnimName, false, this.animSpeedModifier);
        }

        if (this.debug)
        {
            Diagnostics.LogWarning(this.name + " > " + "SetAnimDirection direction=" + direction + " angle=" + angle);
        }
    }
    #endregion

    public void PlayRandomAnim()
    {
        // The int overload of Random.Range excludes the upper bound, so every entry can be picked.
        // The full name is used as the base name, and a facing suffix is still tried.
        this.Play(this.anims[UnityEngine.Random.Range(0, this.anims.Length)].name);
    }

    public void Stop()
    {
        // Holds the current frame without calling the end callback; the next Play calls that
        // callback with true.
        this.isPlaying = false;
    }
    #endregion Runtime methods

    #region Unity methods
    private void Awake()
    {
        // The name index built here lets Play, including the call from Start, resolve names.
        // initLocalPos is the base that UpdateSprite offsets from on each frame.
        this.sprite = GetComponent<SpriteController>();
        this.initLocalPos = this.transform.localPosition;
        this.LoadAnimations();
    }

    private void Start()
    {
        if (this.playOnStart)
        {
            this.Play(this.anims[0].name, true);
        }
    }

    private void LoadAnimations()
    {
        // Duplicate names in anims make Add throw.
        this.indexedAnims.Clear();
        foreach (SpriteAnimation anim in this.anims)
        {
            this.indexedAnims.Add(anim.name, anim);
        }
    }

    private void Update()
    {
        if (this.isPlaying && Time.time >= this.nextFrameTime)
        {
            this.UpdateAnimation();
        }
    }
    #endregion

    #region Secondary methods
    private void ApplyAnimConfig()
    {
        // Rebuilds the frame timing and frame event lookups for the new animation; a repeated
        // FrameIndex in either list throws.
        this.indexedFrameTimings = new Dictionary<int, int>();
        foreach (FrameTiming frmTiming in this.CurrentAnim.Config.FrameTimings)
        {
            this.indexedFrameTimings.Add(frmTiming.FrameIndex, frmTiming.Time);
        }

        this.indexedFrameEvents = new Dictionary<int, string>();
        foreach (FrameEvent frmEvent in this.CurrentAnim.Config.FrameEvents)
        {
            this.indexedFrameEvents.Add(frmEvent.FrameIndex, frmEvent.EventName);
        }

        if (this.CurrentAnim.Config.Mat == null)
        {
            Diagnostics.LogError(this.CurrentAnim.name + " animation material is not defined!");
        }
        // Assigned even when the material is missing, after logging the error.
        this.renderer.material = this.CurrentAnim.Config.Mat;

        // The tile size is pushed to the controller, which uses it for the UV computation in
        // SetSpriteTile.
        this.sprite.TileWidth = this.CurrentAnim.Config.TileWidth;
        this.sprite.TileHeight = this.CurrentAnim.Config.TileHeight;

        if (this.OnMaterialChanged != null)
        {
            this.OnMaterialChanged();
        }
    }

    private void UpdateSprite()
    {
        // The tile column advances with frameIndex from FirstTileX along the single row
        // FirstTileY.
        this.sprite.SetSpriteTile(this.CurrentAnim.Config.FirstTileX + this.frameIndex, this.CurrentAnim.Config.FirstTileY, this.flipX);
        this.transform.localPosition = this.initLocalPos;
        // Pixel offsets become local units through scale divided by tile size. An XPixelOffset of
        // 4 with x scale 2 and tile width 32 moves the sprite 0.25 right. When flipped, the scale
        // x set just above is negative, so the offset mirrors.
        this.transform.localPosition += this.CurrentAnim.Config.XPixelOffset * this.transform.localScale.x / this.CurrentAnim.Config.TileWidth * Vector3.right;
        this.transform.localPosition += this.CurrentAnim.Config.YPixelOffset * this.transform.localScale.y / this.CurrentAnim.Config.TileHeight * Vector3.up;
    }

    private void UpdateAnimation()
    {
        this.frameIndex++;
        if (this.frameIndex >= this.CurrentAnim.Config.FrameCount)
        {
            // A looping animation wraps to frame 0; the other branch handles the end of a
            // non-looping one.
            if (this.loop)
            {
                this.frameIndex = 0;
            }
            else
            {
                // Raising event for the previous animation ending.
                if (this.onCurrentAnimEnd != null)
                {
                    this.onCurrentAnimEnd(false);
                    this.onCurrentAnimEnd = null;
                }

                // NOTE: we don't add this.transform.localPosition = this.initLocalPos; because the animation might end on the same frame as the one the animation began with (.e.g. the flames of the countdown countdown)
                if (this.nextAnimName == null)
                {
                    // Steps back so frameIndex points at the last frame still on screen.
                    this.frameIndex--;
                    this.isPlaying = false;
                }
                else
                {
                    // The chained animation is played with Play's defaults, so it loops at normal
                    // speed with no end callback.
                    this.Play(this.nextAnimName);
                }

                return;
            }
        }

        this.UpdateSprite();

        // A frame without a timing entry lasts one unit.
        int frameTime = 1;
        if (this.indexedFrameTimings.ContainsKey(this.frameIndex))
        {
            frameTime = this.indexedFrameTimings[this.frameIndex];
        }

        if (this.indexedFrameEvents.ContainsKey(this.frameIndex) && this.OnAnimEvent != null)
        {
            this.OnAnimEvent(this.indexedFrameEvents[this.frameIndex]);
        }

        // The duration is FrameRate seconds times the frame's units, divided by the speed
        // modifier. FrameRate 0.1 with timing 3 and speed 2 gives 0.15 s.
        float frameDuration = this.CurrentAnim.Config.FrameRate * frameTime / this.animSpeedModifier;
        // A non-positive duration leaves the due time unchanged, so the next Update steps again.
        // Otherwise, if time is already past the new due time, the recursion catches up the
        // skipped frames and raises each one's event.
        if (frameDuration > 0)
        {
            this.nextFrameTime += frameDuration;
            if (Time.time >= this.nextFrameTime)
            {
                this.UpdateAnimation();
            }
        }
    }
    #endregion

    #region Attributes
    [SerializeField]
    private SpriteAnimation[] anims;

    [SerializeField]
    float virtualRotationSpeed;

    [SerializeField]
    private bool playOnStart;
    [SerializeField]
    private bool debug;

    private string currentAnimBaseName;
    /// <summary>
    /// When null, a non-looping animation holds its last frame; otherwise it names the animation to
    /// chain to.
    /// </summary>
    private string nextAnimName;

    private int frameIndex;
    /// <summary>
    /// Absolute Time.time at which the next frame is due. It is advanced by durations rather than
    /// reset to now, so a late frame doesn't push later ones back.
    /// </summary>
    private float nextFrameTime;
    private Dictionary<int, int> indexedFrameTimings;
    private Dictionary<int, string> indexedFrameEvents;
    private bool loop;
    private bool flipX;
    private bool isPlaying;
    private Vector3 initLocalPos;
    private float animSpeedModifier;

    private Dictionary<string, SpriteAnimation> indexedAnims = new Dictionary<string, SpriteAnimation>();
    private SpriteController sprite;
    private SpriteAnimDir currentAnimDir;
    /// <summary>
    /// Called once per Play, with true when another Play replaces the animation and false when a
    /// non-looping animation finishes, then cleared.
    /// </summary>
    private AnimationEndHandler onCurrentAnimEnd;
    #endregion

    #region Accessors / Mutators
    public SpriteAnimation CurrentAnim { get; private set; }

    public bool IsPlayingAnim
    {
        get
        {
            return this.isPlaying;
        }
    }
    #endregion
}
