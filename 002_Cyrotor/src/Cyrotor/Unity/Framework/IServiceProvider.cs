/*
 * Looks up a service by runtime type or by generic type argument.
 */
using System;

namespace Cyrotor.Unity.Framework
{
    public interface IServiceProvider
    {
        IService GetService(Type type);

        T GetService<T>() where T : class, IService;
    }
}
