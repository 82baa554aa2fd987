using System.Collections.Generic;
using Cyrotor.Unity.Framework;

/// <summary>
/// Repository of player controllers that also tracks which one is active.
/// </summary>
public interface IPlayerControllerRepositoryService : IEnumerable<PlayerController>, IRepositoryService<PlayerController>, IService
{
    PlayerController ActivePlayerController { get; set; }
}
