/*
 * Exception thrown when a runtime plugin cannot load, such as a DatabasePlugin with an unresolved
 * type or a file that fails.
 */
using System;

namespace Cyrotor.Unity.Runtime.Plugins
{
    public class RuntimePluginLoadException : RuntimeException
    {
        public RuntimePluginLoadException(string message)
            : base(message)
        {
        }
        public RuntimePluginLoadException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
