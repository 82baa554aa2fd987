/*
 * Moves its game object along paths requested from the pathfinding Seeker and pushes other movers
 * aside through a shared repulsive force. MoveToPosition records the target and callback, then
 * requests a path or waits for queued graph updates. OnPathFound accepts the path, and Update
 * walks its waypoints each frame until the path ends or approachDistance is reached. At that point
 * OnEndOfPathReached stops the move and runs the callback. Two flags keep a second path request
 * from starting while one is pending, and make that pending result be replaced by a fresh request.
 * OnTriggerStay adds pushes to other movers' RepulsiveForce, which their Update clamps and applies
 * only while they stand still.
 */
using Cyrotor;
using Cyrotor.Unity.Framework;
using Pathfinding;
using System;
using UnityEngine;

public class Mover : MonoBehaviour
{
    #region Events definition
    /// <summary>
    /// Raised from UpdateMoveDirection with the raw, unnormalized direction, and only when the
    /// normalized direction differs from the stored one.
    /// </summary>
    public delegate void MoveDirectionChangedHandler(Vector3 direction);
    public event MoveDirectionChangedHandler OnMoveDirectionChanged;
    /// <summary>
    /// Invoked by StopMove after the move state is cleared, including when a target is reached.
    /// </summary>
    public delegate void MoveStoppedHandler();
    public MoveStoppedHandler OnMoveStopped;
    #endregion

    #region Serialized fields
    /// <summary>
    /// Reference speed in world units per second. Awake multiplies it once by the tile width, and
    /// PlayRunAnim divides MoveSpeed by it to get the run animation speed.
    /// </summary>
    [SerializeField]
    private float moveDefaultSpeed;
    /// <summary>
    /// Radius around the target within which the move counts as reached; it is always compared
    /// squared against the dungeon's squared distance.
    /// </summary>
    [SerializeField]
    private float approachDistance;
    [SerializeField]
    private SpriteAnimationRuntime spriteAnim;
    /// <summary>
    /// Disabled while moving and re-enabled by StopMove, so it is active only while the mover
    /// stands still.
    /// </summary>
    [SerializeField]
    private CapsuleCollider repulsiveCollider;
    /// <summary>
    /// Fraction of this mover's MoveSpeed used as the length of each push it gives another mover;
    /// with 0.5 and a speed of 4, each push is 2.
    /// </summary>
    [SerializeField]
    private float appliedRepulsiveForceRatio;
    /// <summary>
    /// Upper bound on the length of RepulsiveForce; Update rescales any longer force to this length
    /// every frame.
    /// </summary>
    [SerializeField]
    private float maxSustainedRepulsiveForce;
    /// <summary>
    /// Used only without a CharacterController: the farthest a push may carry the mover from its
    /// nearest walkable node before it is snapped back onto that node.
    /// </summary>
    [SerializeField]
    private float repulsionMaxDistFromLastTargetPos;
    /// <summary>
    /// Seconds the repulsive collider stays disabled after such a snap back.
    /// </summary>
    [SerializeField]
    private float repulsiveColliderSkipDuration;
    [SerializeField]
    private bool debug;
    [SerializeField]
    private bool debugPath;
    [SerializeField]
    private bool debugRepulsiveForce;
    [SerializeField]
    private bool debugControllerColliderHit;
    #endregion

    #region Not-serialized fields
    private Seeker pathSeeker;
    /// <summary>
    /// Last requested target, also reused when a deferred or superseded path request is restarted.
    /// </summary>
    private Vector3 moveTargetPos;
    /// <summary>
    /// MoveSpeed at the time the run animation was last started; LateUpdate compares against it to
    /// detect speed changes.
    /// </summary>
    private float previousMoveSpeed;
    private SimMonoBehaviour simMB;
    /// <summary>
    /// True from the seeker request until OnPathFound or StopMove.
    /// </summary>
    private bool isRequestingPath;
    /// <summary>
    /// Set when MoveToPosition is called during a pending request; it makes OnPathFound discard its
    /// result and request again toward moveTargetPos.
    /// </summary>
    private bool isNewPathRequestNeeded;
    /// <summary>
    /// Last frame's movement vector, not normalized, and zero until the first direction change.
    /// </summary>
    private Vector3 currentMoveDirection;
    private Dungeon dungeon;
    #endregion

    #region Reference fields
    private CharacterController charCtr;
    #endregion

    #region Runtime fields
    /// <summary>
    /// True only while an accepted path is being walked; cleared by StopMove and by every new
    /// MoveToPosition.
    /// </summary>
    private bool isFollowingPath;
    private Pathfinding.Path path;
    /// <summary>
    /// Index in path.vectorPath of the waypoint the mover is heading to.
    /// </summary>
    private int pathIndex;
    /// <summary>
    /// Run only through OnEndOfPathReached, so a move ended by an outside call to StopMove never
    /// calls it.
    /// </summary>
    private MoveTargetReachedHandler onMoveTargetReached;
    #endregion

    #region Properties

    /// <summary>
    /// Gates MoveToPosition, pushing in OnTriggerStay and speed refreshes in LateUpdate; OnDeath
    /// clears it.
    /// </summary>
    public bool CanMove { get; set; }

    /// <summary>
    /// World units per second, refreshed from the simulation speed times the tile width when a
    /// SimMonoBehaviour is present.
    /// </summary>
    public float MoveSpeed { get; set; }

    public bool IsMoving { get; private set; }

    public Room CurrentRoom { get; set; }

    /// <summary>
    /// Accumulated pushes from other movers, consumed and zeroed in Update only while not moving.
    /// </summary>
    public Vector3 RepulsiveForce { get; set; }

    public Vector3 MoveDirection
    {
        get { return this.currentMoveDirection; }
    }
    #endregion

    #region Public method

    public void MoveToPosition(Vector3 position, MoveTargetReachedHandler onMoveTargetReached = null, bool forceRePath = false)
    {
        if (!this.CanMove)
            return;

        // Unity's Vector3 equality tolerates tiny differences, so a near-identical target while
        // already moving is ignored unless forceRePath is set.
        if (!forceRePath && this.IsMoving && this.moveTargetPos == position)
            return;

        this.IsMoving = true;
        if (this.repulsiveCollider != null)
            this.repulsiveCollider.enabled = false;

        this.moveTargetPos = position;
        this.onMoveTargetReached = onMoveTargetReached;

        // do not move if move target pos is too near from current pos
        if (dungeon.GetSqrDistanceFromTo(transform.position, position) <= approachDistance * approachDistance)
        {
            // IsMoving was set just above, so the StopMove inside OnEndOfPathReached does not
            // warn, and the callback runs before this call returns.
            this.OnEndOfPathReached();
            return;
        }

        // check if move target and start are on the same pathfinding grid
        var constraint = new NNConstraint();
        constraint.constrainWalkability = true;
        // The nearest-node lookups only log problems; a missing node or a different area does not
        // stop the path request.
        var startNode = AstarPath.active.GetNearest(this.transform.position, constraint).node;
        if (startNode == null)
            Diagnostics.LogError(string.Format("{0} > No nearest node found from start ({1})", this.name, this.transform.position));
        var endNode = AstarPath.active.GetNearest(position, constraint).node;
        if (endNode == null)
            Diagnostics.LogError(string.Format("{0} > No nearest node found from target ({1})", this.name, position));

        // start and end nodes are not on the same area
        if (startNode != null && endNode != null && startNode.area != endNode.area)
            Diagnostics.LogWarning(string.Format("{0} > Trying to move to a different pathfinding grid ({1} -> {2})", this.name, this.transform.position, position));

        // Stops walking the previous path, so Update does not keep moving toward an old target
        // while the new request is pending.
        this.isFollowingPath = false;
        
        // For example, a simulation speed of 2 tiles per second with a tile width of 1.5 gives 3
        // world units per second.
        if (this.simMB != null)
            this.MoveSpeed = this.simMB.GetSimPropertyValue(SimulationProperties.MoveSpeedReal) * this.dungeon.GetTileSize().x;
        // Matching previousMoveSpeed here keeps LateUpdate from restarting the run animation on
        // the next frame; OnPathFound starts it instead.
        this.previousMoveSpeed = this.MoveSpeed;

        if (AstarPath.active.IsAnyGraphUpdatesQueued)
        {
            // The request is deferred, and OnGraphsUpdated repeats this call once the graphs are
            // updated.
            AstarPath.OnGraphsUpdated += OnGraphsUpdated;
        }
        else if (isRequestingPath == false)
        {
            isRequestingPath = true;
            isNewPathRequestNeeded = false;

            // OnPathFound receives the result later, not during this call.
            pathSeeker.StartPath(transform.position, this.moveTargetPos, OnPathFound);
        }
        else
        {
            // A request is already pending, so its result will be dropped and a new one started
            // for the stored target.
            isNewPathRequestNeeded = true;
        }
    }

    public void OnGraphsUpdated(AstarPath astarPath)
    {
        // Unsubscribes before re-running MoveToPosition, which may subscribe again if more updates
        // are queued; forceRePath bypasses the same-target check.
        AstarPath.OnGraphsUpdated -= OnGraphsUpdated;

        this.MoveToPosition(this.moveTargetPos, this.onMoveTargetReached, true);
    }

    public void UpdateMoveDirection(Vector3 direction)
    {
        // A zero vector normalizes to zero, so standing still after moving counts as a change and
        // raises the event with a zero direction.
        if (this.currentMoveDirection.normalized != direction.normalized)
        {
            if (this.OnMoveDirectionChanged != null)
                this.OnMoveDirectionChanged(direction);

            this.currentMoveDirection = direction;
        }

        // update current animation direction
        if (this.spriteAnim != null && this.spriteAnim.CurrentAnim.name.StartsWith(ActionType.Run.ToString()))
            this.spriteAnim.SetAnimDirection(direction);
    }

    public void StopMove(bool playIdleAnim = true)
    {
        // Ending a move that is not active only logs a warning and leaves all state untouched.
        if (!this.IsMoving)
        {
            Diagnostics.LogWarning(this.name + " > Mover.StopMove: not moving");
            return;
        }

        this.isFollowingPath = false;

        this.IsMoving = false;
        if (this.repulsiveCollider != null)
            this.repulsiveCollider.enabled = true;
        // Clearing the request flags goes with IsMoving being false, which makes OnPathFound drop
        // a result still in flight.
        this.isRequestingPath = false;
        this.isNewPathRequestNeeded = false;
        // Also drops a deferred request that is waiting on graph updates.
        AstarPath.OnGraphsUpdated -= OnGraphsUpdated;

        if (this.OnMoveStopped != null)
            this.OnMoveStopped();

        // play idle animation
        if (this.spriteAnim != null && playIdleAnim)
        {
            // Only Run or Action animations are replaced by Idle; any other animation keeps
            // playing.
            if (this.spriteAnim.CurrentAnim.name.StartsWith(ActionType.Run.ToString()) ||
                this.spriteAnim.CurrentAnim.name.StartsWith(ActionType.Action.ToString()))
            {
                this.spriteAnim.Play(ActionType.Idle);
            }
        }
    }
    #endregion

    #region Time methods

    private void Awake()
    {
        this.pathSeeker = this.GetComponent<Seeker>();
        this.simMB = this.GetComponent<SimMonoBehaviour>();
        this.charCtr = this.GetComponent<CharacterController>();
        // The Dungeon singleton must exist when this component wakes, since MoveToPosition and
        // Update use it for every distance.
        this.dungeon = SingletonManager.Get<Dungeon>();

        var health = this.GetComponent<Health>();
        if (health != null)
            health.OnDeath += this.OnDeath;

        // get move speed scaled with dungeon tile size
        this.moveDefaultSpeed *= this.dungeon.GetTileSize().x;

        this.CanMove = true;
    }

    private void OnPathFound(Pathfinding.Path path)
    {
        // A result arriving after StopMove is dropped.
        if (!this.IsMoving)
        {
            Diagnostics.Log(this.name + " > Move stopped during path finding");
            return;
        }

        this.isRequestingPath = false;

        // An empty path ends the move through StopMove, so onMoveTargetReached is not called.
        if (path.vectorPath.Count < 1)
        {
            Diagnostics.LogError(this.name + " > Empty path returned!");
            this.StopMove();
            return;
        }

        // The target changed while this request was pending, so the result is discarded and a new
        // request is made.
        if (isNewPathRequestNeeded)
        {
            MoveToPosition(moveTargetPos, this.onMoveTargetReached, true);
            return;
        }

        // The path is taken only if CanMove; pathIndex restarts at 0 and Update then skips forward
        // to the waypoint nearest the mover.
        if (this.CanMove)
        {
            this.isFollowingPath = true;
            this.path = path;
            this.pathIndex = 0;

            this.PlayRunAnim();
        }
    }

    /// <summary>
    /// Path following runs before the push step, so a path that ends this frame lets the same frame
    /// apply a pending push. The clamp keeps direction: a force of length 5 with a maximum of 3
    /// becomes length 3.
    /// </summary>
    private void Update()
    {
        // calculate repulsive force sustain
        if (this.RepulsiveForce.sqrMagnitude > this.maxSustainedRepulsiveForce * this.maxSustainedRepulsiveForce)
            this.RepulsiveForce = this.RepulsiveForce.normalized * this.maxSustainedRepulsiveForce;

        if (this.debugRepulsiveForce)
        {
            if (this.RepulsiveForce.sqrMagnitude > 0)
            {
                Debug.DrawLine(this.transform.position, this.transform.position + this.RepulsiveForce, Color.green);
                Diagnostics.Log(this.name + " > sustain RepulsiveForce=" + this.RepulsiveForce);
            }
        }

        if (this.isFollowingPath)
        {
            // debug path display
            if (this.debugPath)
            {
                var i = 0;
                foreach (Vector3 pos in this.path.vectorPath)
                {
                    Debug.DrawLine(pos, pos + 2 * Vector3.up, pathIndex == i ? Color.red : Color.blue);
                    i++;
                }
            }

            // remove last nodes already processed to be nearer the mover
            var sqrDist = this.dungeon.GetSqrDistanceFromTo(this.transform.position, path.vectorPath[pathIndex]);
            // Advances while the next waypoint is closer than the current one; with the mover 1
            // unit from waypoint 0 and 0.5 from waypoint 1, pathIndex becomes 1.
            while (pathIndex + 1 < path.vectorPath.Count)
            {
                var nextSqrDist = this.dungeon.GetSqrDistanceFromTo(this.transform.position, path.vectorPath[pathIndex + 1]);
                if (nextSqrDist < sqrDist)
                {
                    sqrDist = nextSqrDist;
                    pathIndex++;
                }
                else
                    break;
            }

            // dirty - remove path last node if mover is on opposite direction
            if (pathIndex + 1 < path.vectorPath.Count && Vector3.Dot(
                path.vectorPath[pathIndex + 1] - this.transform.position,
                path.vectorPath[pathIndex] - this.transform.position) < 0)
            {
                // A negative dot product means the two waypoints lie on opposite sides of the
                // mover, so the current one is already behind it.
                pathIndex++;
            }

            if (debug)
                Diagnostics.Log("this.MoveSpeed=" + this.MoveSpeed);

            var newPos = this.transform.position; // object initial position
            // For example, speed 4 and a 0.25 s frame give a budget of 1; a waypoint 0.4 away is
            // reached, leaving 0.6 to spend toward the next one.
            var xFrameMoveSpeed = this.MoveSpeed * Time.deltaTime; // distance covered for current frame
            var endOfPathReached = false;
            while (!endOfPathReached && xFrameMoveSpeed > 0)
            {
                var dir = path.vectorPath[this.pathIndex] - newPos;
                var dist = dir.magnitude;

                if (dist < xFrameMoveSpeed)
                {
                    // if reaching current path node position
                    newPos = path.vectorPath[this.pathIndex];
                    xFrameMoveSpeed -= dist;
                    this.pathIndex++;

                    // Budget left over after the last waypoint ends the path here.
                    if (this.pathIndex >= path.vectorPath.Count)
                    {
                        endOfPathReached = true;
                        break;
                    }
                }
                else
                {
                    // Spends the remaining budget along dir, stopping short of the waypoint.
                    newPos += dir * (xFrameMoveSpeed / dist);
                    break;
                }
            }
            
            var newDir = newPos - this.transform.position; // object direction

            // update transform
            this.UpdateMoveDirection(newDir);
            if (this.charCtr != null)
            {
                // SimpleMove takes a velocity in units per second and applies gravity, so the
                // controller gets the direction scaled to MoveSpeed rather than the computed
                // newPos.
                newDir = newDir.normalized * this.MoveSpeed;
                this.charCtr.SimpleMove(newDir);
            }
            else
                this.transform.position = newPos;
            
            // movement follow has been processed, check if path following stop distance is reached
            if (this.approachDistance > 0 && dungeon.GetSqrDistanceFromTo(transform.position, this.moveTargetPos) <= this.approachDistance * this.approachDistance)
                endOfPathReached = true;
            // Either passing the last waypoint or coming within approachDistance of the target
            // ends the move; an approachDistance of 0 leaves only the last waypoint.
            if (endOfPathReached)
            {
                // end of path reached: stop following path
                this.OnEndOfPathReached();
            }
        }

        // if move is stopped and there's a repulsive force to apply
        if (!this.IsMoving)
        {
            // While moving, the push is neither applied nor cleared, only clamped above.
            if (this.RepulsiveForce.sqrMagnitude > 0)
            {
                if (this.charCtr != null)
                    this.charCtr.SimpleMove(this.RepulsiveForce);
                else
                {
                    // Without a controller, the push is applied by hand and can leave the walkable
                    // area, hence the check against the nearest node raised by half a unit.
                    this.transform.Translate(this.RepulsiveForce * Time.deltaTime, Space.World);
                    
                    // check that new pos is not too far away from closest node
                    var correctionPos = (Vector3)this.GetClosestNode().position + 0.5f * Vector3.up;
                    if (this.dungeon.GetSqrDistanceFromTo(this.transform.position, correctionPos) > this.repulsionMaxDistFromLastTargetPos * this.repulsionMaxDistFromLastTargetPos)
                    {
                        Diagnostics.LogWarning(this.name + " > Back to the matrix!");
                        // Snaps back onto that node once repulsionMaxDistFromLastTargetPos is
                        // exceeded.
                        this.transform.position = correctionPos;

                        // wait a bit before reactivating repulsive field
                        if (this.repulsiveCollider != null)
                        {
                            this.repulsiveCollider.enabled = false;
                            // RestoreRepulsiveCollider is called by name after the delay.
                            Invoke("RestoreRepulsiveCollider", this.repulsiveColliderSkipDuration);
                        }
                    }
                }

                // A push lasts only as long as other movers keep adding to it through
                // OnTriggerStay.
                this.RepulsiveForce = Vector3.zero;
            }
        }
    }

    private Node GetClosestNode()
    {
        var constraint = new NNConstraint();
        constraint.constrainWalkability = true;
        // Without a distance limit, returns the nearest walkable node however far away it is.
        constraint.constrainDistance = false;
        return AstarPath.active.GetNearest(this.transform.position, constraint).node;
    }

    private void RestoreRepulsiveCollider()
    {
        // Keeps the collider active only while standing still, in case a move started during the
        // delay.
        this.repulsiveCollider.enabled = !this.IsMoving;
    }

    private void OnEndOfPathReached()
    {
        // Stops before running the callback, so the callback sees the mover stopped and can start
        // another move, which replaces onMoveTargetReached.
        this.StopMove();
        
        // invoke callback if given as argument when moving
        if (this.onMoveTargetReached != null)
            this.onMoveTargetReached();
    }

    /// <summary>
    /// CharacterController action when colliding with other collider
    /// </summary>
    /// <param name="other"></param>
    private void OnTriggerStay(Collider other)
    {
        // debug logs
        if (this.debugControllerColliderHit)
        {
            Diagnostics.Log(this.name + " > OnControllerColliderHit other=" + other.gameObject.name);
            if (other.transform.parent != null)
                Diagnostics.Log(this.name + " > OnControllerColliderHit other.parent=" + other.transform.parent.name);
        }

        // Immobile or dead movers push no one, and the other collider's parent must carry a
        // different Mover.
        if (!this.CanMove)
            return;

        if (other.transform.parent == null)
            return;

        // check that received event comes from a hero or NPC mover
        var hitMover = other.transform.parent != null ? other.transform.parent.GetComponent<Mover>() : null;
        if (hitMover == null || hitMover == this)
            return;

        if (this.debugRepulsiveForce)
            Diagnostics.Log(this.name + " > OnControllerColliderHit hitMover=" + hitMover.name);

        // calculate repulsive force, using current move direction if on the move or repulsive direction between the two movers
        Vector3 force = Vector3.zero;
        // A moving mover pushes along its frame direction plus that direction rotated by -90
        // degrees about Y; the dot test flips it so this sideways part always points toward the
        // other mover. A stationary mover pushes straight away from itself.
        if (this.IsMoving)
        {
            force += this.currentMoveDirection;

            // add a part of the tangent to avoid repulsion too large
            var normal = Quaternion.Euler(0, -90, 0) * currentMoveDirection;
            if (Vector3.Dot(normal, other.transform.position - this.transform.position) > 0)
                force += normal;
            else
                force += -normal;
        }
        else
            force += hitMover.transform.position - this.transform.position;

        // remove vertical force
        force -= force.y * Vector3.up;

        // apply force 
        force = force.normalized * (appliedRepulsiveForceRatio * this.MoveSpeed);
        // Flattened to the horizontal plane and scaled to appliedRepulsiveForceRatio times this
        // mover's MoveSpeed before being added to the other mover's accumulated force; a zero
        // force stays zero.
        hitMover.RepulsiveForce += force;

        if (this.debugRepulsiveForce)
        {
            Debug.DrawLine(hitMover.transform.position, hitMover.transform.position + force, Color.red);
            Diagnostics.Log(this.name + " > apply RepulsiveForce=" + force + " on " + hitMover.name);
        }
    }

    private void LateUpdate()
    {
        // update steering speed if not paused
        if (this.CanMove && this.IsMoving && this.spriteAnim != null && Time.timeScale > 0)
        {
            // Skipped while paused or without a sprite animation, so MoveSpeed is then not
            // refreshed mid-move.
            var needUpdateSteeringSpeed = false;

            // Check if speed must be changed, and apply it if that's the case
            if (this.simMB != null)
                this.MoveSpeed = this.simMB.GetSimPropertyValue(SimulationProperties.MoveSpeedReal) * this.dungeon.GetTileSize().x;

            // Exact float comparison: any change restarts the run animation with the new
            // multiplier.
            if (this.MoveSpeed != this.previousMoveSpeed)
            {
                needUpdateSteeringSpeed = true;
                this.previousMoveSpeed = this.MoveSpeed;
            }

            if (needUpdateSteeringSpeed)
                PlayRunAnim();
        }
    }

    private void PlayRunAnim()
    {
        if (this.spriteAnim != null)
        {
            // For example, a MoveSpeed of 6 over a scaled default of 4 plays the run animation at
            // 1.5 times its speed.
            this.spriteAnim.Play(ActionType.Run, speedMultiplier: this.MoveSpeed / this.moveDefaultSpeed);
        }
    }

    private void OnDeath(AttackInfo hit)
    {
        // Clearing CanMove makes later MoveToPosition calls and pushes do nothing; StopMove gets
        // false so it does not switch to Idle.
        this.CanMove = false;
        if (this.IsMoving)
            this.StopMove(false);

        if (this.repulsiveCollider != null)
            this.repulsiveCollider.enabled = false;

        if (this.charCtr != null)
            this.charCtr.enabled = false;

        // Expects a Rigidbody on the same object.
        this.GetComponent<Rigidbody>().detectCollisions = false;
    }
    #endregion
}
