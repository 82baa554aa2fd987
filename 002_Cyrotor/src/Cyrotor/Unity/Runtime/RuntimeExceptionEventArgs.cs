/*
 * Event data carrying an exception; the property is settable, so a handler may replace it.
 */
using System;

namespace Cyrotor.Unity.Runtime
{
    public class RuntimeExceptionEventArgs : EventArgs
    {
        public RuntimeExceptionEventArgs(Exception exception)
        {
            this.Exception = exception;
        }

        public Exception Exception
        {
            get;
            set;
        }
    }
}
