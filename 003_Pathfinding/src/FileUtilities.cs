/*
 * Callback delegates and enums shared by the pathfinding code. The delegates cover node, graph,
 * path, scan and no-argument callbacks, plus a handler for reaching a move target. The enums name
 * connection kinds, graph debug views, search heuristics, path result and processing states,
 * logging levels, and thread counts.
 */
using Pathfinding;

public delegate void NodeDelegate(Node node);

public delegate void OnGraphDelegate(NavGraph graph);

public delegate void OnPathDelegate(Path p);

public delegate void OnScanDelegate(AstarPath script);

public delegate void OnVoidDelegate();

public delegate void MoveTargetReachedHandler();

public enum ConnectionType
{
    Connection,
    ModifyNode
}

public enum GraphDebugMode
{
    Areas,
    G,
    H,
    F,
    Penalty,
    Connections,
    Tags
}

public enum Heuristic
{
    Manhattan,
    DiagonalManhattan,
    Euclidean,
    None
}

public enum PathCompleteState
{
    NotCalculated,
    Error,
    Complete,
    Partial
}

public enum PathLog
{
    None,
    Normal,
    Heavy,
    InGame,
    OnlyErrors
}

public enum PathState
{
    Created,
    PathQueue,
    Processing,
    ReturnQueue,
    Returned
}

/// <summary>
/// Automatic is -1, and every other member's value equals the count it names, from None at 0 to
/// Eight at 8.
/// </summary>
public enum ThreadCount
{
    Automatic = -1,
    None,
    One,
    Two,
    Three,
    Four,
    Five,
    Six,
    Seven,
    Eight
}
