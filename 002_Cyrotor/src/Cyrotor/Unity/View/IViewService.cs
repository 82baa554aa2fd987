namespace Cyrotor.Unity.View
{
    using System;

    using Cyrotor.Unity.Framework;

    /// <summary>
    /// The focused view, and the change to another one, made on the next frame.
    /// </summary>
    public interface IViewService : IService
    {
        View CurrentView { get; }

        void PostViewChange(Type viewType);
    }
}
