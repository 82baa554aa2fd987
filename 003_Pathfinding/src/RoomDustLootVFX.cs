/*
 * Once Init supplies a target, plays the particles and moves the object toward the target at a
 * fixed speed each frame. The object is destroyed as soon as the particles stop playing.
 */
using UnityEngine;

public class RoomDustLootVFX : MonoBehaviour
{
    #region Exposed to Inspector
    [SerializeField]
    protected float                    moveSpeed;
    [SerializeField]
    protected ParticleSystem           vfx;
    #endregion

    #region Fields 
    protected bool                    isLaunched = false;
    protected Vector3                 targetPos;
    #endregion
	
    public void Init(Vector3 targetPos)
    {
        this.targetPos = targetPos;
        this.isLaunched = true;
        this.vfx.Play(true);
    }
    
	// Update is called once per frame
    protected void Update()
    {
        if (isLaunched)
        {
            // The direction is renormalised every frame, so speed stays constant. The object can
            // overshoot and turn back, and exactly at the target the zero vector halts it.
            this.transform.position += (this.targetPos - this.transform.position).normalized * Time.deltaTime * this.moveSpeed;
            if (!this.vfx.isPlaying)
                Destroy(this.gameObject);
        }
    }
}
