/*
 * Sets up and tears down enemy mobs and the dust loot they drop. SetClass loads a simulation
 * descriptor, per-class sprite animations and health bar settings. Init then adds the mob to the
 * static ActiveMobs list, asks the dungeon to update its game mode and starts the attacker, AI and
 * target components with the class name that SetClass stored, so SetClass has to run first. A mob
 * is shown only while its room is powered or occupied. On death it leaves its room and ActiveMobs,
 * may spawn a MobDustLoot, and that loot drifts to the nearest recruited hero in the same room
 * until it is collected.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Cyrotor;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Simulation;

[RequireComponent(typeof(Attacker), typeof(Mover), typeof(SpriteAnimationRuntime), typeof(Health))]
public class Mob : SimMonoBehaviour
{
    public Health HealthCpnt { get; private set; }
    public Mover MoverCpnt { get; private set; }

    [SerializeField]
    private float firstThinkDelay;
    [SerializeField]
    private float destroyDelayOnDeath;
    [SerializeField]
    private float thinkPeriod;
    [SerializeField]
    private SpriteAnimationRuntime spriteAnim;
    [SerializeField]
    private GameObject dustLootPfb;
    [SerializeField]
    private bool debug = false;
    [SerializeField]
    private ParticleSystem debuffSpeedReducerVFX;

    private Vector3 targetLastKnownPos;
    private float nextAttackTime;
    private Attacker attackerCpnt;
    private AI aiCpnt;
    private string classDescName;

    private AudioEmitter audioEmitter;
    private AITarget attackTargetCpnt;
    private Dungeon dungeon;

    /// <summary>
    /// One list shared by every mob. The getter creates it on first use, Init adds to it and
    /// OnDeath removes from it, and the dungeon's game mode is updated after each change.
    /// </summary>
    private static List<Mob> activeMobs;
    public static List<Mob> ActiveMobs
    {
        get {
            if(activeMobs == null) {
                activeMobs = new List<Mob>();
            }
            return activeMobs;
        }
        private set {
            activeMobs = value;
        }
    }
    /// <summary>
    /// The descriptor name sets both the object name and the resource folder. For example,
    /// "Mob_Goblin" gives className "Goblin", renames the object to "Goblin_&lt;old name&gt;" and
    /// loads animations from "SpriteAnimations/Mob/Goblin". Replace removes every "Mob_" in the
    /// name, not just a leading one.
    /// </summary>
    public void SetClass(Cyrotor.StaticString mobClassName)
    {
        SimulationDescriptor descriptor = GetDBDescriptorByName(mobClassName);
        classDescName = descriptor.Name;

        string className = descriptor.Name.ToString().Replace("Mob_", string.Empty);

        // change name accordingly
        this.name = className + "_" + this.name;

        // Add Simulation
        AddDescriptor(descriptor);

        // Add specific animations from resources folder
        Object[] resources = Resources.LoadAll("SpriteAnimations/Mob/" + className);
        foreach (Object resource in resources)
        {
            // Each asset in the folder is cast straight to SpriteAnimation, so any other asset
            // type there throws an InvalidCastException.
            spriteAnim.AddAnimation((SpriteAnimation)resource);
        }

        // Specific HealthBar settings
        HealthCpnt.SetHealthBarHeight(GetSimPropertyValue(SimulationProperties.HealthBarHeight));
        // The bar height is set from the descriptor just added above, so AddDescriptor has to come
        // before this property read.
        HealthCpnt.InitHealth();
    }
    public void Init()
    {
        dungeon = SingletonManager.Get<Dungeon>();
        ActiveMobs.Add(this);
        dungeon.UpdateGameMode();

        transform.position += 0.001f * Vector3.up;

        // Init Anims
        spriteAnim.Play("Idle", true, string.Empty, false, 1f, null);
        attackerCpnt.Init(classDescName);
        aiCpnt.Init(classDescName, true);
        attackTargetCpnt.Init(true, false, AITargetType.Crystal);
    }
    /// <summary>
    /// The mob unsubscribes from its old room before subscribing to the new one, so only the room
    /// it is in can change its visibility. newRoom must not be null, because it is dereferenced
    /// right away.
    /// </summary>
    public void ChangeCurrentRoom(Room newRoom)
    {
        if(MoverCpnt.CurrentRoom != null)
        {
            MoverCpnt.CurrentRoom.OnRoomChanged -= OnCurrentRoomChanged;
        }
        MoverCpnt.CurrentRoom = newRoom;
        MoverCpnt.CurrentRoom.OnRoomChanged += OnCurrentRoomChanged;
        // Applies the new room's visibility now instead of waiting for that room's next change
        // event.
        OnCurrentRoomChanged();
    }
    public void OnCurrentRoomChanged()
    {
        if (MoverCpnt.CurrentRoom.IsPowered || MoverCpnt.CurrentRoom.IsOccupied())
        {
            Show();
        }
        else
        {
            Hide();
        }
    }

    /// <summary>
    /// Keeps the slow-debuff particles in step with the DebuffSpeedReducerEffect property. A value
    /// above zero plays them and zero or below stops them. The isPlaying checks stop a running
    /// effect from restarting on every refresh.
    /// </summary>
    public override void Refresh(bool refreshParent = true, bool refreshChildren = false)
    {
        base.Refresh(refreshParent, refreshChildren);

        if(GetSimPropertyValue(SimulationProperties.DebuffSpeedReducerEffect) > 0.0f)
        {
            if(!debuffSpeedReducerVFX.isPlaying)
            {
                debuffSpeedReducerVFX.Play();
            }
        }
        else
        {
            if (debuffSpeedReducerVFX.isPlaying)
            {
                debuffSpeedReducerVFX.Stop();
            }
        }
    }
    /// <summary>
    /// Caches sibling components before SetClass or Init use them. AI, AudioEmitter and AITarget
    /// are not in RequireComponent, so GetComponent returns null for them if they are absent.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        MoverCpnt = GetComponent<Mover>();
        HealthCpnt = GetComponent<Health>();
        attackerCpnt = GetComponent<Attacker>();
        aiCpnt = GetComponent<AI>();
        audioEmitter = GetComponent<AudioEmitter>();
        attackTargetCpnt = GetComponent<AITarget>();

        HealthCpnt.OnDeath += OnDeath;
    }

    private void Hide()
    {
        spriteAnim.renderer.enabled = false;
        HealthCpnt.HideHealthBar();
    }
    private void Show()
    {
        spriteAnim.renderer.enabled = true;
        HealthCpnt.ShowHealthBar();
    }

    /// <summary>
    /// Depends on MoverCpnt.CurrentRoom having been set through ChangeCurrentRoom, since the room
    /// is dereferenced here and again for the loot.
    /// </summary>
    private void OnDeath(AttackInfo hit)
    {
        MoverCpnt.CurrentRoom.OnMobExit(this);
        MoverCpnt.CurrentRoom.OnRoomChanged -= OnCurrentRoomChanged;

        ActiveMobs.Remove(this);
        dungeon.UpdateGameMode();

        spriteAnim.Play("Death", false, null, false, 1f, null);

        IDatabase<MobClassConfig> mobClassDB = Databases.GetDatabase<MobClassConfig>(false);
        audioEmitter.PlayEvent(mobClassDB.GetValue(classDescName).DeathSFXPath);


        // Create Dust loot
        if (Random.value <= GetSimPropertyValue(SimulationProperties.DustLootProbability))
        {
            GameObject dustLootGO = (GameObject)Instantiate(dustLootPfb, transform.position, Quaternion.identity);
            // The loot is registered with the dungeon's scaling and given the dust amount and the
            // mob's room, so it only looks for heroes in that room.
            dungeon.AddDynamicElementForScaling(dustLootGO.transform, null);
            dustLootGO.GetComponent<MobDustLoot>().Init(GetSimPropertyValue(SimulationProperties.DustLootAmount), MoverCpnt.CurrentRoom);
        }

        // Kill Stat
        dungeon.Statistics.IncrementStat(DungeonStatistics.Stat_KillCount, 1f);

        // The object stays alive for destroyDelayOnDeath seconds, so the Death animation and sound
        // started above can still play.
        Destroy(gameObject, destroyDelayOnDeath);
    }
}

/// <summary>
/// A dust pickup bound to one room. Init must supply the amount, the room and the dungeon reference
/// before Update runs usefully.
/// </summary>
public class MobDustLoot : MonoBehaviour
{
    public float DustAmount { get; private set; }
    public Room ParentRoom { get; private set; }

    [SerializeField]
    private float moveSpeed;
    [SerializeField]
    private float captureDist;
    [SerializeField]
    private float destroyDelay;

    private Hero heroTarget;
    private AudioEmitter audioEmitter;
    private Dungeon dungeon;

    public void Init(float dustAmount, Room parentRoom)
    {
        DustAmount = dustAmount;
        ParentRoom = parentRoom;
        dungeon = SingletonManager.Get<Dungeon>();
    }

    void Awake()
    {
        audioEmitter = GetComponent<AudioEmitter>();
    }

    void Update()
    {
        // The loot picks a new target when it has none or when its target has left the loot's
        // room. It picks the closest recruited hero in that room by squared distance, and the
        // target stays null if no hero is there.
        if(heroTarget == null || heroTarget.MoverCpnt.CurrentRoom != ParentRoom)
        {
            heroTarget = null;
            float minSqrDist = Mathf.Infinity;
            foreach (Hero hero in Hero.ActiveRecruitedHeroes)
            {
                if(hero.MoverCpnt.CurrentRoom != ParentRoom)
                    continue;
                float heroSqrDist = dungeon.GetSqrDistanceFromTo(transform.position, hero.transform.position);
                if (heroSqrDist < minSqrDist)
                {
                    heroTarget = hero;
                    minSqrDist = heroSqrDist;
                }
            }
        }

        if(heroTarget == null)
            return;
        
        // Squared distances are compared, so the capture radius is squared as well. With
        // captureDist 0.5 the threshold is 0.25.
        if(dungeon.GetSqrDistanceFromTo(transform.position, heroTarget.transform.position) <= captureDist * captureDist)
        {
            SingletonManager.Get<Dungeon>().AddDust(DustAmount, true);
            audioEmitter.PlayEvent("Master/Environment/CollectDust");
            SingletonManager.Get<MainGameScreen>().DisplayFIDSGameFeedback(DustAmount, SimulationProperties.Dust, transform);

            // Disabling the component stops Update from collecting the same dust again during
            // destroyDelay.
            enabled = false;
            Destroy(gameObject, destroyDelay);
        }
        else
        {
            Vector3 toTarget = heroTarget.transform.position - transform.position;
            float curDist = toTarget.magnitude;

            float maxTravelDist = Time.deltaTime * moveSpeed;
            // Min keeps the loot from overshooting the hero. For example, with deltaTime 0.1,
            // moveSpeed 4 and curDist 2, maxTravelDist is 0.4 and the scale factor is 0.4/2 = 0.2,
            // so the loot moves 0.4 units along toToTarget.
            float travelDist = Mathf.Min(curDist, maxTravelDist);
            transform.position += toTarget * (travelDist / curDist);
        }
    }
}
