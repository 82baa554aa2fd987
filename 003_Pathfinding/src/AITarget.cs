/*
 * Keeps a static registry of active AI targets, grouped by a key built from type and interaction,
 * which AI reads every tick. A target joins its list through Init or SetActive(true) and leaves
 * through SetActive(false) or its Health death event. UpdateType moves it to the list for its new
 * key. Actor records which AI has claimed the target.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class AITarget : MonoBehaviour
{
    [SerializeField]
    protected AITargetType type;
    public AITargetType Type
    {
        get { return this.type; }
    }

    [SerializeField]
    protected AIInteraction interaction;
    public AIInteraction Interaction
    {
        get { return this.interaction; }
    }

    [SerializeField]
    protected Boolean uniqueActor;
    public Boolean UniqueActor
    {
        get { return this.uniqueActor; }
    }

    [SerializeField]
    protected Boolean autoInitOnStart;

    public AI Actor { get; set; }

    /// <summary>
    /// Guards the registry: SetActive changes a list only on a real state change, so repeated calls
    /// cannot add duplicates.
    /// </summary>
    private Boolean isActive;

    // Statics

    private static Dictionary<String, List<AITarget>> activeTargetsByKey =
        new Dictionary<String, List<AITarget>>();
    

    public abstract Room GetCurrentRoom();

    // Methods

    public static String GetTargetKey(AITarget target)
    {
        // Enum names joined by an underscore, for example Crystal and Attack give
        // "Crystal_Attack"; this must match the type-and-interaction overload that AI uses.
        return target.Type + "_" + target.Interaction;
    }

    public static String GetTargetKey(AITargetType type, AIInteraction interaction)
    {
        return type + "_" + interaction;
    }

    public static List<AITarget> GetActiveTargets(String targetKey)
    {
        AssertTargetTypeIsDefined(targetKey);

        // Returns the registry's own list object, which AI iterates directly.
        return activeTargetsByKey[targetKey];
    }

    public static void ClearActiveTargets()
    {
        activeTargetsByKey.Clear();
    }

    public void Init(Boolean isActive = true, Boolean forceType = false, AITargetType forcedType = AITargetType.Crystal)
    {
        if (forceType)
        {
            this.type = forcedType;
        }
        this.SetActive(isActive);

        // Each Init call adds another death subscription; the repeated SetActive(false) calls that
        // result do nothing extra.
        if (healthCpnt != null)
        {
            healthCpnt.OnDeath += OnDeath;
        }
    }

    public void UpdateType(AITargetType newType)
    {
        // Must leave the old key's list before the type changes, because SetActive looks up the
        // list by the current key.
        Boolean wasActive = this.isActive;
        if (wasActive)
        {
            this.SetActive(false);
        }
        this.type = newType;
        if (wasActive)
        {
            this.SetActive(true);
        }
    }

    public void SetActive(Boolean active)
    {
        if (!this.isActive && active)
        {
            AssertTargetTypeIsDefined(this.GetTargetKey());

            activeTargetsByKey[this.GetTargetKey()].Add(this);
            this.isActive = true;
        }
        else if (this.isActive && !active)
        {
            activeTargetsByKey[this.GetTargetKey()].Remove(this);
            this.isActive = false;
        }
    }

    public String GetTargetKey()
    {
        return GetTargetKey(this);
    }

    private Health healthCpnt;

    protected virtual void Awake()
    {
        healthCpnt = this.GetComponent<Health>();
    }

    private void Start()
    {
        // Registers with the defaults: active, type unchanged.
        if (autoInitOnStart)
        {
            Init();
        }
    }
    
    /// <summary>
    /// Creates an empty list for an unseen key, so the indexer lookups that follow never throw.
    /// </summary>
    private static void AssertTargetTypeIsDefined(String targetKey)
    {
        if (!activeTargetsByKey.ContainsKey(targetKey))
        {
            activeTargetsByKey[targetKey] = new List<AITarget>();
        }
    }

    private void OnDeath(AttackInfo hit)
    {
        this.SetActive(false);
    }
}
