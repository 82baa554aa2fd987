/*
 * Base exception for runtime failures, thrown by Runtime for bad configurations or unknown
 * modules; the plugin and module exceptions derive from it.
 */
using System;

namespace Cyrotor.Unity.Runtime
{
    public class RuntimeException : Exception
    {
        public RuntimeException()
        {
        }
        public RuntimeException(string message)
            : base(message)
        {
        }
        public RuntimeException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
