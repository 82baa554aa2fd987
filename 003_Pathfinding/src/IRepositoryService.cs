using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Registers and unregisters instances of T and lets callers enumerate them.
/// </summary>
public interface IRepositoryService<T> : IEnumerable, IEnumerable<T>
{
    void Register(T instance);

    void Unregister(T instance);
}
