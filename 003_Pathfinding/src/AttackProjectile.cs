/*
 * Moves a projectile toward a health target and triggers the hit effects when it arrives. Init
 * must run first: it reads the projectile speed from the attack type config, takes the Dungeon
 * singleton and loads projectile and impact effects from resource paths built from the attack type
 * name. Until then Update does nothing. After that, each frame either steers toward the target or,
 * once within hitDistance or once the target is gone, raises OnHit, plays the impact effect and
 * destroys the projectile.
 */
using UnityEngine;

using Cyrotor;
using Cyrotor.Endless;
using Cyrotor.Unity.Framework;

public class AttackProjectile : MonoBehaviour
{
  public delegate void OnHitHandler(Health target);
  /// <summary>
  /// Raised at most once per projectile, with the target it reached. It is skipped if the target
  /// was destroyed during flight.
  /// </summary>
  public OnHitHandler OnHit;

  /// <summary>
  /// Distance in which the projectile considers to have hit the target.
  /// </summary>
  [SerializeField]
  private float hitDistance;

  private bool isLaunched = false;

  private Health target;

  private ParticleSystem impactVFX;

  private Dungeon dungeon;

  #region MonoBehaviour

  public float MoveSpeed { get; set; }
  public void Init(Health target, string attackType)
  {
    AttackTypeConfig attackConfig = Databases.GetDatabase<AttackTypeConfig>().GetValue(attackType);

    // Update stays idle until this flag is set, so a projectile that never gets Init never moves.
    this.isLaunched = true;
    this.target = target;
    this.MoveSpeed = attackConfig.ProjectileSpeed;
    this.dungeon = SingletonManager.Get<Dungeon>();           

    // For example, attack type "Arrow" loads "VFX/Projectile/Arrow".
    string vfxProjectilePath = "VFX/Projectile/" + attackType;
    GameObject projectileVFX = (GameObject)Resources.Load(vfxProjectilePath, typeof(GameObject));
    if (projectileVFX == null)
    {
      Diagnostics.LogError("Unable to find \"" + attackType + "\" projectile VFX (path=" + vfxProjectilePath + ")");
    }
    else
    {
      GameObject projectileVFXInstance = (GameObject)GameObject.Instantiate(projectileVFX, transform.position, transform.rotation);
      // Parenting makes the flight effect follow the projectile and be destroyed along with it.
      projectileVFXInstance.transform.parent = transform;
    }

    string vfxImpactPath = "VFX/Impact/" + attackType;
    GameObject impactResourceVFX = (GameObject)Resources.Load(vfxImpactPath, typeof(GameObject));
    if (impactResourceVFX == null)
    {
      Diagnostics.LogError("Unable to find \"" + attackType + "\" impact VFX (path=" + vfxImpactPath + ")");
    }
    else
    {
      // This instance is left unparented so it outlives the projectile's Destroy and can play at
      // the hit point.
      GameObject impactInstanceVFX = (GameObject)GameObject.Instantiate(impactResourceVFX, transform.position, transform.rotation);
      this.impactVFX = impactInstanceVFX.GetComponent<ParticleSystem>();
    }
  }

  void Update()
  {
    if (this.isLaunched)
    {
      // target == null may be called if the target was killed during projectile flight
      if (target == null || dungeon.GetSqrDistanceFromTo(this.transform.position, target.transform.position) <= hitDistance * hitDistance)
      {
        // Check target NULL since it could be destroyed while projectile is traveling and target is supposed to be destroyed BEFORE
        if (OnHit != null && target != null) OnHit(target);                

        // The impact instance can be null when its resource was missing in Init.
        if (impactVFX != null)
        {
          if (target != null) impactVFX.transform.position = target.transform.position;
          impactVFX.Play();
          // The delay equals the particle duration, so the effect finishes playing before it is
          // removed.
          GameObject.Destroy(impactVFX.gameObject, impactVFX.duration);
        }

        // Destroying the projectile right after the hit stops later frames from raising OnHit
        // again.
        GameObject.Destroy(gameObject);
      }
      else
      {
        // The step is MoveSpeed units per second along the unit direction, scaled by frame time so
        // speed does not depend on frame rate.
        transform.position += (target.transform.position - transform.position).normalized * Time.deltaTime * MoveSpeed;
        transform.forward = target.transform.position - transform.position;
      }
    }
  }

  #endregion
}
