/*
 * Sets up a non-player character from an NPCConfig. It names the object, adds simulation
 * descriptors, loads its sprite animations from Resources, and initializes health, attacker and AI
 * target. Awake caches sibling components and hooks health events, and Init must be called after
 * it. The current room is stored on the Mover, and room events show or hide the NPC depending on
 * whether that room is powered or occupied. Interaction methods track the Hero instigators and the
 * idle loop that a Hurt animation returns to. Death unsubscribes from the room, plays the death
 * animation, schedules destruction and frees the spawn slot.
 */
using Cyrotor;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Simulation;
using System;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Health))]
public class NPC : SimMonoBehaviour
{
    protected Dungeon dungeon;

    #region Serialized Fields
    [SerializeField]
    private float destroyDelayOnDeath;
    [SerializeField]
    private SpriteAnimationRuntime spriteAnim;
    [SerializeField]
    private Light npcLight;
    #endregion

    #region Non serialized fields
    /// <summary>
    /// Animation that Hurt returns to: Idle normally, Interact during an interaction.
    /// </summary>
    private string currentIdleAnimation;
    private Attacker attackerCpnt;
    private AITarget attackTargetCpnt;
    #endregion

    #region Properties

    public Health HealthCpnt { get; private set; }
    public Mover MoverCpnt { get; private set; }

    public NPCConfig Config { get; private set; }

    public ModuleSlot SpawnModuleSlot { get; private set; }

    public List<Hero> InteractionInstigators { get; private set; }

    #endregion

    #region Public methods
    /// <summary>
    /// Must run after Awake, which caches the components used here.
    /// </summary>
    public virtual void Init(NPCConfig config, Room spawnRoom = null)
    {
        this.Config = config;
        Diagnostics.Assert(this.Config != null);

        // For example, a config name "NPC_Merchant" gives "Merchant", which is used for the object
        // name prefix, the animation folder and the attacker.
        var name = this.Config.Name.ToString().Replace("NPC_", string.Empty);
        
        var dbDesc = SimMonoBehaviour.GetDBDescriptorByName(this.Config.Name);
        this.name = name + "_" + this.name;
        AddDescriptor(dbDesc);

        AddDescriptor(SimMonoBehaviour.GetDBDescriptorByName(Config.Name));

        // load NPC sprite animations
        var animPath = "SpriteAnimations/NPC/" + name;
        
        var animations = Resources.LoadAll(animPath);
        // Every asset in the folder is cast to SpriteAnimation, so any other asset type there
        // throws an invalid cast exception.
        foreach (var anim in animations)
            this.spriteAnim.AddAnimation((SpriteAnimation)anim);

        // Init Health
        this.HealthCpnt = this.GetComponent<Health>();
        this.HealthCpnt.InitHealth();

        // slightly rise the NPC
        this.transform.position += 0.001f * Vector3.up;
        this.npcLight.enabled = true;

        this.spriteAnim.Play(ActionType.Idle);
        currentIdleAnimation = ActionType.Idle.ToString();
        this.spriteAnim.renderer.enabled = true;

        this.dungeon = SingletonManager.Get<Dungeon>();

        this.attackerCpnt.Init(name);
        this.attackTargetCpnt.Init(true, false, AITargetType.Crystal);

        // Created here, so the interaction methods need Init to have run first.
        this.InteractionInstigators = new List<Hero>();
    }

    public virtual void BeginInteraction(Hero instigator)
    {
        // An instigator is listed only once; InteractStart plays once, then Interact loops.
        if (!this.InteractionInstigators.Contains(instigator))
            this.InteractionInstigators.Add(instigator);

        this.spriteAnim.Play(ActionType.InteractStart, loop: false, nextAnimName: ActionType.Interact.ToString());
        currentIdleAnimation = ActionType.Interact.ToString();
    }

    public virtual void CancelInteraction(Hero instigator)
    {
        // Removes the instigator without changing the animation.
        this.InteractionInstigators.Remove(instigator);
    }

    public virtual void EndInteraction(Hero instigator)
    {
        this.InteractionInstigators.Remove(instigator);

        // Returns to Idle even if other instigators remain listed.
        this.spriteAnim.Play(ActionType.InteractEnd1, loop: false, nextAnimName: ActionType.Idle.ToString());
        currentIdleAnimation = ActionType.Idle.ToString();
    }

    public string GetDialogLocalizedTextByName(StaticString name)
    {
        var dialogConfig = this.Config.GetDialogByName(name);
        if (dialogConfig != null)
            return AgeLocalizer.Instance.LocalizeString(dialogConfig.Text);

        // Returns an empty string when the config has no dialog of that name.
        return string.Empty;
    }
    
    public void ChangeCurrentRoom(Room newRoom)
    {
        // unregister from previous room events, then register to new room events
        if (this.MoverCpnt.CurrentRoom != null)
        {
            this.MoverCpnt.CurrentRoom.OnRoomChanged -= OnCurrentRoomChanged;
            this.MoverCpnt.CurrentRoom.OnEntityEntered -= Room_OnEntityEntered;
        }

        // newRoom must not be null; moving the handlers from the old room avoids duplicate
        // subscriptions.
        this.MoverCpnt.CurrentRoom = newRoom;
        this.MoverCpnt.CurrentRoom.OnRoomChanged += OnCurrentRoomChanged;
        this.MoverCpnt.CurrentRoom.OnEntityEntered += Room_OnEntityEntered;

        // check visibility
        OnCurrentRoomChanged();
    }

    public void OnCurrentRoomChanged()
    {
        // Visible when the room is powered or occupied, hidden otherwise.
        if (this.MoverCpnt.CurrentRoom.IsPowered || MoverCpnt.CurrentRoom.IsOccupied())
            this.Show();
        else
            this.Hide();
    }   
    #endregion

    #region Time methods

    protected override void Awake()
    {
        base.Awake();

        MoverCpnt = this.GetComponent<Mover>();
        HealthCpnt = this.GetComponent<Health>();
        attackerCpnt = this.GetComponent<Attacker>();
        attackTargetCpnt = this.GetComponent<AITarget>();

        // add listeners
        HealthCpnt.OnHit += OnHit;
        // OnDeath assumes CurrentRoom has been set by then.
        HealthCpnt.OnDeath += OnDeath;
    }

    #endregion

    #region Private helper methods
    private void Hide()
    {
        this.spriteAnim.renderer.enabled = false;

        // Hide health bar
        this.HealthCpnt.HideHealthBar();
    }

    private void Show()
    {
        this.spriteAnim.renderer.enabled = true;

        // Show health bar
        this.HealthCpnt.ShowHealthBar();
    }

    #endregion

    #region Health events
    private void OnHit(AttackInfo hit)
    {
        // update direction to attacker position
        this.spriteAnim.SetAnimDirection(hit.AttackerPos - this.transform.position);

        // play hurt animation once, then back to current idle animation
        this.spriteAnim.Play(ActionType.Hurt, loop: false, nextAnimName: this.currentIdleAnimation);
    }

    private void OnDeath(AttackInfo hit)
    {
        // remove listeners
        this.MoverCpnt.CurrentRoom.OnNPCExit(this);
        this.MoverCpnt.CurrentRoom.OnRoomChanged -= OnCurrentRoomChanged;
        this.MoverCpnt.CurrentRoom.OnEntityEntered -= Room_OnEntityEntered;
        
        this.spriteAnim.Play(ActionType.Death, loop: false, nextAnimName: null);
        // Destruction waits destroyDelayOnDeath seconds, leaving time for the Death animation.
        GameObject.Destroy(this.gameObject, this.destroyDelayOnDeath);

        // spawn slot goes on standby
        if (this.SpawnModuleSlot != null)
            this.SpawnModuleSlot.IsAvailable = true;
    }
    #endregion

    #region Dungeon callbacks
    
    private void Room_OnEntityEntered(SimMonoBehaviour entity)
    {
        // When a hero enters and nobody is interacting, InteractEnd2 plays once, then Idle.
        if (entity is Hero && this.InteractionInstigators.Count == 0)
            this.spriteAnim.Play(ActionType.InteractEnd2, loop: false, nextAnimName: ActionType.Idle.ToString());
    }   

    #endregion 
}
