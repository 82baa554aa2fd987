/*
 * Exception for a runtime module that fails to load, a narrower kind of RuntimeModuleException.
 */
using System;
namespace Cyrotor.Unity.Runtime
{
    public class RuntimeModuleLoadException : RuntimeModuleException
    {
        public RuntimeModuleLoadException(string message)
            : base(message)
        {
        }
        public RuntimeModuleLoadException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
