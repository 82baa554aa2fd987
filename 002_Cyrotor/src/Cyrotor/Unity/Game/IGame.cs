/*
 * A game exposes the container that holds its services.
 */
using Cyrotor.Unity.Framework;

namespace Cyrotor.Unity.Game
{
    public interface IGame
    {
        IServiceContainer Services { get; }
    }
}
