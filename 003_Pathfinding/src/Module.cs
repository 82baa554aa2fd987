/*
 * Runs a module placed in a room slot, from timed construction through power, repair and
 * destruction. Awake caches Health, Attacker, AI and AudioEmitter, and Init then needs them to
 * plug into the slot, load animations and an optional VFX prefab, add the simulation descriptor
 * and either start building or complete at once. While building, Update raises health at a rate
 * that reaches max health after buildDuration, sped up in Action mode. OnBuildComplete then joins
 * the room's simulation if the room is powered, starts the AI and applies power. After that,
 * health changes turn the repair target on or off, death shows broken sprites and leaves the
 * room's simulation, and Remove frees the slot and destroys the object.
 */
using Cyrotor;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Simulation;
using System;
using UnityEngine;

public class Module : SimMonoBehaviour
{
    public Health HealthCpnt { get; private set; }
    public bool IsBuilding { get; private set; }
    public Room ParentRoom { get; set; }
    public bool CanAttack { get { return attackerCpnt.CanAttack; } }
    public float RepairingDist { get { return repairingDist; } }
    public ModuleSlot Slot { get; private set; }

    [SerializeField]
    protected float repairingDist;
    [SerializeField]
    protected SpriteAnimationRuntime baseSpriteAnim;
    [SerializeField]
    protected SpriteAnimationRuntime moduleSpriteAnim;
    [SerializeField]
    protected SpriteAnimationRuntime buildingSpriteAnim;
    [SerializeField]
    protected ModuleAITarget attackTargetCpnt;
    [SerializeField]
    protected ModuleAITarget repairTargetCpnt;
    [SerializeField]
    protected float instantBuildSpeedMultiplier;

    protected ModuleConfig config;
    protected string moduleTypeName;
    protected Attacker attackerCpnt;
    protected AI aiCpnt;
    protected AudioEmitter audioEmitter;

    private float buildHealingRate;
    private float remainingBuildDuration;
    private bool playAppearanceAnimations;

    private ParticleSystem vfxParticles;
    private Light[] vfxLights;

    /// <summary>
    /// Power on enables attacking, particles and lights; power off disables them. The lights are
    /// only touched when a VFX prefab was found in Init, because vfxLights is assigned only in that
    /// case.
    /// </summary>
    public virtual void Power(bool on)
    {
        attackerCpnt.CanAttack = on;

        if (vfxParticles != null)
        {
            if (on) vfxParticles.Play();
            else vfxParticles.Stop();

            foreach (Light vfxLight in vfxLights)
            {
                vfxLight.enabled = on;
            }
        }
    }

    public virtual void Init(ModuleConfig moduleConfig, Room parentRoom, ModuleSlot slot, float buildDuration, bool playAppearanceAnimations = true, bool instantBuild = false)
    {
        config = moduleConfig;

        this.playAppearanceAnimations = playAppearanceAnimations;
        // Strips the runtime type name plus "_" from the config name. For a Module and the config
        // "Module_Laser", moduleTypeName is "Laser". That value is used in the object name, the
        // VFX path and the animation paths.
        moduleTypeName = moduleConfig.Name.ToString().Replace(GetType().ToString() + "_", string.Empty);

        // change name accordingly
        this.name = moduleTypeName + "_" + this.name;

        ParentRoom = parentRoom;

        Slot = slot;
        // A null slot is accepted here, but Remove later dereferences Slot.
        if (Slot != null)
        {
            Slot.PlugModule(this);
        }

        // Must come after moduleTypeName is set, because AddSpecificAnimation builds its resource
        // paths from it.
        InitAnims();

        // VFX init
        string moduleVFXPath = "VFX/" + GetType().ToString() + "/" + moduleTypeName;
        GameObject moduleVFXPfb = (GameObject)Resources.Load(moduleVFXPath, typeof(GameObject));
        if (moduleVFXPfb != null)
        {
            GameObject moduleVFXGO = (GameObject)Instantiate(moduleVFXPfb, transform.position, transform.rotation);
            moduleVFXGO.transform.parent = this.transform;
            vfxParticles = moduleVFXGO.GetComponent<ParticleSystem>();

            // Only lights under the particle object are collected, and Power and OnDeath switch
            // them with the particles.
            vfxLights = vfxParticles.GetComponentsInChildren<Light>();
        }
        else
        {
            Diagnostics.Log("No VFX found for " + moduleTypeName + " (path=" + moduleVFXPath + ")");
        }

        // Sprite animations init
        if (this.playAppearanceAnimations)
        {
            baseSpriteAnim.renderer.enabled = false;
            moduleSpriteAnim.renderer.enabled = false;
            buildingSpriteAnim.renderer.enabled = true;
            buildingSpriteAnim.Play("Building", true, string.Empty, false, 1f, null);
        }
        else
        {
            baseSpriteAnim.renderer.enabled = true;
            moduleSpriteAnim.renderer.enabled = true;
            buildingSpriteAnim.renderer.enabled = false;
            baseSpriteAnim.Play("Base", true, string.Empty, false, 1f, null);
            moduleSpriteAnim.Play("Module", true, string.Empty, false, 1f, null);
        }

        // Load simulation
        SimulationDescriptor simDescriptor = GetDBDescriptorByName(config.Name);
        // A missing descriptor only logs an error, and initialisation continues without these
        // simulation properties.
        if (simDescriptor == null)
        {
            Diagnostics.LogError("Unable to find \"" + config.Name + "\" module simulation descriptor");
        }
        else
        {
            AddDescriptor(simDescriptor);
        }

        // Init components
        attackerCpnt.Init(config.Name);
        aiCpnt.Init(config.Name, false);

        // Build
        if (!instantBuild && buildDuration > 0.0f)
        {
            IsBuilding = true;

            HealthCpnt.AddHealth(0.001f);
            remainingBuildDuration = buildDuration;
            buildHealingRate = HealthCpnt.GetMaxHealth() / buildDuration;
        }
        else
        {
            HealthCpnt.InitHealth();
            OnBuildComplete();
        }

        // Subscribed last, so the health set during Init does not reach OnHealthChanged.
        HealthCpnt.OnHealthChanged += OnHealthChanged;
    }
    public string GetSimDescriptorName()
    {
        return config.Name;
    }

    // Remove the actual gameobject from the hierarchy
    public virtual void Remove()
    {
        Slot.IsAvailable = true;
        ParentRoom.RemoveSimChild(this);

        attackTargetCpnt.SetActive(false);
        repairTargetCpnt.SetActive(false);

        Destroy(gameObject);
    }

    /// <summary>
    /// Sets the repairer's wit as the RepairWit base value and refreshes only this object, not its
    /// parent or children. StopRepairing sets it back to zero.
    /// </summary>
    public void Repair(float reparatorWit)
    {
        SetSimPropertyBaseValue(SimulationProperties.RepairWit, reparatorWit);
        Refresh(false, false);
    }
    public void StopRepairing()
    {
        SetSimPropertyBaseValue(SimulationProperties.RepairWit, 0.0f);
        Refresh(false, false);
    }
    /// <summary>
    /// Loads each named animation for this module type. Each one falls back to the Default folder
    /// through AddSpecificAnimation.
    /// </summary>
    protected virtual void InitAnims()
    {
        AddSpecificAnimation(baseSpriteAnim, "Base");
        AddSpecificAnimation(baseSpriteAnim, "BaseAppear");
        AddSpecificAnimation(baseSpriteAnim, "BaseBroken");

        AddSpecificAnimation(moduleSpriteAnim, "Module");
        AddSpecificAnimation(moduleSpriteAnim, "ModuleAppear");
        AddSpecificAnimation(moduleSpriteAnim, "ModuleBroken");

        AddSpecificAnimation(buildingSpriteAnim, "Building");
    }

    protected override void Awake()
    {
        base.Awake();

        attackerCpnt = GetComponent<Attacker>();
        aiCpnt = GetComponent<AI>();

        HealthCpnt = GetComponent<Health>();
        audioEmitter = GetComponent<AudioEmitter>();

        HealthCpnt.OnDeath += OnDeath;
    }

    /// <summary>
    /// For a Module of type "Laser" and the name "Base", it tries
    /// "SpriteAnimations/Module/Laser/Base" and then "SpriteAnimations/Module/Default/Base". If
    /// both are missing, null is passed to AddAnimation.
    /// </summary>
    protected void AddSpecificAnimation(SpriteAnimationRuntime animationRuntime, string animName)
    {
        string baseAnimPath = "SpriteAnimations/" + GetType().ToString() + "/";

        string specificAnimPath = baseAnimPath + moduleTypeName + "/" + animName;
        SpriteAnimation specificAnimRes = (SpriteAnimation)Resources.Load(specificAnimPath, typeof(SpriteAnimation));
        if (specificAnimRes == null)
        {
            Diagnostics.Log("Unable to find " + moduleTypeName + "'s \"" + animName + "\" animation (path=" + specificAnimPath + "), fallback to default");
            string defaultAnimPath = baseAnimPath + "Default/" + animName;
            specificAnimRes = (SpriteAnimation)Resources.Load(defaultAnimPath, typeof(SpriteAnimation));
        }

        animationRuntime.AddAnimation(specificAnimRes);
    }

    /// <summary>
    /// The module is not destroyed on death. It keeps its broken sprites and object, but leaves the
    /// room's simulation and stops its VFX.
    /// </summary>
    protected virtual void OnDeath(AttackInfo hit)
    {
        baseSpriteAnim.Play("BaseBroken", false, null, false, 1f, null);
        moduleSpriteAnim.Play("ModuleBroken", false, null, false, 1f, null);
        buildingSpriteAnim.renderer.enabled = false;

        if (vfxParticles != null)
        {
            vfxParticles.Stop();
            foreach (Light vfxLight in vfxLights)
            {
                vfxLight.enabled = false;
            }
        }

        ParentRoom.RemoveSimChild(this);
    }

    /// <summary>
    /// Called from Init for an instant build and from Update once remaining build time reaches
    /// zero. IsBuilding is cleared first, so Update stops building even if the alive check below
    /// returns early.
    /// </summary>
    protected virtual void OnBuildComplete()
    {
        IsBuilding = false;

        if (playAppearanceAnimations)
        {
            buildingSpriteAnim.renderer.enabled = false;
            baseSpriteAnim.renderer.enabled = true;
            moduleSpriteAnim.renderer.enabled = true;
            buildingSpriteAnim.Stop();

            baseSpriteAnim.Play("BaseAppear", false, "Base", false, 1f, null);
            moduleSpriteAnim.Play("ModuleAppear", false, "Module", false, 1f, null);
        }

        MajorModule majorModuleCpnt = GetComponent<MajorModule>();
        // Crystal modules skip the alive check and always finish, even at zero health.
        bool isCrystalModule = majorModuleCpnt != null && majorModuleCpnt.IsCrystal;

        // Check if not destroyed
        if (!isCrystalModule && !HealthCpnt.IsAlive())
        {
            Diagnostics.LogError("Module building completed but module has been destroyed during building!");
            return;
        }

        // The module joins the room's simulation only when the room is powered, and it is left out
        // otherwise.
        if (ParentRoom.IsPowered)
        {
            ParentRoom.AddSimChild(this);
        }

        aiCpnt.StartAI();

        // need to repair now that it's just been built
        repairTargetCpnt.SetActive(HealthCpnt.GetHealthRatio() < 1.0f);

        Power(ParentRoom.IsPowered);
    }

    /// <summary>
    /// Ignored while building, because health rises continuously then and OnBuildComplete sets the
    /// repair target itself.
    /// </summary>
    protected virtual void OnHealthChanged()
    {
        if (IsBuilding)
            return;

        // Might just have been damaged
        repairTargetCpnt.SetActive(HealthCpnt.GetHealthRatio() < 1.0f);
    }

    private void Update()
    {
        // Construction
        if (IsBuilding && HealthCpnt.IsAlive())
        {
            // speedCoeff is the number of build seconds consumed this frame. With deltaTime 0.02
            // and a multiplier of 5 in Action mode, it is 0.1. If only 0.05 s remain, Min limits
            // the heal to 0.05 × rate, so total healing equals max health. remainingBuildDuration
            // then drops to -0.05 and the build completes.
            float speedCoeff = Time.deltaTime;
            if (SingletonManager.Get<Dungeon>().CurrentGameMode == GameMode.Action)
            {
                speedCoeff *= instantBuildSpeedMultiplier;
            }

            HealthCpnt.AddHealth(Mathf.Min(remainingBuildDuration, speedCoeff) * buildHealingRate);

            remainingBuildDuration -= speedCoeff;
            if (remainingBuildDuration <= 0.0f)
            {
                OnBuildComplete();
            }
        }
    }

    /// <summary>
    /// Ignores drags. It removes the module only when it is fully built, not a crystal, alive, and
    /// the game control service is in module destruction mode.
    /// </summary>
    void OnLeftClickUp(ClickUpInfo clickInfo)
    {
        if (clickInfo.Dragged)
            return;

        MajorModule majorModuleCpnt = GetComponent<MajorModule>();

        if (!IsBuilding && (majorModuleCpnt == null || !majorModuleCpnt.IsCrystal))
        {
            if (HealthCpnt.IsAlive() && Services.GetService<IGameControlService>().ModuleDestructionMode)
            {
                Remove();
            }
        }
    }
}
