/*
 * Exception for failures tied to a runtime module; RuntimeModuleLoadException derives from it.
 */
using System;

namespace Cyrotor.Unity.Runtime
{
    public class RuntimeModuleException : RuntimeException
    {
        public RuntimeModuleException(string message)
            : base(message)
        {
        }
        public RuntimeModuleException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
