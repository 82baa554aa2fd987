/*
 * Runs a periodic decision loop for an agent. A scheduled TickAI picks one AITarget from the
 * shared registry of active targets and passes it to one of the abstract per-interaction handlers,
 * which subclasses implement. Init loads the weight-sorted interaction list for a config name and
 * subscribes to game stop. By default it also schedules the first tick at a random delay of up to
 * thinkPeriod, which staggers the first ticks of different agents, and each live tick then
 * reschedules itself. Selection tries interactions from the highest weight down, prefers targets
 * in the agent's own room, and claims the winner by setting its Actor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Cyrotor;
using Cyrotor.Unity.Framework;

public abstract class AI : MonoBehaviour
{
    /// <summary>
    /// Seconds between ticks; it is also the upper bound of the random delay before the first tick.
    /// </summary>
    [SerializeField]
    protected float thinkPeriod;

    /// <summary>
    /// While false, ticks keep running but only release the current target and pick nothing.
    /// UpdateAiType also sets it false when no config is found.
    /// </summary>
    [SerializeField]
    protected Boolean isActive;
    public Boolean IsActive
    {
        get { return isActive; }
        set { isActive = value; }
    }

    public Boolean CanAttack { get; protected set; }

    [SerializeField]
    protected Boolean debug;

    protected Health healthCpnt;
    protected Mover moverCpnt;
    protected Attacker attackerCpnt;
    protected SimMonoBehaviour simMB;
    public SimMonoBehaviour SimMB
    {
        get { return simMB; }
    }

    protected Dungeon dungeon;

    /// <summary>
    /// While the mover is moving and this is false, each tick drops the target unless the agent
    /// stands in moveInterruptionAllowedRoom.
    /// </summary>
    private Boolean isMoveInterruptionAllowed;
    private Room moveInterruptionAllowedRoom;

    /// <summary>
    /// Interactions that selection skips. List.Remove removes only one occurrence, so forbidding an
    /// interaction twice and authorizing it once leaves it forbidden.
    /// </summary>
    private List<AIInteraction> forbiddenInteractions = new List<AIInteraction>();

    // Delegates

    public delegate void TargetChangedEventHandler();


    // Events

    public event TargetChangedEventHandler OnTargetChanged;


    // Methods

    public virtual void Init(System.String classDescName, Boolean autoStartAI = true)
    {
        this.isActive = true;
        CanAttack = true;
        this.isMoveInterruptionAllowed = true;

        IGameEventService gameEventService = Services.GetService<IGameEventService>();
        Diagnostics.Assert(gameEventService != null);
        gameEventService.OnGameStopped += OnGameStopped;

        // Must run after isActive is set true, because a missing config turns the AI back off; the
        // tick loop still starts if autoStartAI is true.
        UpdateAiType(classDescName);
        if (autoStartAI)
        {
            StartAI();
        }
    }

    public void UpdateAiType(System.String classDescName)
    {
        // If the name has no config, sortedTargetInteractionConfigs keeps its previous value (null
        // on the first call).
        AIConfig aiConfig = Databases.GetDatabase<AIConfig>(false).GetValue(classDescName);
        if (aiConfig == null)
        {
            isActive = false;
            return;
        }
        // Sorted by descending weight so TickAI tries the heaviest interactions first: weights 5,
        // 10, 1 give the order 10, 5, 1. OrderByDescending is stable, so ties keep their config
        // order.
        sortedTargetInteractionConfigs = aiConfig.AITargetInteractionConfigs.OrderByDescending(cfg => cfg.Weight).ToArray();
    }

    public void StartAI()
    {
        // The method is invoked by name after a random delay in the range [0, thinkPeriod].
        this.Invoke("TickAI", UnityEngine.Random.Range(0f, this.thinkPeriod));
    }

    /// <summary>
    /// The room matters only while allowed is false.
    /// </summary>
    public void AllowMoveInterruption(Boolean allowed, Room moveInterruptionAllowedRoom)
    {
        this.isMoveInterruptionAllowed = allowed;
        this.moveInterruptionAllowedRoom = moveInterruptionAllowedRoom;
    }

    public void ForbidInteraction(AIInteraction interaction)
    {
        this.forbiddenInteractions.Add(interaction);
    }

    public void AuthorizeInteraction(AIInteraction interaction)
    {
        this.forbiddenInteractions.Remove(interaction);
    }

    /// <summary>
    /// TickAI uses healthCpnt and simMB without null checks, so Health and SimMonoBehaviour must be
    /// on the same object; Mover is optional.
    /// </summary>
    protected virtual void Awake()
    {
        this.healthCpnt = GetComponent<Health>();
        this.moverCpnt = GetComponent<Mover>();
        this.attackerCpnt = GetComponent<Attacker>();
        this.simMB = GetComponent<SimMonoBehaviour>();

        this.dungeon = SingletonManager.Get<Dungeon>(true);
    }

    private Boolean isDungeonAttacker;
    private AITargetInteractionConfig[] sortedTargetInteractionConfigs;
    /// <summary>
    /// Set once the agent has been sent to its room centre with no target, so that move is issued
    /// only once until a target is found again.
    /// </summary>
    private Boolean isIdle;
    /// <summary>
    /// The target this agent claimed on the previous tick.
    /// </summary>
    private AITarget currentTarget;

    private void TickAI()
    {
        if (this.debug)
        {
            Diagnostics.LogWarning(this.name + " > TickAI this.isActive=" + this.isActive + " this.isMoveInterruptionAllowed=" + this.isMoveInterruptionAllowed);
        }

        // A dead agent returns before the reschedule at the end, so once Health reports not alive
        // the loop stops for good.
        if (!healthCpnt.IsAlive())
        {
            return;
        }

        Room currentRoom = this.GetCurrentRoom();

        // && binds tighter than ||, so this reads: inactive, or (moving, interruption disallowed
        // and outside the allowed room). In that case the target is released, its Actor is cleared
        // only if this agent holds the claim, and OnTargetChanged is raised.
        if (!isActive || this.moverCpnt != null && this.moverCpnt.IsMoving && !this.isMoveInterruptionAllowed && currentRoom != this.moveInterruptionAllowedRoom)
        {
            if (this.currentTarget != null)
            {
                if (this.currentTarget.Actor == this)
                {
                    this.currentTarget.Actor = null;
                }
                if (OnTargetChanged != null)
                {
                    OnTargetChanged();
                }
                this.currentTarget = null;
            }
        }
        else
        {
            // Declared outside the interaction loop, so a pick from a heavier interaction carries
            // over and lower-weight candidates must beat it in the comparisons below.
            AITarget closestTarget = null;
            List<AITarget> possibleTargets;
            Room targetRoom;
            
            foreach (AITargetInteractionConfig targetInteractionCfg in sortedTargetInteractionConfigs)
            {
                if (this.forbiddenInteractions.Contains(targetInteractionCfg.Interaction))
                {
                    continue;
                }

                // Never null, because an unknown key gets an empty list.
                possibleTargets = AITarget.GetActiveTargets(targetInteractionCfg.GetTargetKey());
                if (debug)
                {
                    Diagnostics.Log(targetInteractionCfg.GetTargetKey() + " > " + possibleTargets.Count + " targets");
                }
                
                foreach (AITarget possibleTarget in possibleTargets)
                {
                    if (possibleTarget == null)
                    {
                        continue;
                    }
                    
                    if (debug)
                    {
                        Diagnostics.Log(">>> target=" + possibleTarget.name);
                    }

                    targetRoom = possibleTarget.GetCurrentRoom();

                    // Keep the current target while this agent still claims it and shares its
                    // room. The break ends this interaction's loop, and the same-room check below
                    // then ends the whole search.
                    if (possibleTarget == this.currentTarget && possibleTarget.Actor == this && currentRoom == targetRoom)
                    {
                        if (debug)
                        {
                            Diagnostics.Log("stay on current target");
                        }
                        closestTarget = possibleTarget;
                        break;
                    }

                    if (this.simMB.GetSimPropertyValue(SimulationProperties.StayInRoom) > 0f && targetRoom != currentRoom)
                    {
                        if (debug)
                        {
                            Diagnostics.Log("stay in room => skip");
                        }
                        // Must stay in room (minor defender)
                    }
                    else if (possibleTarget.UniqueActor && possibleTarget.Actor != null && possibleTarget.Actor != this)
                    {
                        // A target already claimed by another agent is contested only for Operate
                        // and Repair, and only when this agent's Wit is strictly higher (3 against
                        // 2 wins, 3 against 3 does not). This bypasses the room and distance
                        // comparisons, so it overrides any earlier pick.
                        if (possibleTarget.Interaction == AIInteraction.Operate ||
                            possibleTarget.Interaction == AIInteraction.Repair)
                        {
                            if (this.simMB.GetSimPropertyValue(SimulationProperties.Wit) > possibleTarget.Actor.SimMB.GetSimPropertyValue(SimulationProperties.Wit))
                            {
                                closestTarget = possibleTarget;
                            }
                        }
                    }
                    else if (closestTarget == null)
                    {
                        if (debug)
                        {
                            Diagnostics.Log("First target found");
                        }
                        closestTarget = possibleTarget;
                    }
                    else if (closestTarget.GetCurrentRoom() != currentRoom && targetRoom == currentRoom)
                    {
                        if (debug)
                        {
                            Diagnostics.Log("Same room = best");
                        }
                        // A candidate in the agent's room replaces a pick in another room,
                        // whatever the distances.
                        closestTarget = possibleTarget;
                    }
                    else if (targetRoom == currentRoom && closestTarget.Actor != null && closestTarget.Actor != this && possibleTarget.Actor == null)
                    {
                        if (debug)
                        {
                            Diagnostics.Log("Free target = best");
                        }
                        // Within the agent's room, an unclaimed candidate replaces a pick claimed
                        // by another agent.
                        closestTarget = possibleTarget;
                    }
                    else if (this.dungeon.GetSqrDistanceFromTo(this.transform.position, possibleTarget.transform.position) < this.dungeon.GetSqrDistanceFromTo(this.transform.position, closestTarget.transform.position))
                    {
                        if (debug)
                        {
                            Diagnostics.Log("Closest target = best");
                        }
                        // Otherwise the nearer candidate wins. Squared distances keep the same
                        // order without square roots, and ties keep the earlier pick.
                        closestTarget = possibleTarget;
                    }
                    else
                    {
                    }
                }

                
                // Lower-weight interactions are tried only while the pick lies outside the agent's
                // room, because a same-room target from them can still win.
                if (closestTarget != null && closestTarget.GetCurrentRoom() == currentRoom)
                {
                    if (debug)
                    {
                        Diagnostics.Log("Target found in current room, go for it!");
                    }
                    break;
                }
            }
            
            // OnTargetChanged fires only when a previous target is dropped or replaced, not when
            // the first target is acquired.
            if (this.currentTarget != null && this.currentTarget != closestTarget)
            {
                if (this.currentTarget.Actor == this)
                {
                    this.currentTarget.Actor = null;
                }
                if (OnTargetChanged != null)
                {
                    OnTargetChanged();
                }
            }
            
            this.currentTarget = closestTarget;
            if (this.currentTarget != null)
            {
                // Claiming lets other agents see the target as taken, so they prefer free targets
                // or must win on Wit.
                this.currentTarget.Actor = this;

                if (debug)
                {
                    Diagnostics.Log(this.name + " > " + this.currentTarget.Interaction + " " + this.currentTarget.name);
                }

                this.isIdle = false;
                // The handler runs on every tick the target stays chosen, not once per
                // acquisition; interactions without a case do nothing.
                switch (this.currentTarget.Interaction)
                {
                    case AIInteraction.Attack:
                        this.Attack(this.currentTarget);
                        break;
                    case AIInteraction.Loot:
                        this.Loot(this.currentTarget);
                        break;
                    case AIInteraction.Operate:
                        this.Operate(this.currentTarget);
                        break;
                    case AIInteraction.Repair:
                        this.Repair(this.currentTarget);
                        break;
                    case AIInteraction.Defend:
                        this.Defend(this.currentTarget);
                        break;
                }
            }
            else if (!this.isIdle)
            {
                // Agents without a Mover simply become idle.
                if (this.moverCpnt != null)
                {
                    if (currentRoom != null)
                    {
                        this.moverCpnt.MoveToPosition(currentRoom.CenterPosition);
                    }
                    else
                    {
                        Diagnostics.LogError("NO CURRENT ROOM?!");
                    }
                }
                this.isIdle = true;
            }
        }

        // Reached only by living agents, so each tick schedules exactly one next tick.
        this.Invoke("TickAI", this.thinkPeriod);
    }

    private void OnGameStopped()
    {
        // Unity's overloaded equality reports a destroyed component as null, so CancelInvoke is
        // skipped for destroyed agents.
        if (this != null)
        {
            this.CancelInvoke("TickAI");
        }
    }

    protected abstract void Attack(AITarget target);
    protected abstract void Loot(AITarget target);
    protected abstract void Operate(AITarget target);
    protected abstract void Repair(AITarget target);
    protected abstract void Defend(AITarget target);

    /// <summary>
    /// Rooms are compared by reference with the targets' GetCurrentRoom results.
    /// </summary>
    protected abstract Room GetCurrentRoom();
}
