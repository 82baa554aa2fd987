/*
 * Tracks a unit's health and notifies listeners through events. In crystal mode, reads and writes
 * go to the Dungeon's shared crystal health instead of the local value. Awake caches components
 * and InitHealth then picks the mode, so InitHealth must run before health is used. Hit reduces
 * damage by Defense, applies it through AddHealth, and raises OnDeath or OnHit. Update regenerates
 * health and scales the bar, and LateUpdate drives the hit flash.
 */
using UnityEngine;
using Cyrotor;

public class Health : MonoBehaviour
{
	public delegate void HealthChangedEventHandler();
	public event HealthChangedEventHandler OnHealthChanged;

	public delegate void HitHandler(AttackInfo hit);
	public event HitHandler OnHit;

	public delegate void DeathHandler(AttackInfo hit);
	public event DeathHandler OnDeath;
	
	public delegate void HealStartHandler();
	public event HealStartHandler OnHealStart;

	public bool IsInvincible { get; set; }

	[SerializeField]
	private Transform healthBarContainer;

	[SerializeField]
	private Transform healthBarScaler;

	[SerializeField]
	private float instantHealSpeed;

	[SerializeField]
	private Renderer hitRenderer = null;

	[SerializeField]
	private float hitAnimDuration;

	private SimMonoBehaviour simMB;
	private Dungeon dungeon;
	/// <summary>
	/// Set by InitHealth. When true, healthValue is unused.
	/// </summary>
	private bool isCrystal;

	/// <summary>
	/// Healing state from the previous frame, so OnHealStart fires only when healing begins.
	/// </summary>
	private bool previousHeal = false;

	private float healthValue;
	private Hero hero;
	/// <summary>
	/// LateUpdate shows the plain-colour flash until Time.time passes this value.
	/// </summary>
	private float hurtAnimEndTime;

	public float GetHealth()
	{
		if (isCrystal)
		{
			return dungeon.GetCrystalHealth();
		}
		return healthValue;
	}

	/// <summary>
	/// Re-fits local health into 0..max and raises OnHealthChanged only if the value moved.
	/// </summary>
	public void ClampHealth()
	{
		if(!isCrystal)
		{
			float prevHealth = healthValue;
			healthValue = Mathf.Clamp(healthValue, 0, GetMaxHealth());
			if (Mathf.Abs(prevHealth - healthValue) > float.Epsilon)
			{
				if (OnHealthChanged != null)
				{
					OnHealthChanged();
				}
			}
		}
	}

	public void AddHealth(float amount)
	{
		// Invincibility blocks damage only; healing still applies.
		if (IsInvincible && amount < 0)
		{
			return;
		}
		if (isCrystal)
		{
			dungeon.AddCrystalHealth(amount);
		}
		else
		{
			healthValue += amount;
			// Reaching max hides the bar, and values strictly between 0 and max show it.
			// OnHealthChanged fires even when clamping left the value unchanged.
			if (healthValue >= GetMaxHealth())
			{
				healthValue = GetMaxHealth();
				HideHealthBar();
			}
			else if (healthValue < 0)
			{
				healthValue = 0;
			}
			else
			{
				ShowHealthBar();
			}
		}

		if (OnHealthChanged != null)
		{
			OnHealthChanged();
		}
	}

	public float GetMaxHealth()
	{
		if (isCrystal)
		{
			Diagnostics.LogError("Trying to get max health from crystal");
			return -1;
		}
		return simMB.GetSimPropertyValue(SimulationProperties.MaxHealth);
	}

	public void InitHealth()
	{
		MajorModule major = GetComponent<MajorModule>();
		// A missing MajorModule means not a crystal.
		isCrystal = major != null && major.IsCrystal;
		if (!isCrystal)
		{
			healthValue = GetMaxHealth();
		}
	}

	public void SetHealthBarHeight(float height)
	{
		healthBarContainer.localPosition = height * Vector3.up;
	}

	public void HideHealthBar()
	{
		healthBarScaler.parent.gameObject.SetActive(false);
	}
	
	public void ShowHealthBar()
	{
		healthBarScaler.parent.gameObject.SetActive(true);
	}

	public void Suicide()
	{
		if (OnDeath != null)
		{
			OnDeath(new AttackInfo());
		}
		HideHealthBar();
	}

	public void Hit(AttackInfo hit)
	{
		// Dead units ignore hits.
		if (!IsAlive())
		{
			return;
		}
		if (isCrystal)
		{
			Dungeon.EnqueueNotification(AgeLocalizer.Instance.LocalizeString("%Notification_CrystalAttacked"), null);
			SingletonManager.Get<DustBarPanel>().PlayCrystalAttackAlert();
		}
		// Defense is a percentage: 50 damage against Defense 20 deals 40. Defense of 100 or more
		// deals nothing and raises no OnHit.
		float totalDamages = hit.Damages - hit.Damages * (simMB.GetSimPropertyValue(SimulationProperties.Defense) / 100);
		if (totalDamages <= 0)
		{
			return;
		}
		
		AddHealth(-totalDamages);
		if (GetHealth() <= 0)
		{
			if (OnDeath != null)
			{
				OnDeath(hit);
			}
			HideHealthBar();
		}
		else
		{
			if (hitRenderer != null)
			{
				hurtAnimEndTime = Time.time + hitAnimDuration;
			}
			if (OnHit != null)
			{
				OnHit(hit);
			}
		}
	}

	public bool IsAlive()
	{
		return GetHealth() > 0;
	}

	public bool IsFullLive()
	{
		// Exact comparison works because AddHealth snaps values at or above max to exactly max.
		return GetHealth() == GetMaxHealth();
	}

	public float GetHealthRatio()
	{
		if (isCrystal)
		{
			// Crystals report a full ratio.
			return 1;
		}
		return GetHealth()/GetMaxHealth();
	}

	public void SetHealthRatio(float ratio)
	{
		// Applies the change as a delta: with max 200, ratio 0.5 and health 150, AddHealth gets
		// -50.
		float delta = ratio*GetMaxHealth();
		AddHealth(delta-GetHealth());
	}

	private void Awake()
	{
		simMB = GetComponent<SimMonoBehaviour>();
		dungeon = SingletonManager.Get<Dungeon>();
		hero = GetComponent<Hero>();
		HideHealthBar();
	}

	private void Update()
	{
		if (IsAlive() && !isCrystal)
		{
			float healthRegen = simMB.GetSimPropertyValue(SimulationProperties.HealthRegen);
			// Heroes, and other units with positive regen, heal at instantHealSpeed in Strategy
			// mode.
			if (hero != null || healthRegen > 0)
			{
				if (dungeon.CurrentGameMode == GameMode.Strategy)
				{
					healthRegen = instantHealSpeed;
				}
			}

			bool healing = healthRegen > 0 && !IsFullLive();
			if (healing)
			{
				AddHealth(healthRegen * Time.deltaTime);
				if (!previousHeal && OnHealStart != null)
				{
					OnHealStart();	
				}
			}
			previousHeal = healing;
		
			// The bar's x scale equals the health ratio.
			healthBarScaler.localScale = new Vector3(GetHealth() / GetMaxHealth(), 1, 1);
		}
	}

	private void LateUpdate()
	{
		if (hitRenderer != null)
		{
			hitRenderer.material.SetFloat("_PlainColorMode", Time.time <= hurtAnimEndTime ? 1f : 0f);
		}
	}
}
