/*
 * Manages one dungeon room: the entities inside it, its lights and fog, the module slots it keeps,
 * its link to the power chain, and building modules into its slots. Awake sets defaults. Init,
 * which needs the Dungeon singleton, picks which slots survive and caches the lights. Open shows
 * the doors and activates the slots. InitAgents marks the room initialized. Power and UnPower both
 * require the room to be visible and initialized, so Open and InitAgents must run first. Trigger
 * events move heroes, mobs and NPCs between rooms, updating counters, sim children and lighting,
 * and raising OnRoomChanged so listeners can refresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyrotor;
using Cyrotor.Unity.Framework;
using UnityEngine;
using Cyrotor.Unity.Localization;

/// <summary>
/// The room events are raised by the methods below only after the room's own counters and flags
/// have been updated, so handlers read the new state.
/// </summary>
public class Room : SimMonoBehaviour
{
    /// <summary>
    /// Raised by OnHeroEnter, OnMobEnter and OnNPCEnter after the entity has been added as a sim
    /// child of this room.
    /// </summary>
    public delegate void EntityEnteredEventHandler( SimMonoBehaviour entity );
    public delegate void RoomChangedEventHandler();
    /// <summary>
    /// Receives true from Power and false from DoUnPower, each time after IsPowered has changed.
    /// </summary>
    public delegate void RoomPowerChangedEventHandler( bool powered );

    public event EntityEnteredEventHandler OnEntityEntered;
    public event RoomChangedEventHandler OnRoomChanged;
    public event RoomPowerChangedEventHandler OnRoomPowerChanged;

    [SerializeField]
    private GameObject majorModulePfb;
    [SerializeField]
    private GameObject minorModulePfb;
    [SerializeField]
    private ParticleSystem fogParticles;
    [SerializeField]
    private GameObject powerVFXPfb;
    /// <summary>
    /// Bounds of the random delay that OnAdjacentRoomPowerChanged passes to UnPower when this room
    /// loses its last link to the powering chain.
    /// </summary>
    [SerializeField]
    private float unpowerMinDelay, unpowerMaxDelay;

    public List<Room> AdjacentRooms { get; set; }
    /// <summary>
    /// Counts only recruited heroes: OnHeroEnter and OnHeroExit skip heroes that are not recruited,
    /// and IsOccupied reads only this value.
    /// </summary>
    public int RecruitedHeroCount { get; set; }
    /// <summary>
    /// Static, so it is shared by every room; Select overwrites it with the last room selected.
    /// </summary>
    public static Room SelectedRoom { get; private set; }
    public bool IsVisible { get; private set; }
    public bool IsPowered { get; private set; }
    public bool IsInitialized { get; private set; }
    /// <summary>
    /// Set when InitAgents runs on a room that was already initialized, which lets later code tell
    /// a reopened room from a first opening.
    /// </summary>
    public bool WasAlreadyOpen { get; private set; }
    /// <summary>
    /// Awake sets this to -1, which PropagateDepth treats as not yet reached; reached rooms hold
    /// the hop count from the room the propagation started from.
    /// </summary>
    public int Depth { get; set; }
    public bool IsStartRoom { get; set; }

    public MajorModuleSlot MajorModuleSlot { get; private set; }
    public CrystalModuleSlot CrystalModuleSlot { get; private set; }
    public List<MinorModuleSlot> MinorModuleSlots { get; private set; }

    public int MobCount { get; private set; }
    public int NPCCount { get; private set; }

    public MajorModule MajorModule { get; set; }
    public List<MinorModule> MinorModules { get; set; }

    [SerializeField]
    private bool needLights = true;
    public bool NeedLights { get { return this.needLights; } }

    /// <summary>
    /// Set in Open from the dungeon's open-room count right after this room has been added to it.
    /// </summary>
    public int OpeningNumber { get; set; }

    public Vector3 CenterPosition { get; private set; }

    /// <summary>
    /// Sum of width times height over all floor tiles; Init computes it, and the slot-count configs
    /// use it as an input.
    /// </summary>
    public int FloorSurface { get; private set; }

    [SerializeField]
    private GameObject crystalModuleSlotPfb;

    /// <summary>
    /// Door chosen by SelectDoorFromRoomAngle, with GetSelectedDoor falling back to the first door;
    /// it may point at a door that has since been destroyed.
    /// </summary>
    private Door selectedDoor;

    Dungeon dungeon;

    private AudioEmitter audioEmitter;

    private List<RoomPowerVFX> powerVFXs;

    /// <summary>
    /// -1 means no variance has been chosen yet; GetWallsTileSetVariance picks one on first use and
    /// then keeps it.
    /// </summary>
    private int wallsTileSetVariance = -1;

    private IGameEventService gameEventManager;

    /// <summary>
    /// The three light arrays stay null until Init fills them, so the Turn and Toggle light methods
    /// must not run before Init.
    /// </summary>
    private DirtyLight[] dirtyLights;
    private CleanLight[] cleanLights;
    private LowLight[] lowLights;
    /// <summary>
    /// Created in Awake and filled by AddDoor. Entries can turn null once their Unity object is
    /// destroyed, so every loop skips nulls and RemoveOpenedDoors prunes them.
    /// </summary>
    private List<Door> doors;
    private FloorTile[] floorTiles;

    /// <summary>
    /// Mobs and NPCs do not count here; only recruited heroes keep the lights raised.
    /// </summary>
    public bool IsOccupied()
    {
        return this.RecruitedHeroCount > 0;
    }

    /// <summary>
    /// Must run after Awake and before Open, because Open reads the slot lists and the dungeon
    /// reference set here.
    /// </summary>
    public void Init()
    {
        dungeon = SingletonManager.Get<Dungeon>();
        DungeonLevelConfig config = dungeon.GetLevelConfig();

        this.MinorModules = new List<MinorModule>();
        // Each floor tile is bound to this room before its size is read. For example, tiles of 3x4
        // and 2x2 give a FloorSurface of 16.
        this.floorTiles = this.GetComponentsInChildren<FloorTile>();
        foreach ( FloorTile floorTile in floorTiles )
        {
            floorTile.Init( this );
        }
        this.FloorSurface = 0;
        foreach ( FloorTile floorTile in floorTiles )
        {
            this.FloorSurface += floorTile.Width * floorTile.Height;
        }

        // A room keeps at most one major slot. The loop below destroys every slot object still in
        // this list, so the chosen slot survives only if PullRandom takes it out of the list.
        var majorModuleSlots = new List<MajorModuleSlot>( this.GetComponentsInChildren<MajorModuleSlot>() );
        if ( majorModuleSlots.Count > 0 )
        {
            // The start room always asks for one slot. Other rooms ask the level config, passing
            // depth, floor surface and the dungeon's running total of major slots, so rooms
            // initialized earlier change the result for later ones. Any count above zero still
            // keeps a single slot.
            int majorModuleSlotCount = this.IsStartRoom ? 1 : config.RoomMajorModuleSlotCountConfig.GetValue(
                this.Depth,
                this.FloorSurface,
                dungeon.MajorModuleSlotCount );

            if ( majorModuleSlotCount > 0 )
            {
                this.MajorModuleSlot = Utilities.PullRandom( majorModuleSlots );
                this.MajorModuleSlot.Init( this );

                dungeon.MajorModuleSlotCount++;
            }
        }

        // This only logs; Init carries on, and the start room stays without a major slot.
        if ( this.IsStartRoom && this.MajorModuleSlot == null )
        {
            Diagnostics.LogError( "No major module slot in start room!" );
        }

        foreach ( var majorSlot in majorModuleSlots )
        {
            // DestroyImmediate removes the objects within this call rather than at frame end, so
            // later GetComponentsInChildren lookups in this frame no longer see them.
            DestroyImmediate( majorSlot.gameObject );
        }

        this.MinorModuleSlots = new List<MinorModuleSlot>();
        var minorModuleSlots = new List<MinorModuleSlot>( this.GetComponentsInChildren<MinorModuleSlot>() );
        if ( minorModuleSlots.Count > 0 )
        {
            int minorModuleSlotCount = config.RoomMinorModuleSlotCountConfig.GetValue(
                this.Depth,
                this.FloorSurface,
                dungeon.MinorModuleSlotCount );

            if ( minorModuleSlotCount > 0 )
            {
                // The configured count is clamped to the slots the room actually has. For example,
                // a config value of 5 with 3 minor slots keeps all 3.
                minorModuleSlotCount = Mathf.Min( minorModuleSlotCount, minorModuleSlots.Count );
                for ( int i = 0 ; i < minorModuleSlotCount ; i++ )
                {
                    var minorSlot = Utilities.PullRandom( minorModuleSlots );
                    minorSlot.Init( this );
                    this.MinorModuleSlots.Add( minorSlot );

                    // The dungeon-wide counter rises once per kept slot, so it feeds the config
                    // for rooms that are initialized later.
                    dungeon.MinorModuleSlotCount++;
                }
            }
        }

        foreach ( var minorSlot in minorModuleSlots )
        {
            DestroyImmediate( minorSlot.gameObject );
        }

        this.dirtyLights = this.GetComponentsInChildren<DirtyLight>();
        this.cleanLights = this.GetComponentsInChildren<CleanLight>();
        this.lowLights = this.GetComponentsInChildren<LowLight>();

        // With no RoomCenter child, the room's own transform position is used as the center for
        // crystal-slot placement, power VFX targets and default module building.
        var center = this.GetComponentInChildren<RoomCenter>();
        if ( center != null )
        {
            this.CenterPosition = center.transform.position;
        }
        else
        {
            this.CenterPosition = this.transform.position;
        }

        // The handler returns at once while the room is not visible, so hidden rooms ignore
        // crystal changes.
        dungeon.OnCrystalStateChanged += Dungeon_OnCrystalStateChanged;
    }

    /// <summary>
    /// The null check lets a door be added even if the list was never created.
    /// </summary>
    public void AddDoor( Door door )
    {
        if ( doors == null )
        {
            doors = new List<Door>();
        }

        doors.Add( door );
    }

    /// <summary>
    /// Relaxes depths outward by recursion. A neighbour that is unreached (-1) or deeper than this
    /// room plus one is set to this room plus one, and then propagates in turn. For example, a room
    /// first reached at depth 3 that is adjacent to a room at depth 1 drops to 2 and re-checks its
    /// own neighbours. Depths only decrease, so the recursion ends. AdjacentRooms must be set,
    /// because only null entries inside it are skipped.
    /// </summary>
    public void PropagateDepth()
    {
        foreach ( var adjacentRoom in this.AdjacentRooms )
        {
            if ( adjacentRoom == null )
            {
                continue;
            }

            if ( adjacentRoom.Depth < 0 )
            {
                adjacentRoom.Depth = this.Depth + 1;
                adjacentRoom.PropagateDepth();
            }
            else if ( adjacentRoom.Depth > this.Depth + 1 )
            {
                adjacentRoom.Depth = this.Depth + 1;
                adjacentRoom.PropagateDepth();
            }
        }
    }

    /// <summary>
    /// The crystal slot goes to the major slot's position when there is one, otherwise to the room
    /// center; the exit flag is passed through to the slot.
    /// </summary>
    public void AddCrystalSlot( bool isExitSlot = false )
    {
        Vector3 pos = this.CenterPosition;
        if ( this.MajorModuleSlot != null )
        {
            pos = this.MajorModuleSlot.transform.position;
        }

        GameObject go = (GameObject)GameObject.Instantiate( this.crystalModuleSlotPfb, pos, Quaternion.identity );
        dungeon.AddDynamicElementForScaling( go.transform );
        this.CrystalModuleSlot = go.GetComponent<CrystalModuleSlot>();
        this.CrystalModuleSlot.Init( this, isExitSlot );

        // Update pathfinding grid that is not updated at startup
        if ( this.MajorModuleSlot == null )
        {
            // Only the region covered by the new slot's collider bounds is rescanned in the active
            // A* graph.
            AstarPath.active.UpdateGraphs( go.collider.bounds );
        }

        // Destroy major module slot if it's still there
        if ( this.MajorModuleSlot != null )
        {
            // Destroy is deferred to the end of the frame, and the property keeps its reference;
            // after destruction Unity compares that reference equal to null.
            Destroy( this.MajorModuleSlot.gameObject );
        }
    }


    /// <summary>
    /// Order matters here: the recruited count and the lights change first, then OnRoomChanged
    /// fires, and only then is the hero added as a sim child and marked usable before
    /// OnEntityEntered.
    /// </summary>
    public void OnHeroEnter( Hero hero )
    {
        if ( hero.IsRecruited )
        {
            ++this.RecruitedHeroCount;
        }

        this.UpdateLightsOnHeroEnter();

        if ( this.OnRoomChanged != null )
        {
            this.OnRoomChanged.Invoke();
        }

        this.AddSimChild( hero );
        hero.IsUsable = true;
        if ( this.OnEntityEntered != null )
        {
            this.OnEntityEntered.Invoke( hero );
        }
    }

    /// <summary>
    /// Powered rooms keep their clean lights. An unpowered room switches on its low lights while
    /// the crystal is unplugged, or its dirty lights otherwise, and raises them to full intensity.
    /// </summary>
    public void UpdateLightsOnHeroEnter()
    {
        if ( !this.IsPowered )
        {
            if ( dungeon.CurrentCrystalState == CrystalState.Unplugged )
            {
                this.TurnLowLights( true );
                this.ToggleLowLightsIntensity( true );
            }
            else
            {
                this.TurnDirtyLights( true );
                this.ToggleDirtyLightsIntensity( true );
            }
        }
    }

    public void OnHeroExit( Hero hero )
    {
        if ( hero.IsRecruited )
        {
            --this.RecruitedHeroCount;
        }

        // Lights are dimmed only when no recruited hero remains and the room is unpowered; they
        // stay active, only at lower intensity. For example, with two recruited heroes inside, the
        // first to leave changes nothing.
        if ( !this.IsOccupied() && !this.IsPowered )
        {
            if ( dungeon.CurrentCrystalState == CrystalState.Unplugged )
            {
                this.ToggleLowLightsIntensity( false );
            }
            else
            {
                this.ToggleDirtyLightsIntensity( false );
            }
        }

        if ( this.OnRoomChanged != null )
        {
            this.OnRoomChanged.Invoke();
        }
        this.RemoveSimChild( hero );
    }

    public void OnMobEnter( Mob mob )
    {
        // Mob and NPC counts are not tied to lighting; they only change the room state that
        // OnRoomChanged listeners read.
        this.MobCount++;

        if ( this.OnRoomChanged != null )
        {
            this.OnRoomChanged.Invoke();
        }

        this.AddSimChild( mob );
        if ( this.OnEntityEntered != null )
        {
            this.OnEntityEntered.Invoke( mob );
        }
    }

    public void OnMobExit( Mob mob )
    {
        this.MobCount--;

        if ( this.OnRoomChanged != null )
        {
            this.OnRoomChanged.Invoke();
        }

        this.RemoveSimChild( mob );
    }

    public void OnNPCEnter( NPC npc )
    {
        this.NPCCount++;

        if ( this.OnRoomChanged != null )
        {
            this.OnRoomChanged.Invoke();
        }

        this.AddSimChild( npc );
        if ( this.OnEntityEntered != null )
        {
            this.OnEntityEntered.Invoke( npc );
        }
    }

    public void OnNPCExit( NPC npc )
    {
        this.NPCCount--;

        if ( this.OnRoomChanged != null )
        {
            this.OnRoomChanged.Invoke();
        }

        this.RemoveSimChild( npc );
    }

    /// <summary>
    /// Turning clean lights on stops the fog, except in the start room. Turning them off does not
    /// restart the fog.
    /// </summary>
    public void TurnCleanLights( bool on )
    {
        foreach ( CleanLight cleanLight in cleanLights )
        {
            cleanLight.gameObject.SetActive( on );
        }
        if ( !this.IsStartRoom && on )
        {
            fogParticles.Stop( true );
        }
    }

    public void TurnDirtyLights( bool on )
    {
        foreach ( DirtyLight dirtyLight in dirtyLights )
        {
            dirtyLight.gameObject.SetActive( on );
        }
    }

    public void TurnLowLights( bool on )
    {
        foreach ( LowLight lowLight in lowLights )
        {
            lowLight.gameObject.SetActive( on );
        }
    }

    /// <summary>
    /// The true argument of Stop and Play also applies to child particle systems. Raised intensity
    /// clears the fog and lowered intensity brings it back, except in the start room, whose fog is
    /// never touched here.
    /// </summary>
    public void ToggleDirtyLightsIntensity( bool on )
    {
        foreach ( DirtyLight dirtyLight in dirtyLights )
        {
            dirtyLight.ToggleLightIntensity( on );
        }
        if ( !this.IsStartRoom )
        {
            if ( on )
            {
                fogParticles.Stop( true );
            }
            else
            {
                fogParticles.Play( true );
            }
        }
    }

    public void ToggleLowLightsIntensity( bool on )
    {
        foreach ( LowLight lowLight in lowLights )
        {
            lowLight.ToggleLightIntensity( on );
        }
        if ( !this.IsStartRoom )
        {
            if ( on )
            {
                fogParticles.Stop( true );
            }
            else
            {
                fogParticles.Play( true );
            }
        }
    }

    /// <summary>
    /// Returns at once for a room that is already visible, unless ignoreVisibility forces the full
    /// setup to run again.
    /// </summary>
    public void Open( bool ignoreVisibility = false )
    {

        if ( IsVisible && !ignoreVisibility )
            return;

        foreach ( Door door in doors )
        {
            if ( door == null )
            {
                continue;
            }

            door.Show();

            // The door's bearing is the yaw, in degrees, of the direction from the room origin to
            // the door. A door straight along +Z gives 0, and one along +X gives 90.
            door.RoomAngle = Quaternion.LookRotation( door.transform.position - this.transform.position ).eulerAngles.y;
        }

        if ( this.MajorModuleSlot != null )
        {
            this.MajorModuleSlot.Activate();
        }
        foreach ( var minorSlot in this.MinorModuleSlots )
        {
            minorSlot.Activate();
        }

        dungeon.AddOpenedRoom( this );
        this.OpeningNumber = dungeon.OpenRoomsCount;
        // Picks the door whose bearing is closest to 0 degrees as the initial selection.
        this.SelectDoorFromRoomAngle( 0f );

        // A freshly opened room's lights start at low intensity (false), with fog, until a hero
        // enters; the crystal state decides between low and dirty lights.
        if ( dungeon.CurrentCrystalState == CrystalState.Unplugged )
        {
            this.ToggleLowLightsIntensity( false );
            this.TurnLowLights( true );
        }
        else
        {
            this.ToggleDirtyLightsIntensity( false );
            this.TurnDirtyLights( true );
        }

        // The GameObject is activated only after doors, slots and lights are set up, and IsVisible
        // is set last; Hide undoes both.
        this.gameObject.SetActive( true );
        this.IsVisible = true;
    }

    /// <summary>
    /// Does nothing for a hidden room. A second call on an initialized room only flags
    /// WasAlreadyOpen and raises OnRoomChanged again.
    /// </summary>
    public void InitAgents()
    {
        if ( !IsVisible )
        {
            return;
        }

        // Per design specs, we don't remove mobs in the room if we re-open it
        if ( this.IsInitialized )
        {
            this.WasAlreadyOpen = true;
        }

        this.IsInitialized = true;

        // Active minions / mobs / heroes
        if ( this.OnRoomChanged != null )
        {
            this.OnRoomChanged.Invoke();
        }
    }

    /// <summary>
    /// Always returns true, and leaves power, slots and counters unchanged.
    /// </summary>
    public bool Hide()
    {
        foreach ( Door door in doors )
        {
            if ( door == null )
            {
                continue;
            }

            door.Hide();
        }

        this.gameObject.SetActive( false );
        this.IsVisible = false;

        return true;
    }

    /// <summary>
    /// Power uses its defaults here, so a failed attempt can show the power-chain notification; its
    /// boolean result is dropped.
    /// </summary>
    public void TogglePower()
    {
        if ( this.IsPowered )
        {
            this.UnPower();
        }
        else
        {
            this.Power( true, true, true, true );
        }
    }

    /// <summary>
    /// Depth-first search toward the start room, which returns itself. Any other room returns the
    /// first adjacent room that is powered, unvisited and not behind a door, and that itself
    /// reaches the start room. The returned room is that neighbour, not the start room. The list is
    /// shared across the recursion and never shrinks, so rooms tried on a failed branch stay
    /// excluded for later branches. That also stops cycles.
    /// </summary>
    public Room GetPoweringRoom( List<Room> alreadyCheckedRooms = null )
    {
        if ( this.IsStartRoom )
        {
            return this;
        }

        if ( alreadyCheckedRooms == null )
        {
            alreadyCheckedRooms = new List<Room>();
        }
        alreadyCheckedRooms.Add( this );

        foreach ( Room adjacent in this.AdjacentRooms )
        {
            bool isAdjacentDoorBlocked = false;
            foreach ( Door door in doors )
            {
                if ( door == null )
                {
                    continue;
                }

                // The link counts as blocked while this room's doors list still holds a live door
                // joining exactly these two rooms; only links without such a door are followed.
                if ( ( door.Room1 == this && door.Room2 == adjacent )
                    || ( door.Room2 == this && door.Room1 == adjacent ) )
                {
                    isAdjacentDoorBlocked = true;
                }
            }
            if ( isAdjacentDoorBlocked )
            {
                continue;
            }

            if ( alreadyCheckedRooms.Contains( adjacent ) )
            {
                continue;
            }

            if ( !adjacent.IsPowered )
            {
                continue;
            }

            // Valid powered adjacent room is found
            // -> Check if it's itself powered through a valid room
            Room poweringAdjacent = adjacent.GetPoweringRoom( alreadyCheckedRooms );
            if ( poweringAdjacent != null )
            {
                return adjacent;
            }
        }

        return null;
    }

    /// <summary>
    /// The checks run from cheapest to costliest. Invisible, uninitialized, already powered, or
    /// unplugged with checkCrystalState set each log an error and return false. A missing chain
    /// shows a notification only when displayErrorNotif is set. Dust is taken only after a chain is
    /// found, so a broken chain costs nothing. A failed dust payment returns false silently.
    /// </summary>
    public bool Power( bool displayErrorNotif = true, bool checkCrystalState = true, bool consumeDust = true, bool playPowerVFX = true )
    {
        if ( !this.IsVisible )
        {
            Diagnostics.LogError( "Cannot power an invisible room" );

            return false;
        }
        if ( !this.IsInitialized )
        {
            Diagnostics.LogError( "Cannot power an uninitialized room" );

            return false;
        }
        if ( this.IsPowered )
        {
            Diagnostics.LogError( "Cannot power an already powered room" );

            return false;
        }
        if ( checkCrystalState && dungeon.CurrentCrystalState == CrystalState.Unplugged )
        {
            Diagnostics.LogError( "Cannot power a room while crystal is unplugged" );

            return false;
        }

        Room poweringRoom = this.GetPoweringRoom();
        if ( poweringRoom == null )
        {
            if ( displayErrorNotif )
            {
                Dungeon.EnqueueErrorNotification( AgeLocalizer.Instance.LocalizeString( "%Error_PowerRoomFailPowerChain" ) );
            }
            return false;
        }

        if ( consumeDust && !dungeon.ConsumeDustToPowerRoom( this ) )
        {
            return false;
        }

        this.TurnCleanLights( true );
        this.TurnDirtyLights( false );

        // Only modules that are alive and finished building are powered and attached as sim
        // children; modules still building are left unpowered.
        if ( this.MajorModule != null && this.MajorModule.GetComponent<Health>().IsAlive() && !this.MajorModule.IsBuilding )
        {
            this.MajorModule.Power( true );
            this.AddSimChild( this.MajorModule );
        }
        foreach ( var module in this.MinorModules )
        {
            if ( module.GetComponent<Health>().IsAlive() && !module.IsBuilding )
            {
                module.Power( true );
                this.AddSimChild( module );
            }
        }

        // The start room, or a caller passing playPowerVFX false, gets no sound and no link VFX.
        // Otherwise each kept slot gets one VFX, spawned at the powering room's major slot, or at
        // its center, and bound to that slot.
        if ( !this.IsStartRoom && playPowerVFX )
        {
            this.audioEmitter.PlayEvent( "Master/Environment/LinkRoom" );

            Vector3 targetPosition = poweringRoom.MajorModuleSlot != null ? poweringRoom.MajorModuleSlot.transform.position : poweringRoom.CenterPosition;
            this.powerVFXs = new List<RoomPowerVFX>();

            if ( this.MajorModuleSlot != null )
            {
                GameObject go = (GameObject)Instantiate( this.powerVFXPfb, targetPosition, Quaternion.identity );
                dungeon.AddDynamicElementForScaling( go.transform );
                RoomPowerVFX powerVFX = go.GetComponent<RoomPowerVFX>();
                powerVFX.Init( this.MajorModuleSlot );
                this.powerVFXs.Add( powerVFX );
            }
            foreach ( MinorModuleSlot minorModuleSlot in this.MinorModuleSlots )
            {
                GameObject go = (GameObject)Instantiate( this.powerVFXPfb, targetPosition, Quaternion.identity );
                dungeon.AddDynamicElementForScaling( go.transform );
                RoomPowerVFX powerVFX = go.GetComponent<RoomPowerVFX>();
                powerVFX.Init( minorModuleSlot );
                this.powerVFXs.Add( powerVFX );
            }
        }

        // IsPowered flips only after modules and VFX are set up. The dungeon is notified before
        // the room events, so handlers see the dungeon already updated.
        this.IsPowered = true;
        dungeon.NotifyRoomPowered( this, true );

        if ( this.OnRoomChanged != null )
        {
            this.OnRoomChanged.Invoke();
        }
        if ( this.OnRoomPowerChanged != null )
        {
            this.OnRoomPowerChanged.Invoke( true );
        }

        return true;
    }

    /// <summary>
    /// Does nothing unless the room is visible, powered and initialized. A positive delay schedules
    /// DoUnPower by name. While one is pending, further delayed calls are ignored, so the first
    /// delay wins. Zero or a negative delay unpowers at once.
    /// </summary>
    public void UnPower( float delay = 0f )
    {
        if ( !this.IsVisible || !this.IsPowered || !this.IsInitialized )
        {
            return;
        }

        if ( delay > 0f )
        {
            if ( !this.IsInvoking( "DoUnPower" ) )
            {
                this.Invoke( "DoUnPower", delay );
            }
        }
        else
        {
            this.DoUnPower();
        }
    }

    /// <summary>
    /// Clears a pending delayed DoUnPower; an immediate unpower that has already run is not undone.
    /// </summary>
    public void CancelDelayedUnPower()
    {
        if ( this.IsInvoking( "DoUnPower" ) )
        {
            this.CancelInvoke( "DoUnPower" );
        }
    }

    /// <summary>
    /// Returns early when both this room and the neighbour are unpowered.
    /// </summary>
    public void OnAdjacentRoomPowerChanged( bool isAdjacentRoomPowered )
    {
        if ( !this.IsPowered && !isAdjacentRoomPowered )
        {
            return;
        }

        if ( !isAdjacentRoomPowered )
        {
            // See if there's still other links to the crystal room
            if ( this.GetPoweringRoom() == null )
            {
                if ( dungeon.CurrentCrystalState == CrystalState.Unplugged )
                {
                    dungeon.CrystalPhaseNextTurnUnpoweredRooms.Add( this );
                }
                else
                {
                    this.UnPower( UnityEngine.Random.Range( this.unpowerMinDelay, this.unpowerMaxDelay ) );
                }
            }
        }
        else
        {
            // A neighbour gaining power cancels any pending delayed unpower. For a room that is
            // not powered this is a no-op.
            this.CancelDelayedUnPower();
        }
    }

    public void Select()
    {
        Room.SelectedRoom = this;

        // The event always receives this room, since SelectedRoom was just set to it.
        this.gameEventManager.TriggerRoomSelectionEvent( Room.SelectedRoom );
    }

    /// <summary>
    /// Prunes dead doors, then picks the door with the smallest absolute wrapped angle to the
    /// target. For example, with target 0 and doors at 350 and 30, the differences are 10 and 30,
    /// so 350 wins. With no doors the previous selection is kept.
    /// </summary>
    public void SelectDoorFromRoomAngle( float targetRoomAngle )
    {
        this.RemoveOpenedDoors();

        float diffMin = float.PositiveInfinity;
        Door bestDoor = null;

        foreach ( Door door in doors )
        {
            if ( door == null )
            {
                continue;
            }

            float diff = Mathf.Abs( Mathf.DeltaAngle( targetRoomAngle, door.RoomAngle ) );
            if ( diff < diffMin )
            {
                bestDoor = door;
                diffMin = diff;
            }
        }

        if ( bestDoor != null )
        {
            this.selectedDoor = bestDoor;
        }
    }

    public Door GetSelectedDoor()
    {
        this.RemoveOpenedDoors();

        // If the selection is missing or its door was destroyed, the first remaining door is used.
        // The result is null when the room has no doors.
        if ( this.selectedDoor == null && doors.Count > 0 )
        {
            this.selectedDoor = doors[0];
        }

        return this.selectedDoor;
    }

    /// <summary>
    /// Returns the first live door whose IsOpening is set, and logs a warning and returns null when
    /// none is.
    /// </summary>
    public Door GetOpeningDoor()
    {
        foreach ( Door door in doors )
        {
            if ( door != null && door.IsOpening )
            {
                return door;
            }
        }
        Diagnostics.LogWarning( "No opening door found!" );

        return null;
    }

    public void RemoveOpenedDoors()
    {
        // After a null entry is removed, the index steps back so the element that shifted into
        // that position is checked too.
        for ( int i = 0 ; i < this.doors.Count ; ++i )
        {
            Door door = this.doors[i];
            if ( door == null )
            {
                this.doors.Remove( door );
                --i;
            }
        }
    }

    public int GetWallsTileSetVariance( int tileSetCount )
    {
        if ( this.wallsTileSetVariance < 0 )
        {
            // The int overload of Random.Range excludes the maximum. For example, a count of 4
            // yields 0 to 3, and that value is then fixed for this room.
            this.wallsTileSetVariance = UnityEngine.Random.Range( 0, tileSetCount );
        }
        return this.wallsTileSetVariance;
    }

    /// <summary>
    /// Uses the room center as the click point, which only matters for choosing a minor slot.
    /// </summary>
    public void BuildModule( StaticString moduleTypeName, bool checkRoomPower = true, bool consumeIndustry = true, bool instantBuild = false )
    {
        this.BuildModule( moduleTypeName, this.CenterPosition, checkRoomPower, consumeIndustry, instantBuild );
    }

    public void BuildModule( StaticString moduleTypeName, Vector3 clickWorldPos, bool checkRoomPower = true, bool consumeIndustry = true, bool instantBuild = false )
    {
        bool isBuilt;
        // The type name's prefix routes the build to the major or the minor path; the module-built
        // event fires only when that path reports success.
        if ( moduleTypeName.ToString().StartsWith( "MajorModule_" ) )
        {
            isBuilt = this.BuildMajorModule( moduleTypeName, checkRoomPower, consumeIndustry, instantBuild );
        }
        else
        {
            isBuilt = this.BuildMinorModule( moduleTypeName, clickWorldPos, checkRoomPower, consumeIndustry, instantBuild );
        }

        if ( isBuilt )
        {
            this.gameEventManager.TriggerModuleBuiltEvent( moduleTypeName );
        }
    }

    /// <summary>
    /// Passes only the crystal type name, so the other options take their default values and the
    /// result is dropped. The crystal path skips the major-slot and room-power checks.
    /// </summary>
    public void BuildCrystal()
    {
        this.BuildMajorModule( SimulationProperties.MajorModuleCrystal );
    }

    /// <summary>
    /// Each floor tile plays the named effect, given the room's position.
    /// </summary>
    public void PlayDustLootVFX( string vfxPrefabName )
    {
        foreach ( FloorTile floorTile in floorTiles )
        {
            floorTile.PlayDustLootVFX( vfxPrefabName, this.transform.position );
        }
    }

    public void OnMajorModuleLevelUp()
    {
        if ( this.OnRoomChanged != null )
        {
            this.OnRoomChanged.Invoke();
        }
    }

    public void MoveSelectedHeroToRoom()
    {
        if ( Hero.SelectedHero != null )
        {
            // A hero carrying the crystal goes to this room's crystal slot when one exists;
            // otherwise it is sent to the room itself.
            if ( Hero.SelectedHero.HasCrystal && this.CrystalModuleSlot != null )
            {
                Hero.SelectedHero.MoveToCrystalSlot( this.CrystalModuleSlot );
            }
            else
            {
                Hero.SelectedHero.MoveToRoom( this, false, true );
            }
        }
    }

    /// <summary>
    /// Repeats UnPower's guard because a delayed call can run after the room's state has changed.
    /// Lights return to low or dirty, depending on the crystal, at an intensity set by occupancy.
    /// Unlike Power, every alive module is unpowered and detached, including those still building.
    /// </summary>
    private void DoUnPower()
    {
        if ( !this.IsVisible || !this.IsPowered || !this.IsInitialized )
        {
            return;
        }

        dungeon.UnPowerRoom( this );

        if ( dungeon.CurrentCrystalState == CrystalState.Unplugged )
        {
            this.TurnCleanLights( false );
            this.TurnLowLights( true );
            this.ToggleLowLightsIntensity( this.IsOccupied() );
        }
        else
        {
            this.TurnCleanLights( false );
            this.TurnDirtyLights( true );
            this.ToggleDirtyLightsIntensity( this.IsOccupied() );
        }

        if ( this.MajorModule != null && this.MajorModule.GetComponent<Health>().IsAlive() )
        {
            this.MajorModule.Power( false );
            this.RemoveSimChild( this.MajorModule );
        }
        foreach ( var module in this.MinorModules )
        {
            if ( module.GetComponent<Health>().IsAlive() )
            {
                module.Power( false );
                this.RemoveSimChild( module );
            }
        }

        // Link VFX from Power are destroyed, and any that were already destroyed are skipped. The
        // slots' own power VFX are stopped separately.
        if ( this.powerVFXs != null )
        {
            foreach ( var powerVFX in this.powerVFXs )
            {
                if ( powerVFX != null && powerVFX.gameObject != null )
                {
                    Destroy( powerVFX.gameObject );
                }
            }
        }
        if ( this.MajorModuleSlot != null )
        {
            this.MajorModuleSlot.StopPowerVFX();
        }
        foreach ( var minorSlot in this.MinorModuleSlots )
        {
            minorSlot.StopPowerVFX();
        }

        if ( this.audioEmitter != null )
        {
            this.audioEmitter.PlayEvent( "Master/Environment/UnLinkRoom" );
        }

        // IsPowered clears and the dungeon is notified before the room events fire, matching the
        // order in Power.
        this.IsPowered = false;
        dungeon.NotifyRoomPowered( this, false );

        if ( this.OnRoomChanged != null )
        {
            this.OnRoomChanged.Invoke();
        }
        if ( this.OnRoomPowerChanged != null )
        {
            this.OnRoomPowerChanged.Invoke( false );
        }
    }

    /// <summary>
    /// The doors list and the -1 depth marker must exist before any room calls AddDoor or
    /// PropagateDepth, which can happen before Init.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        this.audioEmitter = this.GetComponent<AudioEmitter>();
        this.doors = new List<Door>();
        this.Depth = -1;

        this.gameEventManager = Services.GetService<IGameEventService>();
    }

    void Dungeon_OnCrystalStateChanged( CrystalState state )
    {
        if ( !this.IsVisible )
        {
            return;
        }

        // Plugged shows clean lights for powered rooms and dirty lights otherwise, with low lights
        // off. Unplugged swaps dirty for low lights only in unpowered rooms, at an intensity set
        // by occupancy; powered rooms keep their clean lights.
        switch ( state )
        {
            case CrystalState.Plugged:
                this.TurnCleanLights( this.IsPowered );
                this.TurnDirtyLights( !this.IsPowered );
                this.TurnLowLights( false );
                break;
            case CrystalState.Unplugged:
                if ( !this.IsPowered )
                {
                    this.TurnDirtyLights( false );
                    this.TurnLowLights( true );
                    this.ToggleLowLightsIntensity( this.IsOccupied() );
                }
                break;
        }
    }

    /// <summary>
    /// Unity calls this when another collider enters this room's trigger. Only objects with a
    /// RoomDetector are handled, and a mover carrying several components is treated as hero first,
    /// then mob, then NPC.
    /// </summary>
    void OnTriggerEnter( Collider other )
    {
        RoomDetector roomDetector = other.GetComponent<RoomDetector>();
        if ( roomDetector != null )
        {
            // The old room is read before ChangeCurrentRoom runs. Its exit handler runs before
            // this room's enter handler, so counts stay balanced even if the old room is this
            // room.
            Room oldRoom = roomDetector.MoverCpnt.CurrentRoom;

            Hero hero = roomDetector.MoverCpnt.GetComponent<Hero>();
            Mob mob = roomDetector.MoverCpnt.GetComponent<Mob>();
            NPC npc = roomDetector.MoverCpnt.GetComponent<NPC>();

            if ( hero != null )
            {
                if ( oldRoom != null )
                {
                    oldRoom.OnHeroExit( hero );
                }
                this.OnHeroEnter( hero );

                hero.ChangeCurrentRoom( this );
            }
            else if ( mob != null )
            {
                if ( oldRoom != null )
                {
                    oldRoom.OnMobExit( mob );
                }
                this.OnMobEnter( mob );

                mob.ChangeCurrentRoom( this );
            }
            else if ( npc != null )
            {
                if ( oldRoom != null )
                {
                    oldRoom.OnNPCExit( npc );
                }
                this.OnNPCEnter( npc );

                npc.ChangeCurrentRoom( this );
            }
        }
    }

    /// <summary>
    /// The crystal bypasses the slot check. Other modules need an available major slot and fail
    /// with a notification otherwise.
    /// </summary>
    private bool BuildMajorModule( StaticString moduleTypeName, bool checkRoomPower = true, bool consumeIndustry = true, bool instantBuild = false )
    {
        if ( this.MajorModuleSlot == null || !this.MajorModuleSlot.IsAvailable )
        {
            if ( moduleTypeName != SimulationProperties.MajorModuleCrystal )
            {
                Dungeon.EnqueueErrorNotification( AgeLocalizer.Instance.LocalizeString( "%Error_MajorModuleBuildFailNoSlot" ) );

                return false;
            }
        }

        ModuleConfig config = Databases.GetDatabase<ModuleConfig>( false ).GetValue( moduleTypeName );

        // A room power attempt is made only when the stock covers the cost. When it does not,
        // power is not tried and the industry step below fails instead. Power(false) still
        // consumes dust, and the crystal is never powered through here.
        if ( checkRoomPower && !this.IsPowered && dungeon.IndustryStock >= config.IndustryCost
            && moduleTypeName != SimulationProperties.MajorModuleCrystal
            && !this.Power( false ) )
        {
            Dungeon.EnqueueErrorNotification( AgeLocalizer.Instance.LocalizeString( "%Error_MajorModuleBuildFailRoomPower" ) );
            return false;
        }

        if ( consumeIndustry && !dungeon.ConsumeIndustry( config.IndustryCost ) )
        {
            Dungeon.EnqueueErrorNotification( AgeLocalizer.Instance.LocalizeString( "%Error_MajorModuleBuildFailResources" ) );

            return false;
        }

        Vector3 targetPosition = Vector3.zero;

        ModuleSlot moduleSlot = null;
        if ( moduleTypeName != SimulationProperties.MajorModuleCrystal )
        {
            moduleSlot = this.MajorModuleSlot;
            // A module already in the major slot is destroyed and unplugged, so the new build
            // replaces it.
            if ( moduleSlot.PluggedModule != null )
            {
                Destroy( moduleSlot.PluggedModule.gameObject );
                moduleSlot.UnplugModule();
            }
        }
        else
        {
            // The crystal goes into the crystal slot, which must exist and be free, and the
            // dungeon is given that slot's transform.
            Diagnostics.Assert( this.CrystalModuleSlot != null && this.CrystalModuleSlot.IsAvailable );

            moduleSlot = this.CrystalModuleSlot;
            dungeon.UpdateCrystalTfm( this.CrystalModuleSlot.transform );
        }
        targetPosition = moduleSlot.transform.position;

        moduleSlot.IsAvailable = false;
        moduleSlot.UnHighlight();

        GameObject go = (GameObject)GameObject.Instantiate( this.majorModulePfb, targetPosition, Quaternion.identity );
        dungeon.AddDynamicElementForScaling( go.transform );
        this.MajorModule = go.GetComponent<MajorModule>();
        // The crystal appears without the appearance animations that other major modules play.
        this.MajorModule.Init( config, this, moduleSlot, config.BuildDuration, playAppearanceAnimations: ( moduleTypeName != SimulationProperties.MajorModuleCrystal ), instantBuild: instantBuild );

        if ( this.OnRoomChanged != null )
        {
            this.OnRoomChanged.Invoke();
        }

        return true;
    }

    private bool BuildMinorModule( StaticString moduleTypeName, Vector3 clickWorldPos, bool checkRoomPower = true, bool consumeIndustry = true, bool instantBuild = false )
    {
        // At least one available slot is required. The slot filled is the available one closest to
        // the click by squared distance; for example, slots 1 and 3 units away give squared
        // distances of 1 and 9, and the first wins.
        MinorModuleSlot[] availableSlots = this.MinorModuleSlots.FindAll( ( MinorModuleSlot s ) => { return s.IsAvailable; } ).ToArray();
        if ( availableSlots.Length < 1 )
        {
            Dungeon.EnqueueErrorNotification( AgeLocalizer.Instance.LocalizeString( "%Error_MinorModuleBuildFailNoSlot" ) );

            return false;
        }

        ModuleConfig config = Databases.GetDatabase<ModuleConfig>( false ).GetValue( moduleTypeName );

        // As for major modules, room power is tried only when the industry stock covers the cost,
        // and the attempt still consumes dust.
        if ( checkRoomPower && !this.IsPowered && dungeon.IndustryStock >= config.IndustryCost && !this.Power( false ) )
        {
            Dungeon.EnqueueErrorNotification( AgeLocalizer.Instance.LocalizeString( "%Error_MinorModuleBuildFailRoomPower" ) );

            return false;
        }

        if ( consumeIndustry && !dungeon.ConsumeIndustry( config.IndustryCost ) )
        {
            Dungeon.EnqueueErrorNotification( AgeLocalizer.Instance.LocalizeString( "%Error_MinorModuleBuildFailResources" ) );

            return false;
        }

        MinorModuleSlot moduleSlot = availableSlots.OrderBy( s => ( clickWorldPos - s.transform.position ).sqrMagnitude ).ToArray()[0];
        if ( moduleSlot.PluggedModule != null )
        {
            Destroy( moduleSlot.PluggedModule.gameObject );
            // A replaced module is removed from MinorModules as well as destroyed, so the list
            // only tracks modules that are still plugged.
            this.MinorModules.Remove( (MinorModule)moduleSlot.PluggedModule );
            moduleSlot.UnplugModule();
        }

        moduleSlot.IsAvailable = false;
        moduleSlot.UnHighlight();

        GameObject go = (GameObject)GameObject.Instantiate( this.minorModulePfb, moduleSlot.transform.position, Quaternion.identity );
        dungeon.AddDynamicElementForScaling( go.transform );
        MinorModule module = go.GetComponent<MinorModule>();
        // Appearance animations play only when the build is not instant.
        module.Init( config, this, moduleSlot, config.BuildDuration, playAppearanceAnimations: !instantBuild, instantBuild: instantBuild );

        this.MinorModules.Add( module );

        return true;
    }

    /// <summary>
    /// Drag releases are ignored. In room power mode a click toggles power on any room but the
    /// start room, and outside that mode it does nothing.
    /// </summary>
    private void OnLeftClickUp( ClickUpInfo clickInfo )
    {
        if ( clickInfo.Dragged )
        {
            return;
        }

        IGameControlService gameControlService = Services.GetService<IGameControlService>();
        if ( gameControlService.RoomPowerMode )
        {
            if ( !this.IsStartRoom )
            {
                this.TogglePower();
            }

            return;
        }
    }

    private void OnRightClickDown( ClickDownInfo clickInfo )
    {
        // The move runs only when every right-click hit is this room, a floor tile or a
        // camera-drag surface; any other hit returns and leaves the click to that object.
        foreach ( ClickDownInfo downInfo in Services.GetService<IInputService>().RightClickInfos )
        {
            if ( downInfo.HitCollider.gameObject == this.gameObject )
            {
                continue;
            }
            if ( downInfo.HitCollider.GetComponent<FloorTile>() != null )
            {
                continue;
            }
            if ( downInfo.HitCollider.GetComponent<CameraDragSupport>() != null )
            {
                continue;
            }

            // If we find something else, well, stop !
            return;
        }

        if ( Hero.SelectedHero != null )
        {
            // Propagation stops only when a hero was actually sent.
            this.MoveSelectedHeroToRoom();
            Services.GetService<IInputService>().StopClickEventPropagation();
        }
    }

    private void OnMiddleClickDown( ClickDownInfo clickInfo )
    {
        // The start room cannot be toggled, and its middle click is left to propagate.
        if ( !this.IsStartRoom )
        {
            this.TogglePower();
            Services.GetService<IInputService>().StopClickEventPropagation();
        }
    }
}
