using Cyrotor.Unity.Framework;
using UnityEngine;

/// <summary>
/// Hits a target with the AttackPower of its own simulation, at most once per AttackCooldown
/// seconds: directly, or through a projectile when its attack type (AttackerConfig of its class)
/// uses one. Without an attacker config it hits directly.
/// </summary>
public class Attacker : MonoBehaviour
{
	[SerializeField]
	private GameObject projectilePfb;

	private SimMonoBehaviour simMB;
	private Mover moverCpnt;
	private SpriteAnimationRuntime spriteAnim;
	private AudioEmitter audioEmitter;
	private AttackTypeConfig attackType;
	private float nextAttackTime;

	public bool CanAttack { get; set; }

	public void Init(string classDescName)
	{
		AttackerConfig config = Databases.GetDatabase<AttackerConfig>().GetValue(classDescName);
		this.attackType = config != null ? Databases.GetDatabase<AttackTypeConfig>().GetValue(config.AttackType) : null;
		this.CanAttack = true;
	}

	/// <summary>
	/// Does nothing while attacking is off or the cooldown of the last attack runs. A moving
	/// attacker stops to strike.
	/// </summary>
	public void Attack(Health target)
	{
		if (!this.CanAttack || Time.time < this.nextAttackTime)
		{
			return;
		}
		this.nextAttackTime = Time.time + this.simMB.GetSimPropertyValue(SimulationProperties.AttackCooldown);

		if (this.moverCpnt != null && this.spriteAnim != null)
		{
			if (this.moverCpnt.IsMoving)
			{
				this.moverCpnt.StopMove(false);
			}
			this.spriteAnim.Play(ActionType.Action, loop: false, nextAnimName: ActionType.Idle.ToString());
		}
		if (this.audioEmitter != null && this.attackType != null && !string.IsNullOrEmpty(this.attackType.SFXPath))
		{
			this.audioEmitter.PlayEvent(this.attackType.SFXPath);
		}

		AttackInfo hit = new AttackInfo(this.simMB.GetSimPropertyValue(SimulationProperties.AttackPower), this.transform.position);
		if (this.attackType != null && this.attackType.UseProjectile)
		{
			GameObject projectileGO = (GameObject)Instantiate(this.projectilePfb, this.transform.position, Quaternion.identity);
			AttackProjectile projectile = projectileGO.GetComponent<AttackProjectile>();
			projectile.OnHit = hitTarget => hitTarget.Hit(hit);
			projectile.Init(target, this.attackType.Name);
		}
		else
		{
			target.Hit(hit);
		}
	}

	private void Awake()
	{
		this.simMB = this.GetComponent<SimMonoBehaviour>();
		this.moverCpnt = this.GetComponent<Mover>();
		this.spriteAnim = this.GetComponent<SpriteAnimationRuntime>();
		this.audioEmitter = this.GetComponent<AudioEmitter>();
	}
}
