/*
 * Flies a Mover at a random speed toward a module slot or a point. On arrival it plays the slot's
 * power effect if there is a slot, stops its particles and schedules its own destruction. A static
 * count tracks live effects: Awake raises it and arrival lowers it.
 */
using UnityEngine;

[RequireComponent(typeof(Mover))]
public class RoomPowerVFX : MonoBehaviour
{
    #region Exposed to Inspector
    [SerializeField]
    protected float                    minMoveSpeed;
    [SerializeField]
    protected float                    maxMoveSpeed;
    [SerializeField]
    protected float                    destroyDelay;
    [SerializeField]
    protected ParticleSystem           particles;
    #endregion

    #region Getter/Setter
    /// <summary>
    /// Counts effects created minus effects that arrived, so one destroyed before arriving stays
    /// counted.
    /// </summary>
    public static int                   VFXCount { get { return vfxCount; } }
    #endregion

    #region Fields
    protected Mover                     mover;
    protected ModuleSlot                targetSlot;

    protected static int                vfxCount = 0;
    #endregion
	
    // Use this for initialization
    public void Init(ModuleSlot targetSlot)
    {
        this.targetSlot = targetSlot;
        this.mover.MoveToPosition(this.targetSlot.transform.position, OnMoveTargetReached);
    }

    public void Init(Vector3 destPos)
    {
        this.mover.MoveToPosition(destPos, OnMoveTargetReached);
    }
	
	// Awake
	protected void Awake ()
	{
		// References
		this.mover					= this.GetComponent<Mover>();
		// Awake runs before Init is called, so the speed is set before the move starts.
		this.mover.MoveSpeed		= Random.Range(minMoveSpeed, maxMoveSpeed);
		
		// Increment vfx count
		vfxCount++;
	}

    // On move target reached
    protected void OnMoveTargetReached()
    {
        // The point overload leaves targetSlot null, so no slot effect plays.
        if (this.targetSlot != null)
            this.targetSlot.PlayPowerVFX();

		this.particles.Stop(true);
        // The delay lets the stopped particles fade out before the object goes.
        Destroy(this.gameObject, this.destroyDelay);

        // Decrement vfx count
        vfxCount--;
    }
}
