/*
 * Adds registration by explicit type or by generic argument. The base interface resolves to this
 * namespace's IServiceProvider, not System.IServiceProvider.
 */
using System;

namespace Cyrotor.Unity.Framework
{
    public interface IServiceContainer : IServiceProvider
    {
        void AddService(Type type, IService service);

        void AddService<T>(T service) where T : IService;
    }
}
