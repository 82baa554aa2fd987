/*
 * Registers named commands, each with a handler that takes argument strings and returns output
 * text. Commands run from a whole command line or from pre-split arguments, and the Output event
 * carries output.
 */
using System;
using System.Collections.Generic;

namespace Cyrotor.Unity.Framework
{
    using System;
    using System.Collections.Generic;

    public interface ICommandService : IService
    {
        event EventHandler<CommandOutputEventArgs> Output;

        IEnumerable<Command> Commands { get; }

        bool Execute(string commandLine);

        bool Execute(string[] commandLineArgs);

        /// <summary>
        /// Returns a bool that reports whether the registration was accepted.
        /// </summary>
        bool RegisterCommand(Command command, Func<string[], string> function);

        void UnregisterCommand(string commandName);
    }
}
