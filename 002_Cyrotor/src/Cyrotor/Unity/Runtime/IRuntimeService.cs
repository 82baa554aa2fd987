using Cyrotor.Unity.Framework;
using System;

namespace Cyrotor.Unity.Runtime
{
    /// <summary>
    /// Gives the current runtime and tells when it is created or released.
    /// </summary>
    public interface IRuntimeService : IService
    {
        event EventHandler<RuntimeChangeEventArgs> RuntimeChange;

        Runtime Runtime { get; }
    }
}
